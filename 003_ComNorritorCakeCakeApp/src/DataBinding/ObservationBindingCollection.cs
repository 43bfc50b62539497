using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding;

/// <summary>
/// Presents a list of Observation objects to a data grid as rows of ObservationBinding. The
/// Observation list holds the row order, and a dictionary maps each Observation to its binding.
/// Every index-based operation goes through source and then looks up the binding in mirror, so both
/// are changed together under SyncRoot. Each stored binding's PropertyChanged raises ItemChanged
/// for its current index, and structural changes raise ItemAdded, ItemDeleted or Reset through
/// InvokeListChanged, which stays silent between BeginUpdate and EndUpdate. The grid's pending new
/// row is a non-permanent binding kept at the end, and Add, AddNew and PermanentCount treat it
/// specially.
/// </summary>
public sealed class ObservationBindingCollection : IList<ObservationBinding>, IBindingList, ITypedList
{
    /// <summary>
    /// Host topology to decide visible columns, and whether we are enabled to edit them
    /// </summary>
    public Topology? CurrentTopology { get; set; }

    /// <summary>
    /// Edited in place; the collection keeps no copy of the observations.
    /// </summary>
    private readonly IList<Observation> source;
    /// <summary>
    /// One binding per Observation, keyed by the Observation itself; the indexer and enumerator
    /// throw if an Observation in source has no entry here.
    /// </summary>
    private readonly IDictionary<Observation, ObservationBinding> mirror;
    readonly DataModel model;
    /// <summary>
    /// Depth of nested BeginUpdate calls; ListChanged is raised only while it is zero.
    /// </summary>
    private volatile int notifyCount = 0;

    public ObservationBindingCollection(IList<Observation> source, DataModel model)
    {
        this.source = source;
        this.model = model;
        SyncRoot = new object();
        AutoSort = false;

        mirror = new Dictionary<Observation, ObservationBinding>();
        Rebuild();
    }

    public void Rebuild()
    {
        // Every observation gets a new permanent binding, so a rebuilt collection has no pending
        // new row; a Reset then tells grids to reload.
        mirror.Clear();
        foreach (var o in source)
        {
            var bind = new ObservationBinding(this, o, model, true);
            bind.PropertyChanged += BindingPropertyChangedHandler;
            mirror[o] = bind;
        }
        InvokeListChanged(new ListChangedEventArgs(ListChangedType.Reset, -2));
    }

    /// <summary>
    /// Exchanges the values of columns c1 and c2 in every observation; the bindings stay the same,
    /// so only a Reset is raised.
    /// </summary>
    public void SwapColumns(string c1, string c2)
    {
        foreach (var o in source)
        {
            double tmp = o.GetValue(c1);
            double tmp1 = o.GetValue(c2);
            o.SetValue(c1, tmp1);
            o.SetValue(c2, tmp);
        }
        InvokeListChanged(new ListChangedEventArgs(ListChangedType.Reset, -3));
    }

    public bool AutoSort { get; set; }

    public bool IsSynchronized => false;

    public object SyncRoot { get; }

    public bool IsFixedSize => false;

    /// <summary>
    /// Enumerates in source order, the same order used by the indexer.
    /// </summary>
    public IEnumerator<ObservationBinding> GetEnumerator() => source.Select(o => mirror[o]).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool IsReadOnly => source.IsReadOnly;

    public int Count => source.Count;

    public int PermanentCount { get {
            int count = Count;
            // Leaves out a trailing pending row: Count 5 with a non-permanent last row gives 4,
            // and an empty list gives 0.
            return count - ((count>0 && !this[count-1].Permanent) ? 1 : 0);
    } }

    /// <summary>
    /// Calls nest; each BeginUpdate needs a matching EndUpdate.
    /// </summary>
    public void BeginUpdate() => ++notifyCount;

    public void EndUpdate()
    {
        if (notifyCount <= 0) throw new InvalidOperationException("Can't EndUpdate, no updates in progress");
        // Notifications raised in the meantime are dropped, not queued, so the outermost EndUpdate
        // sends one Reset for all of them.
        if (--notifyCount == 0) InvokeListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    public bool IsUpdating => notifyCount > 0;

    public ObservationBinding this[int index]
    {
        get => mirror[source[index]];
        set {
            // Replacing a row unhooks the old binding and hooks the new one; no ListChanged is
            // raised for it.
            var old = source[index];
            if (mirror.TryGetValue(old, out var oldBind))
            {
                oldBind.PropertyChanged -= BindingPropertyChangedHandler;
                mirror.Remove(old);
            }
            source[index] = value.Source;
            // The replaced observation's mirror entry is removed before the new one is stored.
            mirror[value.Source] = value;
            value.PropertyChanged += BindingPropertyChangedHandler;
        }
    }

    object IList.this[int index]
    {
        get => this[index];
        set => this[index] = (ObservationBinding)value;
    }

    public bool Remove(ObservationBinding obs)
    {
        // The row is found by its Observation, not by binding identity.
        var index = source.IndexOf(obs.Source);
        if (index >= 0)
        {
            RemoveAt(index);
            return true;
        }
        return false;
    }

    void IList.Remove(object o) => Remove((ObservationBinding)o);

    public void RemoveAt(int index)
    {
        lock (SyncRoot)
        {
            var o = source[index];
            source.RemoveAt(index);
            mirror.Remove(o);
        }
        // Raised outside the lock, after both source and mirror have dropped the row.
        InvokeListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
    }

    public int IndexOf(ObservationBinding observation)
    {
        return source.IndexOf(observation.Source);
    }

    int IList.IndexOf(object o) => IndexOf((ObservationBinding)o);

    public void CopyTo(ObservationBinding[] target, int index) => source.Select(o => mirror[o]).ToArray().CopyTo(target, index);

    void ICollection.CopyTo(Array target, int index) => CopyTo((ObservationBinding[])target, index);

    /// <summary>
    /// A linear scan over the stored bindings in mirror.
    /// </summary>
    public bool Contains(ObservationBinding obs) => mirror.Values.Contains(obs);

    bool IList.Contains(object o) => Contains((ObservationBinding)o);

    public void Clear()
    {
        lock (SyncRoot)
        {
            source.Clear();
            // Unhooking every binding first means later edits to old bindings raise no ItemChanged
            // here.
            foreach (var o in mirror.Values)
            {
                o.PropertyChanged -= BindingPropertyChangedHandler;
            }
            mirror.Clear();
        }
        InvokeListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    public void Add(ObservationBinding obs)
    {
        Add(obs, true);
    }

    /// <summary>
    /// With ignoreNew true and a pending new row at the end, obs is inserted just before it so the
    /// pending row stays last: with 3 rows and the last one pending, obs lands at index 2 and the
    /// pending row moves to 3. Otherwise obs is appended and ItemAdded reports the last index.
    /// </summary>
    public void Add(ObservationBinding obs, bool ignoreNew)
    {
        // only ignore new for typical row adds - not sorting/swapping etc
        if (ignoreNew && Count > 0 && !mirror[source[Count - 1]].Permanent)
            Insert(Count - 1, obs);
        else
        {
            lock (SyncRoot)
            {
                source.Add(obs.Source);
                mirror[obs.Source] = obs;
                obs.PropertyChanged += BindingPropertyChangedHandler;
            }
            InvokeListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, Count - 1));
        }
    }

    int IList.Add(object obj)
    {
        Add((ObservationBinding)obj);
        return Count - 1;
    }

    /// <summary>
    /// Stores and hooks obs like Add, but at the given index, then reports ItemAdded at that index.
    /// </summary>
    public void Insert(int before, ObservationBinding obs)
    {
        lock (SyncRoot)
        {
            source.Insert(before, obs.Source);
            mirror[obs.Source] = obs;
            obs.PropertyChanged += BindingPropertyChangedHandler;
        }
        InvokeListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, before));
    }

    void IList.Insert(int index, object o) => Insert(index, (ObservationBinding)o);

    private void BindingPropertyChangedHandler(object? sender, PropertyChangedEventArgs e)
    {
        var b = (ObservationBinding)sender!;
        // The index is looked up on each change because inserts, removals and sorting move rows.
        var index = source.IndexOf(b.Source);
        if (index >= 0) // might be removed!
        {
            InvokeListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
        }
    }

    /// <summary>
    /// Sorts only when AutoSort is on or sorting is forced, and only when source is a
    /// List&lt;Observation&gt;, using its default ordering of Observation; other list types are
    /// left alone. Bindings need no moving because mirror is keyed by Observation.
    /// </summary>
    public void SortIfPossible(bool forceSort)
    {
        if (AutoSort || forceSort)
            if (source is List<Observation> host)
            {
                host.Sort();
                InvokeListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
    }

    /// <summary>
    /// Column discovery builds a throwaway non-permanent binding over an Observation with NaN time
    /// and one key per column, then returns that binding's descriptors. In water-sediment mode each
    /// compartment yields two keys, so a compartment A gives A_W and A_S.
    /// </summary>
    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[]? accessors)
    {
        var newOb = new ObservationBinding();
        if (model.StudyOptions.StudyMode == StudyMode.WaterSediment)
        {
            var names = new List<string>();
            foreach (var compName in model.DefaultTopology.CompartmentNames) 
            {
                names.Add(compName + "_W");
                names.Add(compName + "_S"); 
            }
            newOb = new ObservationBinding(this, new Observation(double.NaN, names), model, false);
        }
        else
        {
            newOb = new ObservationBinding(this, new Observation(double.NaN, model.DefaultTopology.CompartmentNames), model, false);
        }
        return newOb.GetProperties();
    }

    public string GetListName(PropertyDescriptor[]? listAccessors)
    {
        return typeof(ObservationBinding).Name;
    }

    /// <summary>
    /// Otherwise a new pending row is made over a NaN-time Observation keyed like
    /// GetItemProperties, and it is appended with ignoreNew false so it becomes the last row.
    /// </summary>
    public object AddNew()
    {
        Console.WriteLine("AddNew");
        // Mono's grid asks for a new row again while it moves the current cell onto the row it has
        // just added, so a pending new row is handed back instead of adding a second one.
        if (Type.GetType("Mono.Runtime") != null && Count > 0 && !this[Count - 1].Permanent)
            return this[Count - 1];
        var obs = new ObservationBinding();
        if (model.StudyOptions.StudyMode == StudyMode.WaterSediment)
        {
            var names = new List<string>();
            foreach (var compName in model.DefaultTopology.CompartmentNames)
            {
                names.Add(compName + "_W");
                names.Add(compName + "_S"); 
            }
            obs = new ObservationBinding(this, new Observation(double.NaN, names), model, false);
        }
        else
        {
            obs = new ObservationBinding(this, new Observation(double.NaN, model.DefaultTopology.CompartmentNames), model, false);
        }
       
        Add(obs, false);
        return obs;
    }

    public event ListChangedEventHandler? ListChanged;

    /// <summary>
    /// Every change notification passes through here, so suppression during updates covers all of
    /// them.
    /// </summary>
    private void InvokeListChanged(ListChangedEventArgs e)
    {
        if (notifyCount == 0)
        {
            ListChanged?.Invoke(this, e);
        }
    }

    bool IBindingList.AllowEdit => true;

    bool IBindingList.AllowNew => true;

    bool IBindingList.AllowRemove => true;

    bool IBindingList.SupportsChangeNotification => true;

    bool IBindingList.SupportsSearching => false;

    /// <summary>
    /// Sorting and searching are declared unsupported, and the members below throw
    /// NotSupportedException.
    /// </summary>
    bool IBindingList.SupportsSorting => false;

    bool IBindingList.IsSorted => throw new NotSupportedException();

    ListSortDirection IBindingList.SortDirection => throw new NotSupportedException();

    PropertyDescriptor IBindingList.SortProperty => throw new NotSupportedException();

    void IBindingList.AddIndex(PropertyDescriptor property) => throw new NotSupportedException();

    void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();

    int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();

    void IBindingList.RemoveIndex(PropertyDescriptor property) => throw new NotSupportedException();

    void IBindingList.RemoveSort() => throw new NotSupportedException();
}
