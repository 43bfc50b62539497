/*
 * Identifies one queued fit by data set index, parent model index and whether it is the combined
 * EPA run, and builds its display name from a data model. The name is the data set name, then in
 * parentheses the model type or "NAFTA Process" and any DFOP metabolites in sorted order, then the
 * optimiser type unless it is IRLS.
 */
using System;
using System.Linq;
using System.Text;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class FitSequenceIdentifier
    {
        public FitSequenceIdentifier()
        {
            IsEpaFitSequence = false;
        }

        public int DataIndex
        {
            get;
            set;
        }

        public int ModelIndex
        {
            get;
            set;
        }

        public bool IsEpaFitSequence
        {
            get;
            set;
        }

        public string GetName(DataModel model, FitOptions options)
        {
            StringBuilder sb = new StringBuilder();
            // For data set A with an SFO parent whose DFOP metabolites are M2 and M1, and
            // optimiser X, the result is "A (SFO, M1=DFOP, M2=DFOP) with X".
            sb.Append(model.Data[DataIndex].Name);
            sb.Append(" (");

            if (IsEpaFitSequence)
            {
                sb.Append("NAFTA Process");
            }
            else
            {
                sb.Append(model.GetTopology(model.Data[DataIndex]).ParentCompartments[ModelIndex].Model.Type);
            }

            // Metabolite names come from the parent at ModelIndex even for the EPA run, where
            // ModelIndex stays 0.
            var metaboliteNames = model.GetTopology(model.Data[DataIndex]).ParentCompartments[ModelIndex].GetDfopMetaboliteNames().ToList();
            metaboliteNames.Sort();
            var extraModelDescriptions = metaboliteNames.Select(x => x + "=DFOP").ToList();

            if (extraModelDescriptions.Any())
            {
                sb.Append(", ");
                sb.Append(string.Join(", ", extraModelDescriptions));
            }

            sb.Append(')');

            if (options.OptimiserType != OptimiserType.IRLS)
            {
                sb.Append(" with " + options.OptimiserType.ToString());
            }

            return sb.ToString();
        }
    }
}
