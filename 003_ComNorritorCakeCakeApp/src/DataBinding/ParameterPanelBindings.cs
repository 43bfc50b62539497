/*
 * Gives the parameter panel its bindable state for the current topology: a flat, sorted list of
 * metabolite parameter bindings, a colour scheme, and for each of A1, B1, C1 and D1 a flag that
 * switches that metabolite between SFO and DFOP models. Each flag setter finds the metabolite by
 * name and keeps its outgoing model in a cache field for that name. It then swaps in the cached
 * model of the other type and raises CompartmentModelChanged. CurrentTopology must be set before
 * the computed properties are read, because they dereference it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class ParameterPanelBindings : BaseBindings
    {
        #region private instance fields

        private readonly DataModel source;

        private ColorScheme dataGroupColorScheme;
        /// <summary>
        /// Each name has a pair of fields holding the model it had before its last switch away, so
        /// switching back brings back its earlier parameters. All start null, so the first switch
        /// in either direction passes null to ChangeToDfop or ChangeToSfo.
        /// </summary>
        private CompModel a1CachedSfoModel;
        private CompModel a1CachedDfopModel;
        private CompModel b1CachedSfoModel;
        private CompModel b1CachedDfopModel;
        private CompModel c1CachedSfoModel;
        private CompModel c1CachedDfopModel;
        private CompModel d1CachedSfoModel;
        private CompModel d1CachedDfopModel;

        #endregion

        public event EventHandler<CompartmentModelChangedEventArgs>? CompartmentModelChanged;

        internal ParameterPanelBindings(DataModel source)
        {
            this.source = source;
        }

        #region public properties used for bindings

        public Topology? CurrentTopology { get; set; }

        public ColorScheme? DataGroupColorScheme
        {
            get => dataGroupColorScheme;
            set
            {
                dataGroupColorScheme = value!;
                // Raised on every set, even when the value is unchanged.
                NotifyPropertyChanged(nameof(DataGroupColorScheme));
            }
        }

        public IList<IModelParamBinding>? MetaboliteParameters
        {
            get
            {
                // Only the first parent compartment is walked. The seen list keeps a metabolite
                // reachable along two paths from being listed twice.
                var comp = CurrentTopology!.ParentCompartments[0];
                var list = new List<IModelParamBinding>();
                var seen = new List<Compartment>();
                AddChildrenToList(list, comp, seen);
                list.Sort(); // Sort list to get the order f1, f2, k1, nonexport, k_form etc.
                // An array, so that Mono's grid reads the flow fractions through the interface.
                return list.ToArray();
            }
        }

        /// <summary>
        /// True when at least one of the four names is a primary metabolite that currently has a
        /// DFOP model.
        /// </summary>
        public bool AnyPrimaryMetaboliteIsDfop => (A1IsPrimaryMetabolite && A1IsChangedToDfop)
                                                  || (B1IsPrimaryMetabolite && B1IsChangedToDfop)
                                                  || (C1IsPrimaryMetabolite && C1IsChangedToDfop)
                                                  || (D1IsPrimaryMetabolite && D1IsChangedToDfop);

        public bool A1IsPrimaryMetabolite => CompartmentIsPrimaryMetabolite("A1");

        public bool A1IsChangedToDfop
        {
            get
            {
                // Only metabolites directly under a parent compartment are searched, and the first
                // name match wins. If none matches, the flag reads false.
                var a1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "A1");
                return a1Comp != null && a1Comp.Model.Type.Equals(ModelType.DFOP);
            }
            set
            {
                // comp A1
                var a1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "A1");
                // If the topology has no A1 directly under a parent compartment, the setter does
                // nothing and raises no event.
                if (a1Comp == null) return;
                // When the requested type already matches, neither branch runs, so the caches stay
                // untouched and no event fires.
                if (value && a1Comp.Model.Type == ModelType.SFO)
                {
                    // Currently SFO , change to DFOP
                    a1CachedSfoModel = a1Comp.Model;
                    // The current model is cached before the swap so it is not lost, and the event
                    // is raised after the swap so handlers see the new model.
                    a1Comp.ChangeToDfop(a1CachedDfopModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("A1", ModelType.SFO,
                        ModelType.DFOP));
                }
                else if (!value && a1Comp.Model.Type == ModelType.DFOP)
                {
                    // Currently DFOP , change to SFO
                    a1CachedDfopModel = a1Comp.Model;
                    // Mirrors the SFO-to-DFOP branch: the DFOP model is cached first, then the
                    // cached SFO model is restored.
                    a1Comp.ChangeToSfo(a1CachedSfoModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("A1", ModelType.DFOP,
                        ModelType.SFO));
                }
            }
        }

        public bool B1IsPrimaryMetabolite => CompartmentIsPrimaryMetabolite("B1");

        /// <summary>
        /// Same steps as A1IsChangedToDfop, using its own B1 cache pair.
        /// </summary>
        public bool B1IsChangedToDfop
        {
            get
            {
                var b1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "B1");
                return b1Comp != null && b1Comp.Model.Type.Equals(ModelType.DFOP);
            }
            set
            {
                // comp B1
                var b1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "B1");
                if (b1Comp == null) return;
                if (value && b1Comp.Model.Type == ModelType.SFO)
                {
                    // Currently SFO , change to DFOP
                    b1CachedSfoModel = b1Comp.Model;
                    b1Comp.ChangeToDfop(b1CachedDfopModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("B1", ModelType.SFO,
                        ModelType.DFOP));
                }
                else if (!value && b1Comp.Model.Type == ModelType.DFOP)
                {
                    // Currently DFOP , change to SFO
                    b1CachedDfopModel = b1Comp.Model;
                    b1Comp.ChangeToSfo(b1CachedSfoModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("B1", ModelType.DFOP,
                        ModelType.SFO));
                }
            }
        }

        public bool C1IsPrimaryMetabolite => CompartmentIsPrimaryMetabolite("C1");

        /// <summary>
        /// Same steps as A1IsChangedToDfop, using its own C1 cache pair.
        /// </summary>
        public bool C1IsChangedToDfop
        {
            get
            {
                var c1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "C1");
                return c1Comp != null && c1Comp.Model.Type.Equals(ModelType.DFOP);
            }
            set
            {
                // comp C1
                var c1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "C1");
                if (c1Comp == null) return;
                if (value && c1Comp.Model.Type == ModelType.SFO)
                {
                    // Currently SFO , change to DFOP
                    c1CachedSfoModel = c1Comp.Model;
                    c1Comp.ChangeToDfop(c1CachedDfopModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("C1", ModelType.SFO,
                        ModelType.DFOP));
                }
                else if (!value && c1Comp.Model.Type == ModelType.DFOP)
                {
                    // Currently DFOP , change to SFO
                    c1CachedDfopModel = c1Comp.Model;
                    c1Comp.ChangeToSfo(c1CachedSfoModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("C1", ModelType.DFOP,
                        ModelType.SFO));
                }
            }
        }

        public bool D1IsPrimaryMetabolite => CompartmentIsPrimaryMetabolite("D1");

        /// <summary>
        /// Same steps as A1IsChangedToDfop, using its own D1 cache pair.
        /// </summary>
        public bool D1IsChangedToDfop
        {
            get
            {
                var d1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "D1");
                return d1Comp != null && d1Comp.Model.Type.Equals(ModelType.DFOP);
            }
            set
            {
                // comp D1
                var d1Comp = CurrentTopology!.ParentCompartments.SelectMany(x => x.Metabolites).FirstOrDefault(x => x.Name == "D1");
                if (d1Comp == null) return;
                if (value && d1Comp.Model.Type == ModelType.SFO)
                {
                    // Currently SFO , change to DFOP
                    d1CachedSfoModel = d1Comp.Model;
                    d1Comp.ChangeToDfop(d1CachedDfopModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("D1", ModelType.SFO,
                        ModelType.DFOP));
                }
                else if (!value && d1Comp.Model.Type == ModelType.DFOP)
                {
                    // Currently DFOP , change to SFO
                    d1CachedDfopModel = d1Comp.Model;
                    d1Comp.ChangeToSfo(d1CachedSfoModel);
                    OnCompartmentModelChanged(new CompartmentModelChangedEventArgs("D1", ModelType.DFOP,
                        ModelType.SFO));
                }
            }
        }

        #endregion

        internal static IList<IModelParamBinding> GetModelParameterSource(ModelType modelType, Topology topology)
        {
            // Single throws unless exactly one parent compartment has the requested model type.
            // With zero or two matches, no bindings are returned.
            var compartment = topology.ParentCompartments.Single(x => x.Model.Type == modelType);
            // An empty prefix leaves parameter names unchanged, because only one compartment is
            // involved.
            return ModelParamBinding.GetBindingList(compartment, string.Empty);
        }

        #region private methods

        /// <summary>
        /// Depth-first walk in which each child's descendants are added before the child's own
        /// bindings. The order is not final, because the caller sorts the list afterwards.
        /// </summary>
        private static void AddChildrenToList(List<IModelParamBinding> list, Compartment comp, List<Compartment> seen)
        {
            foreach (var child in comp.Metabolites)
            {
                if (!seen.Contains(child))
                {
                    AddChildrenToList(list, child, seen);
                    // The prefix is the child's exported name plus a space, so every metabolite's
                    // parameter names stay distinct in the combined list.
                    list.AddRange(ModelParamBinding.GetBindingList(child, child.ExportedName! + " "));
                    // A child is marked seen only after its subtree has been added.
                    seen.Add(child);
                }
            }
        }

        /// <summary>
        /// A name counts as primary when it is a direct metabolite of the first parent compartment
        /// and does not also appear as a metabolite of any deeper compartment. For example, if A1
        /// sits under the parent and also under B1, A1 is not primary.
        /// </summary>
        private bool CompartmentIsPrimaryMetabolite(string name)
        {
            var parentComp = CurrentTopology!.ParentCompartments.First();

            // The parent itself is excluded here, otherwise its own direct metabolites would
            // always disqualify themselves.
            var subCompartments = parentComp.GetCompartmentListIncludingAllMetabolites().Where(x => x != parentComp && x.HasMetabolites);
            return parentComp.HasMetabolites && parentComp.Metabolites.Exists(x => x.Name.Equals(name, StringComparison.InvariantCulture)) && !subCompartments.SelectMany(x => x.Metabolites).Any(x => x.Name.Equals(name, StringComparison.InvariantCulture));
        }

        private void OnCompartmentModelChanged(CompartmentModelChangedEventArgs eventArgs)
        {
            // With no subscribers this does nothing.
            CompartmentModelChanged?.Invoke(this, eventArgs);
        }

        #endregion
    }
}
