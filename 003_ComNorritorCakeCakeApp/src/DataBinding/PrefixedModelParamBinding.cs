/*
 * Wraps another parameter binding and puts a fixed prefix in front of its name. Every value
 * property reads and writes straight through to the wrapped binding. PropertyChanged events from
 * the wrapped binding are raised again from the wrapper with the same property name, so views
 * bound to the wrapper refresh.
 */
using System;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class PrefixedModelParamBinding : BaseBindings, IModelParamBinding
    {
        #region private instance fields

        private readonly string prefix;
        private readonly IModelParamBinding parent;

        #endregion

        internal PrefixedModelParamBinding(IModelParamBinding parent, string prefix)
        {
            this.parent = parent;
            this.prefix = prefix;
            // Forwarding keeps the wrapper in step when the wrapped binding changes without going
            // through the wrapper.
            parent.PropertyChanged += (s, e) => NotifyPropertyChanged(e.PropertyName);
        }

        #region public properties used for bindings

        public string Name => prefix + parent.Name;

        public double InitialValue
        {
            get => parent.InitialValue;
            set => parent.InitialValue = value;
        }

        public double? LowerLimit
        {
            get => parent.LowerLimit;
            set => parent.LowerLimit = value;
        }

        public double? UpperLimit
        {
            get => parent.UpperLimit;
            set => parent.UpperLimit = value;
        }

        public bool Fixed
        {
            get => parent.Fixed;
            set => parent.Fixed = value;
        }

        #endregion

        public int CompareTo(object? obj)
        {
            // Sorting compares the prefixed names, which groups parameters by metabolite prefix.
            // Any other object, including null, compares as greater, so the wrapper sorts before
            // it.
            if (obj is IModelParamBinding other)
                return string.Compare(Name, other.Name, StringComparison.InvariantCulture);
            return -1;
        }
    }
}
