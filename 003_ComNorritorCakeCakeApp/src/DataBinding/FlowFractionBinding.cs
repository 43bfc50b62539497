/*
 * Exposes one compartment's flow fraction toward a destination compartment as an editable grid
 * row, and writes every change straight into the ModelParam taken from the source's FlowFractions.
 * GetBindingList orders the destinations and builds one binding per destination, wrapping it in
 * PrefixedModelParamBinding when a prefix is given. Each setter changes the model only when the
 * value differs, then raises a property change and calls Dirty. Every instance's BecameDirty is
 * relayed to the static ParameterBecameDirty, so one handler can watch all rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;


namespace Com.Norritor.Cake.CakeApp.DataBinding;

public class FlowFractionBinding : BaseBindings, IModelParamBinding
{
    private readonly ModelParam source;

    private FlowFractionBinding(Compartment source, Compartment dest)
    {
        // Only the flow fraction entry is kept; dest itself is reached later only through its
        // PropertyChanged event.
        this.source = source.FlowFractions[dest];
        // The row name follows the destination's ExportedName, so renaming dest rebuilds Name and
        // notifies the grid.
        dest.PropertyChanged += Dest_PropertyChanged;
        Name = "flow to " + dest.ExportedName;
    }

    private void Dest_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is Compartment compartment && e.PropertyName == nameof(Compartment.ExportedName))
        {
            Name = "flow to " + compartment.ExportedName;
            NotifyPropertyChanged(nameof(Name));
        }
    }

    public static event EventHandler? ParameterBecameDirty;

    public static List<IModelParamBinding> GetBindingList(Compartment parent, string? prefix)
    {
        var ffs = new Compartment[parent.FlowFractions.Count];
        parent.FlowFractions.Keys.CopyTo(ffs, 0);
        ParentThenAlphabeticallyComparer comparer = new ParentThenAlphabeticallyComparer();
        // After ordering, the last destination is dropped when parent has no sink: with three
        // destinations and HasSink false, TakeWhile stops at index 2 and two bindings result; with
        // none, the list is empty.
        return [.. ffs.OrderBy(x => x.Name, comparer).TakeWhile((_, i) => parent.HasSink || i != ffs.Length-1).Select(metabolite => GetFfBinding(parent, metabolite, prefix))];
    }

    static IModelParamBinding GetFfBinding(Compartment source, Compartment dest, string? prefix)
    {
        var binding = new FlowFractionBinding(source, dest);
        // Relays with the original sender, so listeners of the static event can tell which row
        // changed.
        binding.BecameDirty += (s, e) => { ParameterBecameDirty?.Invoke(s, e); };
        return string.IsNullOrEmpty(prefix) ? binding : new PrefixedModelParamBinding(binding, prefix);
    }

    public bool Fixed
    {
        get => source.IsFixed;
        set
        {
            if (source.IsFixed != value)
            {
                source.IsFixed = value;
                NotifyPropertyChanged(nameof(Fixed));
                Dirty();
            }
        }
    }

    public string Name { get; private set; }

    public double InitialValue
    {
        get => source.InitialValue;
        set
        {
            if (source.InitialValue != value)
            {
                // A value outside the limits is clamped before it is stored: with LowerLimit 0.2,
                // setting 0.1 stores 0.2.
                if (LowerLimit != null && value < LowerLimit)
                    value = LowerLimit.Value;
                else if (UpperLimit != null && value > UpperLimit)
                    value = UpperLimit.Value;

                source.InitialValue = value;
                NotifyPropertyChanged(nameof(InitialValue));
                Dirty();
            }
        }
    }

    public double? UpperLimit
    {
        get => source.UpperLimit;
        set
        {
            if (source.UpperLimit != value)
            {
                source.UpperLimit = value;
                NotifyPropertyChanged(nameof(UpperLimit));
                // If the new upper limit is not above the lower one, the lower limit is moved
                // below it by a tenth of its magnitude, at least 0.1: upper 5 with lower 7 gives
                // lower 4.5. That lower value sits below upper, so its own setter does not push
                // upper again.
                if (value != null && LowerLimit != null && value.Value <= LowerLimit.Value)
                    LowerLimit = value.Value - Math.Max(Math.Abs(value.Value)/10, 0.1);
                if (value != null && InitialValue > value.Value)
                    InitialValue = value.Value;
                Dirty();
            }
        }
    }

    public double? LowerLimit
    {
        get => source.LowerLimit;
        set
        {
            if (source.LowerLimit != value)
            {
                source.LowerLimit = value;
                NotifyPropertyChanged(nameof(LowerLimit));
                // Mirrors the UpperLimit rule: lower 0.5 with upper 0.3 gives upper 0.5 +
                // max(0.05, 0.1) = 0.6.
                if (value != null && UpperLimit != null && value.Value >= UpperLimit.Value)
                    UpperLimit = value.Value + Math.Max(Math.Abs(value.Value)/10, 0.1);
                if (value != null && InitialValue < value.Value)
                    InitialValue = value.Value;
                Dirty();
            }
        }
    }

    /// <summary>
    /// Orders by Name with invariant culture; this binding sorts before any object that is not an
    /// IModelParamBinding.
    /// </summary>
    public int CompareTo(object? obj) => obj is IModelParamBinding other ? string.Compare(Name, other.Name, StringComparison.InvariantCulture) : -1;
}
