using System;
using System.ComponentModel;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    /// <summary>
    /// A row of the parameter grid: one model parameter or flow fraction. Rows sort by name.
    /// </summary>
    public interface IModelParamBinding : INotifyPropertyChanged, IComparable
    {
        string Name { get; }

        double InitialValue { get; set; }

        double? LowerLimit { get; set; }

        double? UpperLimit { get; set; }

        bool Fixed { get; set; }
    }
}
