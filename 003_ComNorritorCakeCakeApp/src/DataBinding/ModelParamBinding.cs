/*
 * Exposes one named parameter of a CompModel as an editable grid row, reading and writing
 * source.Parameters[ParameterName] on every access rather than caching values. GetBindingList
 * joins the model's parameter rows and the compartment's flow-fraction rows into one array. Each
 * row is wrapped in PrefixedModelParamBinding when a prefix is given. The setters notify and call
 * Dirty even when the value is unchanged, and the limit setters keep LowerLimit below UpperLimit
 * and InitialValue within them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding;

public class ModelParamBinding : BaseBindings, IModelParamBinding
{
    private readonly CompModel source;

    private ModelParamBinding(CompModel source, string paramName)
    {
        this.source = source;
        // Name and ParameterName start equal; ParameterName is the lookup key into Parameters.
        ParameterName = Name = paramName;
    }

    public static event EventHandler? ParameterBecameDirty;

    public string Name { get; }

    internal string ParameterName { get; }

    public double InitialValue
    {
        get => source.Parameters[ParameterName].InitialValue;
        set
        {
            // Clamps into the limits before storing: with UpperLimit 10, setting 12 stores 10.
            if (LowerLimit != null && value < LowerLimit)
                value = LowerLimit.Value;
            else if (UpperLimit != null && value > UpperLimit)
                value = UpperLimit.Value;
            source.Parameters[ParameterName].InitialValue = value;
            NotifyPropertyChanged(nameof(InitialValue));
            Dirty();
        }
    }

    public double? LowerLimit
    {
        get => source.Parameters[ParameterName].LowerLimit;
        set
        {
            source.Parameters[ParameterName].LowerLimit = value;
            NotifyPropertyChanged(nameof(LowerLimit));
            // Pushes the upper limit above a lower limit that reached it, by max(|value|/10, 0.1):
            // lower 20 with upper 15 gives upper 22.
            if (value != null && UpperLimit != null && value.Value >= UpperLimit.Value)
                UpperLimit = (value.Value + Math.Max(Math.Abs(value.Value)/10, 0.1));
            if (value != null && InitialValue < value.Value)
                InitialValue = value.Value;
            Dirty();
        }
    }

    public double? UpperLimit
    {
        get => source.Parameters[ParameterName].UpperLimit;
        set
        {
            source.Parameters[ParameterName].UpperLimit = value;
            NotifyPropertyChanged(nameof(UpperLimit));
            // Same rule in reverse; the nested LowerLimit set lands below value, so it does not
            // loop back into this setter.
            if (value != null && LowerLimit != null && value.Value <= LowerLimit.Value)
                LowerLimit = (value.Value - Math.Max(Math.Abs(value.Value)/10, 0.1));
            if (value != null && InitialValue > value.Value)
                InitialValue = value.Value;
            Dirty();
        }
    }

    public bool Fixed
    {
        get => source.Parameters[ParameterName].IsFixed;
        set
        {
            source.Parameters[ParameterName].IsFixed = value;
            NotifyPropertyChanged(nameof(Fixed));
            Dirty();
        }
    }

    public static IList<IModelParamBinding> GetBindingList(Compartment c, string? prefix)
    {
        var paramsList = new List<IModelParamBinding>();
        // Model parameters come first, in the order Parameters enumerates them, followed by the
        // flow fractions of c.
        paramsList.AddRange(c.Model.Parameters.Select(param => GetBinding(c.Model, param.Key, prefix)));
        paramsList.AddRange(FlowFractionBinding.GetBindingList(c, prefix));
        // Mono's grids read every row with the first row's properties unless the source is an
        // array, whose element type is the interface.
        return paramsList.ToArray();
    }

    private static IModelParamBinding GetBinding(CompModel model, string paramName, string? prefix)
    {
        var binding = new ModelParamBinding(model, paramName);
        // The relay keeps the original sender, so the static event reports which row became dirty.
        binding.BecameDirty += (s, e) => { ParameterBecameDirty?.Invoke(s, e); };
        return string.IsNullOrEmpty(prefix) ? binding : new PrefixedModelParamBinding(binding, prefix);
    }

    public int CompareTo(object? obj) => obj is IModelParamBinding other ? string.Compare(Name, other.Name, StringComparison.InvariantCulture) : -1;
}
