using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Com.Norritor.Cake.CakeApp.Model;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Com.Norritor.Cake.CakeApp.DataBinding;

/// <summary>
/// One grid row over an Observation, exposing time and one column per compartment (two per
/// compartment in water-sediment mode) as dynamic double properties.
/// </summary>
public class ObservationBinding : CustomTypeDescriptor, IEditableObject, INotifyPropertyChanged
{
    private Observation observation;
    private DataModel model;
    private ObservationBindingCollection host;
    /// <summary>
    /// A non-permanent row is the grid's new-row entry; it becomes permanent on EndEdit (on Mono
    /// also once a value is set) and is removed on CancelEdit.
    /// </summary>
    private bool permanent = false; // track whether we're a "real" child or the ghost entry
    private bool timeChanged; // track whether time's been changed

    internal bool Permanent { get => permanent; }

    public event PropertyChangedEventHandler? PropertyChanged;

    internal ObservationBinding(ObservationBindingCollection host, Observation observation, DataModel model, bool permanent)
    {
        Init(host, observation, model, permanent);
    }

    internal void Init(ObservationBindingCollection host, Observation observation, DataModel model, bool permanent)
    {
        this.host = host;
        this.observation = observation;
        this.model = model;
        this.permanent = permanent;
    }

    /// <summary>
    /// Empty constructor to be used as a place holder for generating the observations properties types
    /// </summary>
    public ObservationBinding()
    {
        // this initialization happens when the grid view control needs to discover the fields we are bingding to, when it really doesn't know
        // in this case we know it is the entry column at the bottom and we do not want any entries added to existing observations
    }

    public Observation Source { get => observation; }

    public override PropertyDescriptorCollection GetProperties(Attribute[]? attr)
    { return GetProperties(); }

    public override PropertyDescriptorCollection GetProperties()
    {
        var properties = new List<PropertyDescriptor>();
        properties.Add(new CompartmentPropertyDescriptor("Time (" + model.StudyOptions.TimeUnits + ")"));
        // Falls back to the model's default topology when the host has no current topology.
        Topology top = host.CurrentTopology != null ? host.CurrentTopology : model.DefaultTopology;
        if (model.StudyOptions.StudyMode == StudyMode.WaterSediment)
        {
            // Water-sediment mode lists all _W columns first, then all _S columns.
            properties.AddRange(top.CompartmentDisplayNames.ConvertAll(s =>
                (PropertyDescriptor)new CompartmentPropertyDescriptor(s + "_W (" + model.StudyOptions.MeasurementUnits + ")")));
            properties.AddRange(top.CompartmentDisplayNames.ConvertAll(s =>
                (PropertyDescriptor)new CompartmentPropertyDescriptor(s + "_S (" + model.StudyOptions.MeasurementUnits + ")")));
        }
        else
        {
            properties.AddRange(top.CompartmentDisplayNames.ConvertAll(s =>
                (PropertyDescriptor)new CompartmentPropertyDescriptor(s + " (" + model.StudyOptions.MeasurementUnits + ")")));
        }
        return new PropertyDescriptorCollection(properties.ToArray());
    }

    class CompartmentPropertyDescriptor : PropertyDescriptor
    {
        private string name;

        internal CompartmentPropertyDescriptor(string name)
            : base(name, [])
        {
            this.name = name;
        }
        public override bool ShouldSerializeValue(object component) => false;

        public override object GetValue(object component)
        {
            var cmp = (ObservationBinding)component;
            double value;
            // The column title is mapped back to the compartment name used as the concentrations
            // key.
            string rn = GetRealName(name, cmp.host.CurrentTopology != null ? cmp.host.CurrentTopology : cmp.model.DefaultTopology);
            if (rn == "Time")
            {
                value = cmp.Source.Time;
            }
            else
            {
                var ok = GetValues(cmp).TryGetValue(rn, out value);
                if (!ok) value = double.NaN;
            }
            // NaN and missing keys show as DBNull so the grid cell appears empty.
            return (!double.IsNaN(value)) ? value : DBNull.Value;
        }

        static Dictionary<string, double> GetValues(ObservationBinding component)
            => component.observation!.Concentrations;

        public override void SetValue(object component, object value)
        {
            var cmp = (ObservationBinding)component;
            var rn = GetRealName(name, cmp.host.CurrentTopology != null ? cmp.host.CurrentTopology : cmp.model!.DefaultTopology);
            // Anything that is not a double, such as a cleared cell, is stored as NaN.
            var v = value is double ? (double)value : double.NaN;
            if (rn == "Time")
            {
                cmp.Source.Time = v;
                // Marks the row so EndEdit can re-sort by time.
                cmp.timeChanged = true;
            }
            else
            {
                GetValues(cmp)[rn] = v;
            }
            // Mono's grid cancels, rather than ends, the edit of a new row it commits, so a row
            // with a value set is made permanent here.
            if (Type.GetType("Mono.Runtime") != null) cmp.permanent = true;
            cmp.NotifyPropertyChanged(rn);
        }

        public override void ResetValue(object component)
        { }

        public override bool CanResetValue(object component) => false;

        public override Type PropertyType => typeof(double);

        public override Type ComponentType => typeof(ObservationBinding);

        public override bool IsReadOnly => false;

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private static string GetRealName(string name, Topology topology)
        {
            // parse out METABOLIT_S to get the metabolite compartment name and the property (_S) we are getting
            // otherwise if MESALAZINE_W we also need to remove the _W, either way we need the name to be just MESALAZINE for this classes work
            Match match = Regex.Match(name, @"^(.+)( \(.*?\))$");
            if (match.Success) {
                name = match.Groups[1].Value;
            }
            // A display name is translated to the compartment name at the same index; unmatched
            // names, including _W/_S suffixed ones, return unchanged.
            for (var i = 0; i < topology.CompartmentDisplayNames.Count; i++)
            {
                if (topology.CompartmentDisplayNames[i].Equals(name))
                    return topology.CompartmentNames[i];
            }
            return name;
        }
    }

    public void BeginEdit() { timeChanged = false; }

    public void EndEdit()
    {
        if (!permanent) { permanent = true; }
        // Only a changed time can alter the row order, so sorting is skipped otherwise.
        if (timeChanged) { host.SortIfPossible(false); }
    }

    public void CancelEdit() { if (!permanent) host.Remove(this); }

    public void NotifyPropertyChanged(string propname)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propname));
    }
}
