/*
 * Carries the name of a compartment together with its previous and new model types to handlers of
 * a change event, all fixed at construction.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class CompartmentModelChangedEventArgs : EventArgs
    {
        public CompartmentModelChangedEventArgs(string compartmentName, ModelType oldModelType, ModelType newModelType)
        {
            CompartmentName = compartmentName;
            OldModelType = oldModelType;
            NewModelType = newModelType;
        }

        public string CompartmentName { get; }

        public ModelType OldModelType { get; }

        public ModelType NewModelType { get; }
    }
}
