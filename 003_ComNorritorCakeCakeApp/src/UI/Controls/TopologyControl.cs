/*
 * Draws a Parent compartment above a four-by-four grid of compartment displays, with fixed link
 * controls between neighbours, and keeps the model's compartment relations in step with them.
 * Initialise must run first: it stores the form, model and bindings, places and binds the displays
 * through RefreshCompartmentDisplay, then builds Links and gives each display a property provider
 * in its Tag. A link click goes through ToggleLink to a bidirectional or unidirectional handler.
 * Each handler can ask CheckWhetherLinkDeactivationShouldContinue before a change that would lose
 * observations, then adds or removes a metabolite, refreshes the form and marks the file dirty. A
 * grid bound to the compartments edits exported names, which are checked against each other and
 * against reserved names.
 */
#region using

using Com.Norritor.Cake.CakeApp.UI.Forms;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.TopologyImage;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Utilities;
using System.ComponentModel;
using System.Drawing.Imaging;

#endregion using

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
	/// <summary>
	/// Displays and links are designer fields; the code finds them by field, by Compartment.Name,
	/// or through Links, and never by position in the panel.
	/// </summary>
	public class TopologyControl : UserControl
	{
		#region

		/// <summary>
		/// Side length of every square display at 96 DPI; RefreshCompartmentDisplay multiplies it
		/// by the DPI factor.
		/// </summary>
		private const int CompartmentDimensionsUnscaled = 120;

		/// <summary>
		/// Used by FormLinkBetweenCompartments to decide which end of a link should be its source.
		/// </summary>
		private static readonly ParentThenAlphabeticallyComparer CompartmentNameComparer = new ParentThenAlphabeticallyComparer();

		/// <summary>
		/// Mono's WinForms has no Control.DeviceDpi and raises no DPI changes, so the layout uses
		/// the 96-DPI base scale.
		/// </summary>
		private const int DeviceDpi = 96;

		/// <summary>
		/// Set on the first visible change, so OnVisibleChanged queues only one deferred refresh.
		/// </summary>
		private bool initialLayoutRefreshQueued;

		/// <summary>
		/// This field and the three below are set only by Initialise; until then they hold null
		/// despite the null! initialiser.
		/// </summary>
		private MainForm parentForm = null!;

		private ParametersControl parametersControl = null!;

		private UiBindings bindings = null!;

		private DataModel model = null!;

		/// <summary>
		/// The compartments shown, in the order Parent, then columns A to D top to bottom. It is
		/// rebuilt on every refresh and serves as the name grid's data source, the fallback map in
		/// LookupInCompartment and the input for the copied image.
		/// </summary>
		private BindingList<Compartment> compartmentMapping = null!;

		#endregion

		#region Constructors (1)

		public TopologyControl()
		{
			InitializeComponent();

			// Caps what can be typed into the Name column of the name grid.
			dgvName.MaxInputLength = 18;

			copyTopologyToolTip.SetToolTip(topologyCopyButton, "Copy an image (EMF) of the current topology to the Clipboard.");

			// The dialog is created once and reused, so its DontWarnAgain choice lasts for the
			// life of the control.
			topologyChangeWillDeleteDataForm = new TopologyChangeWillDeleteDataForm();

			// Mono/X11 gives a click to the topmost control's rectangle, whatever its Region, so
			// there the compartments below the Parent go under the links, each inner one just over
			// the diagonal link whose rectangle covers its sink.
			if (Type.GetType("Mono.Runtime") != null)
			{
				foreach (Control control in new Control[] { a1display, b1_a2, b1display, c1_b2, c1display, d1_c2, a2display, b2_a3, b2display, c2_b3, c2display, d2_c3, a3display, b3_a4, b3display, c3_b4, c3display, d3_c4, d1display, d2display, d3display, a4display, b4display, c4display, d4display })
				{
					control.SendToBack();
				}
			}

			// Sets the panel's scroll state before the first layout; it is queued again after
			// every refresh.
			ToggleAutoScroll();
		}

		#endregion Constructors

		/// <summary>
		/// The context menu and the warning dialog are not in components, so they are disposed here
		/// by hand.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				currentContextMenu?.Dispose();
				topologyChangeWillDeleteDataForm?.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties (7)

		public const int PreferredUnscaledWidth = 418;

		/// <summary>
		/// RefreshCompartmentDisplay subscribes this handler to every displayed compartment, so it
		/// must be set before Initialise.
		/// </summary>
		public PropertyChangedEventHandler CompartmentPropertyChangeHandler { get; set; } = null!;

		/// <summary>
		/// Null until Initialise assigns it, which happens after the first
		/// RefreshCompartmentDisplay.
		/// </summary>
		public IList<Linkage> Links { get; private set; } = null!;

		#endregion Properties

		#region Events (1)

		/// <summary>
		/// Raised by the context menu items with the right-clicked display as sender. The items
		/// invoke it without a null check, so it needs a subscriber before a menu is used.
		/// </summary>
		public event EventHandler<SwapCompartmentsEventArgs>? SwapCompartments;

		#endregion

		#region Methods (14)

		// Public Methods (10) 

		public void UpdateTopology()
		{
			// Set all the topology destinations active
			foreach (var link in Links.Where(x => x.Source.Active && x.Active))
			{
				// Any destination of an active link whose source is active is switched on.
				link.Destination.Active = true;
			}

			// The query is lazy and runs again on each evaluation. It yields the active non-Parent
			// displays that no active link reaches.
			var inactiveCompartments = topologyPanel.Controls.OfType<CompartmentDisplay>().Where(x => x.Active && x.Compartment.Name != "Parent" && !Links.Any(y => y.Active && y.Destination == x));

			// Switching off a compartment breaks its outgoing links, which can leave further
			// displays unreached. For example, if A1 has no incoming link, A1->A2 is broken, and
			// on the next pass A2 is switched off. The loop ends once no active display lacks an
			// incoming link.
			while (inactiveCompartments.Any())
			{
				foreach (var compartmentNotActiveDestination in inactiveCompartments.ToList())
				{
					// ToggleLinkState flips each of these active links off and removes the
					// metabolite from the source compartment.
					foreach (var link in Links.Where(x => x.Active && x.Source == compartmentNotActiveDestination).ToList())
					{
						ToggleLinkState(link);
					}

					compartmentNotActiveDestination.Active = false;
				}
			}

			foreach (var link in Links)
			{
				// Links are repainted so their look follows the new Active flags.
				link.Invalidate();
			}
		}

		public void RefreshCompartmentDisplay(bool resetCompartmentNamesToDefault)
		{
			topologyPanel.SuspendLayout();
			try
			{
				// Location is in scrolled client coordinates, so adding AutoScrollPosition (zero
				// or negative) puts each display at its target position regardless of the current
				// scroll.
				Point originalAutoScrollPosition = topologyPanel.AutoScrollPosition;

				// The Parent display takes the first parent compartment of the selected group's
				// topology; the grid displays are looked up by name.
				parentDisplay.Compartment = model.GetTopology(parentForm.SelectedDataGroup).ParentCompartments[0];

				a1display.Compartment = parentForm.FindCompartment("A1");
				b1display.Compartment = parentForm.FindCompartment("B1");
				c1display.Compartment = parentForm.FindCompartment("C1");
				d1display.Compartment = parentForm.FindCompartment("D1");

				a2display.Compartment = parentForm.FindCompartment("A2");
				b2display.Compartment = parentForm.FindCompartment("B2");
				c2display.Compartment = parentForm.FindCompartment("C2");
				d2display.Compartment = parentForm.FindCompartment("D2");

				a3display.Compartment = parentForm.FindCompartment("A3");
				b3display.Compartment = parentForm.FindCompartment("B3");
				c3display.Compartment = parentForm.FindCompartment("C3");
				d3display.Compartment = parentForm.FindCompartment("D3");

				a4display.Compartment = parentForm.FindCompartment("A4");
				b4display.Compartment = parentForm.FindCompartment("B4");
				c4display.Compartment = parentForm.FindCompartment("C4");
				d4display.Compartment = parentForm.FindCompartment("D4");

				// Targets are in 96-DPI pixels and match the designer locations; the Parent's
				// negative Y lets it overhang the top of the panel.
				var targetPositions = new Dictionary<CompartmentDisplay, Point>
				{
					{ parentDisplay, new Point(133, -30) },

					{ a1display, new Point(-5, 58) },
					{ b1display, new Point(87, 58) },
					{ c1display, new Point(179, 58) },
					{ d1display, new Point(271, 58) },

					{ a2display, new Point(-5, 157) },
					{ b2display, new Point(87, 157) },
					{ c2display, new Point(179, 157) },
					{ d2display, new Point(271, 157) },

					{ a3display, new Point(-5, 256) },
					{ b3display, new Point(87, 256) },
					{ c3display, new Point(179, 256) },
					{ d3display, new Point(271, 256) },

					{ a4display, new Point(-5, 355) },
					{ b4display, new Point(87, 355) },
					{ c4display, new Point(179, 355) },
					{ d4display, new Point(271, 355) },
				};

				// DeviceDpi is fixed at 96, so the factor is 1 and every display stays 120 by 120
				// at its target. At 144 DPI the factor would be 1.5, giving ceil(180) for the size
				// and floor(130.5)=130 for X 87.
				float unscaledForCurrentDpi = DeviceDpi / 96f;
				int compartmentDimensions = (int)Math.Ceiling(CompartmentDimensionsUnscaled * unscaledForCurrentDpi);

				foreach (var compartmentDisplayWithTargetPosition in targetPositions)
				{
					compartmentDisplayWithTargetPosition.Key.Width = compartmentDimensions;
					compartmentDisplayWithTargetPosition.Key.Height = compartmentDimensions;

					compartmentDisplayWithTargetPosition.Key.Location = new Point(
						(int)Math.Floor(compartmentDisplayWithTargetPosition.Value.X * unscaledForCurrentDpi) + originalAutoScrollPosition.X,
						(int)Math.Floor(compartmentDisplayWithTargetPosition.Value.Y * unscaledForCurrentDpi) + originalAutoScrollPosition.Y);

					// Re-subscribes the property change handler, because the compartment object
					// behind each display can change between refreshes.
					InitializeCompartment(compartmentDisplayWithTargetPosition.Key.Compartment);
				}

				compartmentMapping = new BindingList<Compartment>()
				{
					parentDisplay.Compartment,
					a1display.Compartment,
					a2display.Compartment,
					a3display.Compartment,
					a4display.Compartment,
					b1display.Compartment,
					b2display.Compartment,
					b3display.Compartment,
					b4display.Compartment,
					c1display.Compartment,
					c2display.Compartment,
					c3display.Compartment,
					c4display.Compartment,
					d1display.Compartment,
					d2display.Compartment,
					d3display.Compartment,
					d4display.Compartment,
				};

				// If the resetCompartmentNameToDefault is false, it means the component name map has already been loaded which means that
				// the we need to sync the user-defined names.
				if (!resetCompartmentNamesToDefault && model.ComponentNameMap.Count > 0)
				{
					foreach (var c in compartmentMapping)
					{
						if (c.ExportedName != model.ComponentNameMap[c.Name])
						{
							c.ExportedName = model.ComponentNameMap[c.Name];
						}
					}
				}
				else
				{
					// Otherwise any renamed compartment goes back to its default name through
					// ResetName.
					foreach (var c in compartmentMapping)
					{
						if (c.Name != c.ExportedName)
						{
							c.ResetName();
						}
					}
				}

				// Without this, the grid would add a column for every public Compartment property
				// in place of just the Key and Name columns.
				topologyNameMapping.AutoGenerateColumns = false;
				topologyNameMapping.DataSource = compartmentMapping;

				// Null on the first call from Initialise, which happens before Links is built.
				if (Links != null)
				{
					foreach (Linkage link in Links)
					{
						link.UpdateActive(); // Needed to use compartment widths after SinkLocation change.
					}
				}
			}
			finally
			{
				// Layout is resumed even if a step above threw. ToggleAutoScroll is queued only
				// when a window handle exists, because BeginInvoke needs one.
				topologyPanel.ResumeLayout(false);
				topologyPanel.PerformLayout();
				if (base.Created) { base.BeginInvoke(ToggleAutoScroll); }
			}
		}

		public void UpdateCompartments()
		{
			foreach (var compartmentDisplay in topologyPanel.Controls.OfType<CompartmentDisplay>())
			{
				// Forces each display to repaint from its current compartment state.
				compartmentDisplay.Invalidate();
			}
		}

		public void SelectParentCompartmentDisplay()
		{
			SelectCompartmentDisplay(parentDisplay);
		}

		private void SelectCompartmentDisplay(Control compartmentDisplay)
		{
			// The Tag holds the provider set in Initialise; a display with no Tag clears the
			// selection.
			bindings.PropertyPanelBindings.SelectedObject = (IPropertyProvider?)compartmentDisplay.Tag;

			// Toggle UI sync of fit sequence value (in)validity due to (potential) Selected property change.
			bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableFitSequencesWithNoValidFit");
		}

		public string LookupInCompartment(string raw, IDictionary<string, string> mapping)
		{
			// Splits a combined name on '+', maps each part and joins the parts again with '+'.
			// With an empty or null mapping, parts are matched against compartment Names and
			// replaced by ExportedName. Otherwise the dictionary is used. Unmatched parts pass
			// through unchanged. For example, "A1+B2" with {A1: Liver} gives "Liver+B2". Split
			// always yields at least one part, so Aggregate has an element to return.
			var preSplitName = raw.Split('+');
			var substituted = new List<string>();

			foreach (var name in preSplitName)
			{
				if (mapping == null || mapping.Count == 0)
				{
					bool found = false;
					foreach (Compartment compartment in compartmentMapping)
					{
						if (compartment.Name.Equals(name, StringComparison.InvariantCulture))
						{
							substituted.Add(compartment.ExportedName);
							found = true;
						}
					}
					if (!found)
						substituted.Add(name);
				}
				else
				{
					bool containsCompartment = mapping.ContainsKey(name);
					substituted.Add(containsCompartment ? mapping[name] : name);
				}
			}
			return substituted.Aggregate((l, r) => l + "+" + r);
		}

		public void SetSinkForCompartmentEnabled(
			Compartment compartment,
			bool enabled = true
		)
		{
			// Single throws unless exactly one display shows a compartment with that name.
			var compartmentDisplay = topologyPanel.Controls.OfType<CompartmentDisplay>().Single(x => x.Compartment.Name == compartment.Name);
			// The sink is toggled only when its state differs. ToggleSink ignores inactive
			// displays, so for those the state may stay unchanged.
			if (compartmentDisplay.SinkEnabled != enabled)
				ToggleSink(compartmentDisplay);
		}

		public void FormLinkBetweenCompartments(Compartment source, Compartment destination)
		{
			var sourceCompartmentDisplay = topologyPanel.Controls.OfType<CompartmentDisplay>().Single(x => x.Compartment.Name == source.Name);
			var destinationCompartmentDisplay = topologyPanel.Controls.OfType<CompartmentDisplay>().Single(x => x.Compartment.Name == destination.Name);
			// The link is found whichever way round its Source and Destination are set.
			var link = Links.Single(x => (x.Source == sourceCompartmentDisplay && x.Destination == destinationCompartmentDisplay) ||
				(x.Source == destinationCompartmentDisplay && x.Destination == sourceCompartmentDisplay));

			var shouldBeReversed = CompartmentNameComparer.Compare(source.Name, destination.Name) != -1; // This asserts (e.g.) PA1 -> A2

			// Each bidirectional toggle on two active ends cycles inactive -> active forward ->
			// active reversed -> inactive. The counts below step through that cycle, e.g. active
			// reversed to forward takes 2 toggles (via inactive), and inactive to reversed takes 2
			// (via forward).
			int howOftenShouldBeToggled;
			if (link.Active)
			{
				if (link.IsReversed && !shouldBeReversed)
				{
					howOftenShouldBeToggled = 2;
				}
				else if (!link.IsReversed && shouldBeReversed)
				{
					howOftenShouldBeToggled = 1;
				}
				else
				{
					howOftenShouldBeToggled = 0;
				}
			}
			else
			{
				howOftenShouldBeToggled = shouldBeReversed ? 2 : 1;
			}

			for (int i = 0; i < howOftenShouldBeToggled; i++)
				ToggleLink(link);
		}

		public void BreakLinkBetweenCompartments(CompartmentDisplay source, CompartmentDisplay destination)
		{
			// Single throws if no link joins the two displays.
			var link = Links.Single(x => (x.Source == source && x.Destination == destination) || (x.Source == destination && x.Destination == source));
			// A bidirectional active link may take two toggles to become inactive, and the loop
			// exits at once if it is already inactive, or once a toggle leaves the link as it was
			// (the data-loss warning was cancelled, or the link cannot be toggled).
			while (link.Active)
			{
				var wasReversed = link.IsReversed;
				ToggleLink(link);
				if (link.Active && link.IsReversed == wasReversed)
					break;
			}
		}

		// Internal Methods (4) 

		internal void Initialise(MainForm initParentForm, DataModel initModel, UiBindings initBindings, ParametersControl initParametersControl)
		{
			parentForm = initParentForm!;
			model = initModel;
			bindings = initBindings!;
			parametersControl = initParametersControl;

			// Default names are used on the first fill. Links is still null at this point, which
			// the refresh allows for.
			RefreshCompartmentDisplay(resetCompartmentNamesToDefault: true);

			// Every link designed in the panel, listed so the toggling code can search and count
			// active links.
			Links = new List<Linkage>
			{
				// Linkages top to bottom, left to right
				p_a1,
				p_b1,
				p_c1,
				p_d1,

				a1_a2,
				a1_b1,

				b1_a2,
				b1_b2,
				b1_c1,

				c1_b2,
				c1_c2,
				c1_d1,

				d1_c2,
				d1_d2,

				a2_a3,
				a2_b2,

				b2_a3,
				b2_b3,
				b2_c2,

				c2_b3,
				c2_c3,
				c2_d2,

				d2_c3,
				d2_d3,

				a3_a4,
				a3_b3,

				b3_a4,
				b3_b4,
				b3_c3,

				c3_b4,
				c3_c4,
				c3_d3,

				d3_c4,
				d3_d4,

				a4_b4,

				b4_c4,

				c4_d4,
			};


			// The topology panel is disabled while a fit runs.
			topologyPanel.DataBindings.Add("Enabled", bindings.FitRunnerBindings, "NotRunning");

			// Names can be edited only while the data panel is editable.
			topologyNameMapping.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");

			foreach (var display in topologyPanel.Controls.OfType<CompartmentDisplay>())
			{
				// This provider is what SelectCompartmentDisplay, ToggleSink and ToggleLink place
				// in the property panel.
				display.Tag = new CompartmentDisplayPropertyProvider(display, bindings.PropertyPanelBindings, bindings.DataPanelBindings);
			}
		}

		internal void FocusTopologyPanel()
		{
			topologyPanel.Focus();
		}

		internal void UpdateUIAfterGroupSelected(DataGroup selectedGroup)
		{
			// The form's selected group is set first, so the colour update and the form refresh
			// run with the new group in place.
			parentForm.SelectedDataGroup = selectedGroup;
			UpdateCompartmentColours(selectedGroup.ColorScheme);
			bindings.ParameterPanelBindings.DataGroupColorScheme = selectedGroup.ColorScheme;
			parentForm.RefreshAfterChangeDataGroup();
		}

		internal void UpdateCompartmentColours(ColorScheme colorScheme)
		{
			foreach (var compartmentDisplay in topologyPanel.Controls.OfType<CompartmentDisplay>().ToList())
			{
				compartmentDisplay.ActiveColor = colorScheme.CompartmentFillColor;
				compartmentDisplay.ActiveSinkColor = colorScheme.ActiveSinkColor;
				compartmentDisplay.SelectionBorderColor = colorScheme.CompartmentSelectedBoundaryColor;
				// Refresh repaints at once instead of waiting for the next paint cycle.
				compartmentDisplay.Refresh();
			}
		}

		// Protected Methods (2) 

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			// Skips hidden states, the designer and every visible change after the first.
			if (!base.Visible || initialLayoutRefreshQueued || base.DesignMode)
			{
				return;
			}

			initialLayoutRefreshQueued = true;
			// Deferred so the refresh runs after the current message is handled. Passing false
			// keeps user names from ComponentNameMap.
			base.BeginInvoke(new Action(() => RefreshCompartmentDisplay(false)));
		}
		#endregion

		#region Methods (10)

		private static void ReverseLink(Linkage link)
		{
			// The metabolite is removed under the old direction and re-added under the new one, so
			// the model follows the link's current source and destination.
			if (link.Active) BreakLink(link);
			link.Reverse();
			if (link.Active) FormLink(link);
		}

		private static void ToggleLinkState(Linkage link)
		{
			// Flips Active, then adds or removes the metabolite to match.
			link.Active = !link.Active;
			if (link.Active)
				FormLink(link);
			else
				BreakLink(link);
		}

		private static void FormLink(Linkage link)
		{
			// A formed link makes the destination compartment a metabolite of the source
			// compartment; BreakLink removes it again.
			link.Source.Compartment.AddMetabolite(link.Destination.Compartment);
		}

		private static void BreakLink(Linkage link)
		{
			link.Source.Compartment.RemoveMetabolite(link.Destination.Compartment);
		}

		private void CompartmentDisplay_SinkClick(object? sender, EventArgs e)
		{
			ToggleSink((CompartmentDisplay)sender!);
		}

		private void ToggleSink(CompartmentDisplay compartmentDisplay)
		{
			// Clicks on inactive displays do nothing. For the Parent, the new HasSink value is
			// copied to every parent compartment of the selected topology.
			if (compartmentDisplay.Active)
			{
				compartmentDisplay.SinkEnabled = !compartmentDisplay.SinkEnabled;
				if (compartmentDisplay == parentDisplay)
				{
					foreach (var c in model.GetTopology(parentForm.SelectedDataGroup).ParentCompartments)
					{
						c.HasSink = compartmentDisplay.Compartment.HasSink;
					}
				}

				bindings.PropertyPanelBindings.SelectedObject = (IPropertyProvider?)compartmentDisplay.Tag;

				parametersControl.RefreshParentParameters();
				bindings.ParameterPanelBindings.UpdateAll();
				bindings.FileBindings.IsDirty = true;
			}
		}

		private void InitializeCompartment(Compartment compartment)
		{
			// Removing first keeps one subscription per compartment across repeated refreshes.
			compartment.PropertyChanged -= CompartmentPropertyChangeHandler;
			compartment.PropertyChanged += CompartmentPropertyChangeHandler;
		}

		private void Link_Click(object? sender, EventArgs e)
		{
			if (sender is Linkage link)
			{
				ToggleLink(link);
			}
		}

		private void ToggleLink(Linkage link)
		{
			// Remembers the source only if the link was active before the toggle.
			var wasActive = link.Active ? link.Source : null;

			if (link.IsBidirectional)
			{
				BidirectionalLinkToggle(link);
			}
			else
			{
				UnidirectionalLinkToggle(link);
			}

			// Selection after the toggle: if the link went off, the source it had before;
			// otherwise its source if active, else its destination if active.
			if (!link.Active && wasActive != null)
			{
				bindings.PropertyPanelBindings.SelectedObject = (IPropertyProvider?)((Control)wasActive).Tag;
				return;
			}
			if (link.Source.Active)
			{
				bindings.PropertyPanelBindings.SelectedObject = (IPropertyProvider?)((Control)link.Source).Tag;
				return;
			}
			if (link.Destination.Active)
			{
				bindings.PropertyPanelBindings.SelectedObject = (IPropertyProvider?)((Control)link.Destination).Tag;
			}
		}

		private void BidirectionalLinkToggle(Linkage link)
		{
			// With both ends inactive nothing changes, and the form is not refreshed or marked
			// dirty.
			if (!link.Source.Active && !link.Destination.Active)
			{
				return;
			}

			// Only the destination is active, so the link is reversed to make the active end its
			// source, then switched on.
			if (!link.Source.Active && link.Destination.Active)
			{
				ReverseLink(link);
				ToggleLinkState(link);
			}
			else if (link.Source.Active && !link.Destination.Active)
			{
				ToggleLinkState(link);
			}
			else if (link.Source.Active && link.Destination.Active)
			{
				// Both ends active: an active forward link becomes reversed; an active reversed
				// link goes off and back to forward; an inactive link becomes active forward. The
				// first two need the data-loss check to pass.
				if (link.Active && !link.IsReversed)
				{
					if (!CheckWhetherLinkDeactivationShouldContinue(link))
					{
						return;
					}

					ReverseLink(link);
				}
				else if (link.Active && link.IsReversed)
				{
					if (!CheckWhetherLinkDeactivationShouldContinue(link))
					{
						return;
					}

					ToggleLinkState(link);
					ReverseLink(link);
				}
				else if (link.IsReversed)
				{
					ReverseLink(link);
					ToggleLinkState(link);
				}
				else
				{   // Neither is reversed
					ToggleLinkState(link);
				}
			}
			// Runs after every change above, but not after an early return.
			parentForm.RefreshAll();
			bindings.DataPanelBindings.RemoveHiddenDataFromObservations();
			bindings.FileBindings.IsDirty = true;
		}

		private void UnidirectionalLinkToggle(Linkage link)
		{
			// A link whose source is inactive cannot be toggled.
			if (!link.Source.Active)
			{
				return;
			}

			// Warns only when this link is the last active link into an active destination, since
			// only then does breaking it leave that destination unreached.
			if (link.Destination.Active && link.Active && Links.Count(x => x.Active && x.Destination == link.Destination) == 1 && !CheckWhetherLinkDeactivationShouldContinue(link))
			{
				return;
			}

			ToggleLinkState(link);
			parentForm.RefreshAll();
			bindings.DataPanelBindings.RemoveHiddenDataFromObservations();
			bindings.FileBindings.IsDirty = true;
		}

		private bool CheckWhetherLinkDeactivationShouldContinue(Linkage link)
		{
			// Callers check this only for links that are active.
			if (!link.Active)
			{
				throw new ArgumentException("The given link is already inactive.");
			}

			// With data groups, the topology and data sets of the selected group are used;
			// otherwise the default topology and all data.
			var dataGroupsPresent = dataGroupSelectorCombobox.Items.Count > 0;
			var chosenTopology = dataGroupsPresent ? model.DataGroupToTopologyDictionary[((DataGroup)dataGroupSelectorCombobox.SelectedItem)] : model.DefaultTopology;
			var compartmentsToBeDeleted = chosenTopology.GetCompartmentsToBeDeleted(link.Destination.Compartment);

			// A data set counts if any observation has a non-NaN concentration for any compartment
			// that would be deleted.
			var dataSetsWithObservationsInTheCompartment =
				(dataGroupsPresent ? model.DataGroupAssignments.Where(x => x.Value == dataGroupSelectorCombobox.SelectedItem).Select(x => x.Key) : model.Data)
				.Where(dataSet => dataSet.Data.Any(observation => compartmentsToBeDeleted.Any(y => observation.Concentrations.ContainsKey(y.Name) && !double.IsNaN(observation.Concentrations[y.Name]))))
				.ToList();

			if (dataSetsWithObservationsInTheCompartment.Any())
			{
				// Once the user has chosen not to be warned again, deactivation always proceeds.
				if (!topologyChangeWillDeleteDataForm.DontWarnAgain)
				{
					var result = topologyChangeWillDeleteDataForm.ShowDialog(this,
						compartmentsToBeDeleted.Select(x => x.Name),
						dataSetsWithObservationsInTheCompartment.Select(x => x.Name));
					if (result == DialogResult.Cancel)
						return false;
				}
			}
			return true;
		}

		private void CompartmentDisplay_MouseClick(object? sender, MouseEventArgs e)
		{
			var compartmentDisplay = (CompartmentDisplay)sender!;
			switch (e.Button)
			{
				case MouseButtons.Left:
					SelectCompartmentDisplay(compartmentDisplay);
					break;
				case MouseButtons.Right:
					// The swap menu appears only on an active display with at least one other
					// active display to swap with.
					if (compartmentDisplay.Active && ActiveCompartmentDisplays().Count() > 1)
					{
						ShowContextMenu(compartmentDisplay, e.Location);
					}
					break;
			}
		}

		/// <summary>
		/// Kept so the previous menu can be disposed when a new one is shown and when the control
		/// is disposed.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip? currentContextMenu;

		private TopologyChangeWillDeleteDataForm topologyChangeWillDeleteDataForm;

		/// <summary>
		/// Menu items follow this order: Parent, then columns A to D.
		/// </summary>
		private IEnumerable<CompartmentDisplay> ActiveCompartmentDisplays()
		{
			return new CompartmentDisplay[] { parentDisplay, a1display, a2display, a3display, a4display, b1display, b2display, b3display, b4display, c1display, c2display, c3display, c4display, d1display, d2display, d3display, d4display }.Where(x => x.Active);
		}

		private ToolStripMenuItem[] ContextMenuItems(CompartmentDisplay compartmentDisplay)
		{
			var items = new List<ToolStripMenuItem>();

			// A disabled first item serves as the menu's heading.
			items.Add(
				new ToolStripMenuItem("Swap with compartment:")
				{
					Enabled = false
				});

			items.AddRange(
					ActiveCompartmentDisplays()
						.Where(x => x != compartmentDisplay)
						.Select(dest =>
							new ToolStripMenuItem(dest.Compartment.ExportedName, null,
								(object? o, EventArgs e) =>
								{
									SwapCompartments!.Invoke(compartmentDisplay, new SwapCompartmentsEventArgs()
									{
										Source = compartmentDisplay.Compartment,
										Destination = dest.Compartment
									});
								}
							)
						)
				);

			return items.ToArray();
		}

		private void ShowContextMenu(CompartmentDisplay compartmentDisplay, Point location)
		{
			// Only one menu is kept alive at a time.
			currentContextMenu?.Dispose();
			currentContextMenu = new ContextMenuStrip();

			currentContextMenu.Items.AddRange(ContextMenuItems(compartmentDisplay));

			currentContextMenu.Show(compartmentDisplay, location);
		}

		private void TopologyNameMapping_CellValidating(object? sender, DataGridViewCellValidatingEventArgs e)
		{
			// If the user is not tinkering with the name itself then no reason to investigate
			if (e.ColumnIndex == 0)
			{
				return;
			}

			// Column 0 is the read-only Key column, so this is the compartment's Name, used as the
			// map key.
			var oldFriendlyName = ((DataGridView)sender!)[0, e.RowIndex].Value;

			// This has already been warned against, so it's just a matter of ignoring the update without unpredictable results!
			if (oldFriendlyName == null)
			{
				return;
			}

			string key = oldFriendlyName.ToString()!;
			// The name currently stored for this compartment, allowing an unchanged value to pass
			// the uniqueness test.
			string oldFriendlyKeyName = model.ComponentNameMap[key];
			string formattedNewFriendlyName = Compartment.AdjustCompartmentName(e.FormattedValue.ToString()!);
			string trimmedFriendlyName = formattedNewFriendlyName.Trim();

			// If the checked value matches any already known showable name, but the edited compartment's old name 
			// is one edited earlier in this same session then it isn't in fact a conflict so ok to proceed, otherwise if it is a new, conflicting compartment inform the user 
			if (model.ComponentNameMap.Values.Any(x => x.Equals(formattedNewFriendlyName, StringComparison.InvariantCulture)) && !oldFriendlyKeyName.Equals(formattedNewFriendlyName, StringComparison.InvariantCulture))
			{
				TaskDialogPage dialog = new TaskDialogPage()
				{
					Text = "Compartment names must be unique.",
					Caption = "CAKE",
					Icon = TaskDialogIcon.Error
				};

				dialog.Buttons.Add(TaskDialogButton.OK);

				TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);

				e.Cancel = true;
			}

			//Check for aliases//
			string? matchesAlias = FocusConstants.ReservedAliases.SingleOrDefault(x => x.Equals(trimmedFriendlyName, StringComparison.InvariantCultureIgnoreCase));

			// An edit that returns a row to its own key, or to an alias that maps to its key, is
			// not treated as a clash.
			bool noMappingChangeDetected = trimmedFriendlyName == key || (matchesAlias != null && key == FocusConstants.ColumnAliases[matchesAlias]);

			//Reserved names check//
			var reservedNames = model.ComponentNameMap.Keys.Concat(FocusConstants.ReservedAliases).Distinct().OrderBy(x => x, new ParentThenAlphabeticallyComparer()).ToList();// so when the warning is shown to the user, they know in what order the compartments are.

			// Reserved names are all keys plus the aliases, compared without case. For example, B1
			// renamed "a1" is rejected. Both checks run, so one edit can show two dialogs.
			if (!noMappingChangeDetected && reservedNames.Any(x => x.Equals(trimmedFriendlyName, StringComparison.InvariantCultureIgnoreCase)))
			{
				TaskDialogPage dialog = new TaskDialogPage()
				{
					Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "The compartment keys ({0}) are reserved names.", reservedNames.NaturalLanguageJoin()),
					Caption = "CAKE",
					Icon = TaskDialogIcon.Error
				};

				dialog.Buttons.Add(TaskDialogButton.OK);

				TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);

				e.Cancel = true;
			}
		}

		private void TopologyControl_Resized(object? sender, EventArgs e)
		{
			// Width is limited to the control and height left open (0), so the label wraps as the
			// control narrows.
			namesInfoLabel.MaximumSize = new Size(this.Width, 0);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
		private void TopologyCopyButton_Click(object? sender, EventArgs e)
		{
			// The image goes on the Windows EMF clipboard; elsewhere the recorded EMF cannot even be read back.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}

			// Draws the compartments in compartmentMapping order into an EMF stream.
			using var stream = TopologyImageGenerator.DrawTopology(this.compartmentMapping, new TopologyGraphicsProvider());

			// The stream is rewound so the Metafile reads from its start.
			stream.Position = 0;
			using Metafile image = new Metafile(stream);
			ClipboardMethods.PutEnhMetafileOnClipboard(base.Handle, image);
		}

		private void DataGroupSelectorCombobox_SelectedValueChanged(object? sender, EventArgs e)
		{
			DataGroup? newSelection = (DataGroup?)dataGroupSelectorCombobox.SelectedItem;

			// Ignores a cleared selection and a reselection of the current group.
			if (parentForm.SelectedDataGroup == newSelection || newSelection == null)
			{
				return;
			}

			UpdateUIAfterGroupSelected(newSelection);
		}

		private void DataGroupSelectorCombobox_DrawItem(object? sender, DrawItemEventArgs e)
		{
			// Index is negative when there is no item to draw.
			if (e.Index < 0)
			{
				return;
			}

			DataGroup item = (DataGroup)dataGroupSelectorCombobox.Items[e.Index];

			e.DrawBackground();
			System.Drawing.Graphics g = e.Graphics;

			using (System.Drawing.SolidBrush backgroundBrush = new System.Drawing.SolidBrush(item.ColorScheme.CompartmentFillColor))
			using (System.Drawing.Font itemFont = new System.Drawing.Font("Segoe UI", 14f * (DeviceDpi / 96f), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel))
			using (System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Brushes.Black))
			{
				g.FillRectangle(backgroundBrush, e.Bounds);
				System.Drawing.SizeF size = g.MeasureString(item.DisplayName, itemFont);
				// The text is centred vertically: for bounds 31 high and text 19 high, it starts 6
				// pixels below the top.
				System.Drawing.Point location = new System.Drawing.Point(e.Bounds.Location.X, Convert.ToInt32(e.Bounds.Location.Y + ((e.Bounds.Height - size.Height) / 2)));
				e.Graphics.DrawString(item.DisplayName, itemFont, System.Drawing.Brushes.Black, location);
			}

			// If the ComboBox has focus, draw the focus rectangle around the selected item.
			e.DrawFocusRectangle();
		}

		private void DataGroupSelectorCombobox_VisibleChanged(object? sender, EventArgs e)
		{
			if (dataGroupSelectorCombobox.Visible)
			{
				// A visible selector must have a selected item, because it is cast and
				// dereferenced here; hiding it clears the group colours.
				bindings.ParameterPanelBindings.DataGroupColorScheme = ((DataGroup)dataGroupSelectorCombobox.SelectedItem!).ColorScheme;
			}
			else
			{
				bindings.ParameterPanelBindings.DataGroupColorScheme = null;
			}
		}

		private void ToggleAutoScroll()
		{
			// AutoScroll is turned off while the horizontal bar is disabled, hidden and zeroed,
			// then turned back on.
			topologyPanel.AutoScroll = false;
			topologyPanel.HorizontalScroll.Enabled = false;
			topologyPanel.HorizontalScroll.Visible = false;
			topologyPanel.HorizontalScroll.Maximum = 0;
			topologyPanel.AutoScroll = true;
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Owns the tool tip; Dispose disposes it.
		/// </summary>
		private IContainer? components;
		private Panel topologyPanel;
		private CompartmentDisplay parentDisplay;
		private Linkage p_b1;
		private CompartmentDisplay b1display;
		private Linkage p_a1;
		private CompartmentDisplay a1display;
		private Linkage a1_b1;
		private Linkage b1_b2;
		private CompartmentDisplay b2display;
		private Linkage a1_a2;
		private CompartmentDisplay a2display;
		private Label namesInfoLabel;
		private Label topologyLabel;
		private CompartmentDisplay c1display;
		private CompartmentDisplay a3display;
		private Linkage p_c1;
		private Linkage b1_c1;
		private Linkage a2_a3;
		private Linkage a2_b2;
		private Linkage b1_a2;
		internal Label dataGroupSelectorLabel;
		internal ComboBox dataGroupSelectorCombobox;
		private ToolTip copyTopologyToolTip;
		private CompartmentDisplay d1display;
		private Linkage p_d1;
		private Linkage c1_d1;
		private CompartmentDisplay c2display;
		private Linkage b2_c2;
		private Linkage c1_c2;
		private Linkage c1_b2;
		private Linkage b2_a3;
		private CompartmentDisplay d2display;
		private Linkage d1_c2;
		private Linkage c2_d2;
		private Linkage d1_d2;
		private CompartmentDisplay d3display;
		private CompartmentDisplay c3display;
		private CompartmentDisplay b3display;
		private Linkage a3_b3;
		private Linkage b2_b3;
		private Linkage c2_c3;
		private Linkage c2_b3;
		private Linkage b3_c3;
		private Linkage d2_d3;
		private Linkage d2_c3;
		private Linkage c3_d3;
		private CompartmentDisplay a4display;
		private CompartmentDisplay d4display;
		private CompartmentDisplay c4display;
		private CompartmentDisplay b4display;
		private Linkage a3_a4;
		private Linkage c3_b4;
		private Linkage b3_b4;
		private Linkage a4_b4;
		private Linkage b3_a4;
		private Linkage d3_d4;
		private Linkage c4_d4;
		private Linkage d3_c4;
		private Linkage c3_c4;
		private Linkage b4_c4;
		private TableLayoutPanel topologyControlLayoutPanel;
		private Button topologyCopyButton;
		private TableLayoutPanel selectCopyTablePanel;
		private RescalingDataGridView topologyNameMapping;
		private DataGridViewTextBoxColumn dgvKey;
		private DataGridViewTextBoxColumn dgvName;

		/// <summary>
		/// The first control added to topologyPanel is at the top of the z-order, so the row 4
		/// links lie over everything below them. Each link names its Source and Destination
		/// displays, and only same-row links are bidirectional. Every link's Click goes to
		/// Link_Click, and each display routes both SinkClick and ArrowClick to
		/// CompartmentDisplay_SinkClick.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
			topologyPanel = new Panel();
			d3_d4 = new Linkage();
			d4display = new CompartmentDisplay();
			d3display = new CompartmentDisplay();
			c4_d4 = new Linkage();
			c4display = new CompartmentDisplay();
			d3_c4 = new Linkage();
			c3_c4 = new Linkage();
			c3display = new CompartmentDisplay();
			b4_c4 = new Linkage();
			b4display = new CompartmentDisplay();
			c3_b4 = new Linkage();
			b3_b4 = new Linkage();
			b3display = new CompartmentDisplay();
			a4_b4 = new Linkage();
			a4display = new CompartmentDisplay();
			b3_a4 = new Linkage();
			a3_a4 = new Linkage();
			a3display = new CompartmentDisplay();
			d2_d3 = new Linkage();
			d2display = new CompartmentDisplay();
			d2_c3 = new Linkage();
			c3_d3 = new Linkage();
			c2_c3 = new Linkage();
			c2display = new CompartmentDisplay();
			c2_b3 = new Linkage();
			b3_c3 = new Linkage();
			b2_b3 = new Linkage();
			b2display = new CompartmentDisplay();
			a3_b3 = new Linkage();
			c2_d2 = new Linkage();
			d1_d2 = new Linkage();
			d1display = new CompartmentDisplay();
			d1_c2 = new Linkage();
			b2_a3 = new Linkage();
			c1_b2 = new Linkage();
			c1display = new CompartmentDisplay();
			b2_c2 = new Linkage();
			c1_c2 = new Linkage();
			c1_d1 = new Linkage();
			p_d1 = new Linkage();
			parentDisplay = new CompartmentDisplay();
			b1_a2 = new Linkage();
			a2display = new CompartmentDisplay();
			b1display = new CompartmentDisplay();
			a2_a3 = new Linkage();
			a2_b2 = new Linkage();
			b1_c1 = new Linkage();
			p_c1 = new Linkage();
			p_b1 = new Linkage();
			p_a1 = new Linkage();
			a1display = new CompartmentDisplay();
			a1_b1 = new Linkage();
			b1_b2 = new Linkage();
			a1_a2 = new Linkage();
			dataGroupSelectorLabel = new Label();
			dataGroupSelectorCombobox = new ComboBox();
			namesInfoLabel = new Label();
			topologyLabel = new Label();
			copyTopologyToolTip = new ToolTip(components);
			topologyControlLayoutPanel = new TableLayoutPanel();
			topologyNameMapping = new RescalingDataGridView();
			dgvKey = new DataGridViewTextBoxColumn();
			dgvName = new DataGridViewTextBoxColumn();
			selectCopyTablePanel = new TableLayoutPanel();
			topologyCopyButton = new Button();
			topologyPanel.SuspendLayout();
			topologyControlLayoutPanel.SuspendLayout();
			((ISupportInitialize)topologyNameMapping).BeginInit();
			selectCopyTablePanel.SuspendLayout();
			SuspendLayout();
			// 
			// topologyPanel
			// 
			topologyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			topologyPanel.BackColor = SystemColors.Control;
			topologyPanel.Controls.Add(d3_d4);
			topologyPanel.Controls.Add(c4_d4);
			topologyPanel.Controls.Add(d3_c4);
			topologyPanel.Controls.Add(c3_c4);
			topologyPanel.Controls.Add(b4_c4);
			topologyPanel.Controls.Add(c3_b4);
			topologyPanel.Controls.Add(b3_b4);
			topologyPanel.Controls.Add(a4_b4);
			topologyPanel.Controls.Add(b3_a4);
			topologyPanel.Controls.Add(a3_a4);
			topologyPanel.Controls.Add(d4display);
			topologyPanel.Controls.Add(c4display);
			topologyPanel.Controls.Add(b4display);
			topologyPanel.Controls.Add(a4display);
			topologyPanel.Controls.Add(d2_d3);
			topologyPanel.Controls.Add(d2_c3);
			topologyPanel.Controls.Add(c3_d3);
			topologyPanel.Controls.Add(c2_c3);
			topologyPanel.Controls.Add(c2_b3);
			topologyPanel.Controls.Add(b3_c3);
			topologyPanel.Controls.Add(b2_b3);
			topologyPanel.Controls.Add(a3_b3);
			topologyPanel.Controls.Add(d3display);
			topologyPanel.Controls.Add(c3display);
			topologyPanel.Controls.Add(b3display);
			topologyPanel.Controls.Add(c2_d2);
			topologyPanel.Controls.Add(d1_d2);
			topologyPanel.Controls.Add(d2display);
			topologyPanel.Controls.Add(d1_c2);
			topologyPanel.Controls.Add(b2_a3);
			topologyPanel.Controls.Add(c1_b2);
			topologyPanel.Controls.Add(b2_c2);
			topologyPanel.Controls.Add(c1_c2);
			topologyPanel.Controls.Add(c2display);
			topologyPanel.Controls.Add(c1_d1);
			topologyPanel.Controls.Add(p_d1);
			topologyPanel.Controls.Add(d1display);
			topologyPanel.Controls.Add(b1_a2);
			topologyPanel.Controls.Add(a2_a3);
			topologyPanel.Controls.Add(a2_b2);
			topologyPanel.Controls.Add(b1_c1);
			topologyPanel.Controls.Add(p_c1);
			topologyPanel.Controls.Add(a3display);
			topologyPanel.Controls.Add(c1display);
			topologyPanel.Controls.Add(parentDisplay);
			topologyPanel.Controls.Add(p_b1);
			topologyPanel.Controls.Add(p_a1);
			topologyPanel.Controls.Add(a1display);
			topologyPanel.Controls.Add(a1_b1);
			topologyPanel.Controls.Add(b1display);
			topologyPanel.Controls.Add(b1_b2);
			topologyPanel.Controls.Add(a1_a2);
			topologyPanel.Controls.Add(b2display);
			topologyPanel.Controls.Add(a2display);
			topologyPanel.Location = new Point(3, 20);
			topologyPanel.Margin = new Padding(3, 0, 3, 3);
			topologyPanel.Name = "topologyPanel";
			topologyPanel.Padding = new Padding(2);
			topologyPanel.Size = new Size(406, 562);
			topologyPanel.TabIndex = 2;
			// 
			// d3_d4
			// 
			d3_d4.Destination = d4display;
			d3_d4.Location = new Point(324, 345);
			d3_d4.Name = "d3_d4";
			d3_d4.Selected = false;
			d3_d4.Size = new Size(15, 41);
			d3_d4.Source = d3display;
			d3_d4.TabIndex = 56;
			d3_d4.Click += Link_Click;
			// 
			// d4display
			// 
			d4display.AutoSize = true;
			d4display.Compartment = null;
			d4display.Location = new Point(271, 355);
			d4display.MinimumSize = new Size(0, 110);
			d4display.Name = "d4display";
			d4display.Selected = false;
			d4display.SinkOffsetUnscaled = 44;
			d4display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			d4display.TabIndex = 46;
			d4display.SinkClick += CompartmentDisplay_SinkClick;
			d4display.ArrowClick += CompartmentDisplay_SinkClick;
			d4display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// d3display
			// 
			d3display.AutoSize = true;
			d3display.Compartment = null;
			d3display.Location = new Point(271, 256);
			d3display.MinimumSize = new Size(0, 110);
			d3display.Name = "d3display";
			d3display.Selected = false;
			d3display.SinkOffsetUnscaled = 44;
			d3display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			d3display.TabIndex = 34;
			d3display.SinkClick += CompartmentDisplay_SinkClick;
			d3display.ArrowClick += CompartmentDisplay_SinkClick;
			d3display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// c4_d4
			// 
			c4_d4.Destination = d4display;
			c4_d4.IsBidirectional = true;
			c4_d4.Location = new Point(268, 408);
			c4_d4.Name = "c4_d4";
			c4_d4.Selected = false;
			c4_d4.Size = new Size(34, 15);
			c4_d4.Source = c4display;
			c4_d4.TabIndex = 55;
			c4_d4.Click += Link_Click;
			// 
			// c4display
			// 
			c4display.AutoSize = true;
			c4display.Compartment = null;
			c4display.Location = new Point(179, 355);
			c4display.MinimumSize = new Size(0, 110);
			c4display.Name = "c4display";
			c4display.Selected = false;
			c4display.SinkOffsetUnscaled = 44;
			c4display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			c4display.TabIndex = 45;
			c4display.SinkClick += CompartmentDisplay_SinkClick;
			c4display.ArrowClick += CompartmentDisplay_SinkClick;
			c4display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// d3_c4
			// 
			d3_c4.Destination = c4display;
			d3_c4.Location = new Point(258, 333);
			d3_c4.Name = "d3_c4";
			d3_c4.Selected = false;
			d3_c4.Size = new Size(58, 61);
			d3_c4.Source = d3display;
			d3_c4.TabIndex = 54;
			d3_c4.Click += Link_Click;
			// 
			// c3_c4
			// 
			c3_c4.Destination = c4display;
			c3_c4.Location = new Point(232, 345);
			c3_c4.Name = "c3_c4";
			c3_c4.Selected = false;
			c3_c4.Size = new Size(15, 41);
			c3_c4.Source = c3display;
			c3_c4.TabIndex = 53;
			c3_c4.Click += Link_Click;
			// 
			// c3display
			// 
			c3display.AutoSize = true;
			c3display.Compartment = null;
			c3display.Location = new Point(179, 256);
			c3display.MinimumSize = new Size(0, 110);
			c3display.Name = "c3display";
			c3display.Selected = false;
			c3display.SinkOffsetUnscaled = 44;
			c3display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			c3display.TabIndex = 33;
			c3display.SinkClick += CompartmentDisplay_SinkClick;
			c3display.ArrowClick += CompartmentDisplay_SinkClick;
			c3display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// b4_c4
			// 
			b4_c4.Destination = c4display;
			b4_c4.IsBidirectional = true;
			b4_c4.Location = new Point(176, 408);
			b4_c4.Name = "b4_c4";
			b4_c4.Selected = false;
			b4_c4.Size = new Size(34, 15);
			b4_c4.Source = b4display;
			b4_c4.TabIndex = 52;
			b4_c4.Click += Link_Click;
			// 
			// b4display
			// 
			b4display.AutoSize = true;
			b4display.Compartment = null;
			b4display.Location = new Point(87, 355);
			b4display.MinimumSize = new Size(0, 110);
			b4display.Name = "b4display";
			b4display.Selected = false;
			b4display.SinkOffsetUnscaled = 44;
			b4display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			b4display.TabIndex = 44;
			b4display.SinkClick += CompartmentDisplay_SinkClick;
			b4display.ArrowClick += CompartmentDisplay_SinkClick;
			b4display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// c3_b4
			// 
			c3_b4.Destination = b4display;
			c3_b4.Location = new Point(166, 333);
			c3_b4.Name = "c3_b4";
			c3_b4.Selected = false;
			c3_b4.Size = new Size(58, 61);
			c3_b4.Source = c3display;
			c3_b4.TabIndex = 51;
			c3_b4.Click += Link_Click;
			// 
			// b3_b4
			// 
			b3_b4.Destination = b4display;
			b3_b4.Location = new Point(140, 345);
			b3_b4.Name = "b3_b4";
			b3_b4.Selected = false;
			b3_b4.Size = new Size(15, 41);
			b3_b4.Source = b3display;
			b3_b4.TabIndex = 50;
			b3_b4.Click += Link_Click;
			// 
			// b3display
			// 
			b3display.AutoSize = true;
			b3display.Compartment = null;
			b3display.Location = new Point(87, 256);
			b3display.MinimumSize = new Size(0, 110);
			b3display.Name = "b3display";
			b3display.Selected = false;
			b3display.SinkOffsetUnscaled = 44;
			b3display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			b3display.TabIndex = 32;
			b3display.SinkClick += CompartmentDisplay_SinkClick;
			b3display.ArrowClick += CompartmentDisplay_SinkClick;
			b3display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// a4_b4
			// 
			a4_b4.Destination = b4display;
			a4_b4.IsBidirectional = true;
			a4_b4.Location = new Point(84, 408);
			a4_b4.Name = "a4_b4";
			a4_b4.Selected = false;
			a4_b4.Size = new Size(34, 15);
			a4_b4.Source = a4display;
			a4_b4.TabIndex = 49;
			a4_b4.Click += Link_Click;
			// 
			// a4display
			// 
			a4display.AutoSize = true;
			a4display.Compartment = null;
			a4display.Location = new Point(-5, 355);
			a4display.MinimumSize = new Size(0, 110);
			a4display.Name = "a4display";
			a4display.Selected = false;
			a4display.SinkOffsetUnscaled = 44;
			a4display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			a4display.TabIndex = 43;
			a4display.SinkClick += CompartmentDisplay_SinkClick;
			a4display.ArrowClick += CompartmentDisplay_SinkClick;
			a4display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// b3_a4
			// 
			b3_a4.Destination = a4display;
			b3_a4.Location = new Point(74, 333);
			b3_a4.Name = "b3_a4";
			b3_a4.Selected = false;
			b3_a4.Size = new Size(58, 61);
			b3_a4.Source = b3display;
			b3_a4.TabIndex = 48;
			b3_a4.Click += Link_Click;
			// 
			// a3_a4
			// 
			a3_a4.Destination = a4display;
			a3_a4.Location = new Point(48, 345);
			a3_a4.Name = "a3_a4";
			a3_a4.Selected = false;
			a3_a4.Size = new Size(15, 41);
			a3_a4.Source = a3display;
			a3_a4.TabIndex = 47;
			a3_a4.Click += Link_Click;
			// 
			// a3display
			// 
			a3display.AutoSize = true;
			a3display.Compartment = null;
			a3display.Location = new Point(-5, 256);
			a3display.MinimumSize = new Size(0, 110);
			a3display.Name = "a3display";
			a3display.Selected = false;
			a3display.SinkOffsetUnscaled = 44;
			a3display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			a3display.TabIndex = 6;
			a3display.SinkClick += CompartmentDisplay_SinkClick;
			a3display.ArrowClick += CompartmentDisplay_SinkClick;
			a3display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// d2_d3
			// 
			d2_d3.Destination = d3display;
			d2_d3.Location = new Point(324, 246);
			d2_d3.Name = "d2_d3";
			d2_d3.Selected = false;
			d2_d3.Size = new Size(15, 41);
			d2_d3.Source = d2display;
			d2_d3.TabIndex = 42;
			d2_d3.Click += Link_Click;
			// 
			// d2display
			// 
			d2display.AutoSize = true;
			d2display.Compartment = null;
			d2display.Location = new Point(271, 157);
			d2display.MinimumSize = new Size(0, 110);
			d2display.Name = "d2display";
			d2display.Selected = false;
			d2display.SinkOffsetUnscaled = 44;
			d2display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			d2display.TabIndex = 29;
			d2display.SinkClick += CompartmentDisplay_SinkClick;
			d2display.ArrowClick += CompartmentDisplay_SinkClick;
			d2display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// d2_c3
			// 
			d2_c3.Destination = c3display;
			d2_c3.Location = new Point(258, 234);
			d2_c3.Name = "d2_c3";
			d2_c3.Selected = false;
			d2_c3.Size = new Size(58, 61);
			d2_c3.Source = d2display;
			d2_c3.TabIndex = 41;
			d2_c3.Click += Link_Click;
			// 
			// c3_d3
			// 
			c3_d3.Destination = d3display;
			c3_d3.IsBidirectional = true;
			c3_d3.Location = new Point(268, 309);
			c3_d3.Name = "c3_d3";
			c3_d3.Selected = false;
			c3_d3.Size = new Size(34, 15);
			c3_d3.Source = c3display;
			c3_d3.TabIndex = 40;
			c3_d3.Click += Link_Click;
			// 
			// c2_c3
			// 
			c2_c3.Destination = c3display;
			c2_c3.Location = new Point(232, 246);
			c2_c3.Name = "c2_c3";
			c2_c3.Selected = false;
			c2_c3.Size = new Size(15, 41);
			c2_c3.Source = c2display;
			c2_c3.TabIndex = 39;
			c2_c3.Click += Link_Click;
			// 
			// c2display
			// 
			c2display.AutoSize = true;
			c2display.Compartment = null;
			c2display.Location = new Point(179, 157);
			c2display.MinimumSize = new Size(0, 110);
			c2display.Name = "c2display";
			c2display.Selected = false;
			c2display.SinkOffsetUnscaled = 44;
			c2display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			c2display.TabIndex = 23;
			c2display.SinkClick += CompartmentDisplay_SinkClick;
			c2display.ArrowClick += CompartmentDisplay_SinkClick;
			c2display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// c2_b3
			// 
			c2_b3.Destination = b3display;
			c2_b3.Location = new Point(166, 234);
			c2_b3.Name = "c2_b3";
			c2_b3.Selected = false;
			c2_b3.Size = new Size(58, 61);
			c2_b3.Source = c2display;
			c2_b3.TabIndex = 38;
			c2_b3.Click += Link_Click;
			// 
			// b3_c3
			// 
			b3_c3.Destination = c3display;
			b3_c3.IsBidirectional = true;
			b3_c3.Location = new Point(176, 309);
			b3_c3.Name = "b3_c3";
			b3_c3.Selected = false;
			b3_c3.Size = new Size(34, 15);
			b3_c3.Source = b3display;
			b3_c3.TabIndex = 37;
			b3_c3.Click += Link_Click;
			// 
			// b2_b3
			// 
			b2_b3.Destination = b3display;
			b2_b3.Location = new Point(140, 246);
			b2_b3.Name = "b2_b3";
			b2_b3.Selected = false;
			b2_b3.Size = new Size(15, 41);
			b2_b3.Source = b2display;
			b2_b3.TabIndex = 36;
			b2_b3.Click += Link_Click;
			// 
			// b2display
			// 
			b2display.AutoSize = true;
			b2display.Compartment = null;
			b2display.Location = new Point(87, 157);
			b2display.MinimumSize = new Size(0, 110);
			b2display.Name = "b2display";
			b2display.Selected = false;
			b2display.SinkOffsetUnscaled = 44;
			b2display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			b2display.TabIndex = 5;
			b2display.SinkClick += CompartmentDisplay_SinkClick;
			b2display.ArrowClick += CompartmentDisplay_SinkClick;
			b2display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// a3_b3
			// 
			a3_b3.Destination = b3display;
			a3_b3.IsBidirectional = true;
			a3_b3.Location = new Point(84, 309);
			a3_b3.Name = "a3_b3";
			a3_b3.Selected = false;
			a3_b3.Size = new Size(34, 15);
			a3_b3.Source = a3display;
			a3_b3.TabIndex = 35;
			a3_b3.Click += Link_Click;
			// 
			// c2_d2
			// 
			c2_d2.Destination = d2display;
			c2_d2.IsBidirectional = true;
			c2_d2.Location = new Point(268, 210);
			c2_d2.Name = "c2_d2";
			c2_d2.Selected = false;
			c2_d2.Size = new Size(34, 15);
			c2_d2.Source = c2display;
			c2_d2.TabIndex = 31;
			c2_d2.Click += Link_Click;
			// 
			// d1_d2
			// 
			d1_d2.Destination = d2display;
			d1_d2.Location = new Point(324, 147);
			d1_d2.Name = "d1_d2";
			d1_d2.Selected = false;
			d1_d2.Size = new Size(15, 41);
			d1_d2.Source = d1display;
			d1_d2.TabIndex = 30;
			d1_d2.Click += Link_Click;
			// 
			// d1display
			// 
			d1display.AutoSize = true;
			d1display.Compartment = null;
			d1display.Location = new Point(271, 58);
			d1display.MinimumSize = new Size(0, 110);
			d1display.Name = "d1display";
			d1display.Selected = false;
			d1display.SinkOffsetUnscaled = 44;
			d1display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			d1display.TabIndex = 20;
			d1display.SinkClick += CompartmentDisplay_SinkClick;
			d1display.ArrowClick += CompartmentDisplay_SinkClick;
			d1display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// d1_c2
			// 
			d1_c2.Destination = c2display;
			d1_c2.Location = new Point(258, 135);
			d1_c2.Name = "d1_c2";
			d1_c2.Selected = false;
			d1_c2.Size = new Size(58, 61);
			d1_c2.Source = d1display;
			d1_c2.TabIndex = 28;
			d1_c2.Click += Link_Click;
			// 
			// b2_a3
			// 
			b2_a3.Destination = a3display;
			b2_a3.Location = new Point(74, 234);
			b2_a3.Name = "b2_a3";
			b2_a3.Selected = false;
			b2_a3.Size = new Size(58, 61);
			b2_a3.Source = b2display;
			b2_a3.TabIndex = 27;
			b2_a3.Click += Link_Click;
			// 
			// c1_b2
			// 
			c1_b2.Destination = b2display;
			c1_b2.Location = new Point(166, 135);
			c1_b2.Name = "c1_b2";
			c1_b2.Selected = false;
			c1_b2.Size = new Size(58, 61);
			c1_b2.Source = c1display;
			c1_b2.TabIndex = 26;
			c1_b2.Click += Link_Click;
			// 
			// c1display
			// 
			c1display.AutoSize = true;
			c1display.Compartment = null;
			c1display.Location = new Point(179, 58);
			c1display.MinimumSize = new Size(0, 110);
			c1display.Name = "c1display";
			c1display.Selected = false;
			c1display.SinkOffsetUnscaled = 44;
			c1display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			c1display.TabIndex = 3;
			c1display.SinkClick += CompartmentDisplay_SinkClick;
			c1display.ArrowClick += CompartmentDisplay_SinkClick;
			c1display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// b2_c2
			// 
			b2_c2.Destination = c2display;
			b2_c2.IsBidirectional = true;
			b2_c2.Location = new Point(176, 210);
			b2_c2.Name = "b2_c2";
			b2_c2.Selected = false;
			b2_c2.Size = new Size(34, 15);
			b2_c2.Source = b2display;
			b2_c2.TabIndex = 25;
			b2_c2.Click += Link_Click;
			// 
			// c1_c2
			// 
			c1_c2.Destination = c2display;
			c1_c2.Location = new Point(232, 147);
			c1_c2.Name = "c1_c2";
			c1_c2.Selected = false;
			c1_c2.Size = new Size(15, 41);
			c1_c2.Source = c1display;
			c1_c2.TabIndex = 24;
			c1_c2.Click += Link_Click;
			// 
			// c1_d1
			// 
			c1_d1.Destination = d1display;
			c1_d1.IsBidirectional = true;
			c1_d1.Location = new Point(268, 111);
			c1_d1.Name = "c1_d1";
			c1_d1.Selected = false;
			c1_d1.Size = new Size(34, 15);
			c1_d1.Source = c1display;
			c1_d1.TabIndex = 22;
			c1_d1.Click += Link_Click;
			// 
			// p_d1
			// 
			p_d1.Destination = d1display;
			p_d1.Location = new Point(214, 40);
			p_d1.Name = "p_d1";
			p_d1.Selected = false;
			p_d1.Size = new Size(93, 63);
			p_d1.Source = parentDisplay;
			p_d1.TabIndex = 21;
			p_d1.Click += Link_Click;
			// 
			// parentDisplay
			// 
			parentDisplay.AutoSize = true;
			parentDisplay.Compartment = null;
			parentDisplay.IsRootNode = true;
			parentDisplay.Location = new Point(133, -30);
			parentDisplay.MinimumSize = new Size(84, 59);
			parentDisplay.Name = "parentDisplay";
			parentDisplay.Selected = false;
			parentDisplay.SinkLocation = SinkLocation.Right;
			parentDisplay.SinkOffsetUnscaled = 44;
			parentDisplay.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			parentDisplay.TabIndex = 0;
			parentDisplay.SinkClick += CompartmentDisplay_SinkClick;
			parentDisplay.ArrowClick += CompartmentDisplay_SinkClick;
			parentDisplay.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// b1_a2
			// 
			b1_a2.Destination = a2display;
			b1_a2.Location = new Point(74, 135);
			b1_a2.Name = "b1_a2";
			b1_a2.Selected = false;
			b1_a2.Size = new Size(58, 61);
			b1_a2.Source = b1display;
			b1_a2.TabIndex = 13;
			b1_a2.Click += Link_Click;
			// 
			// a2display
			// 
			a2display.AutoSize = true;
			a2display.Compartment = null;
			a2display.Location = new Point(-5, 157);
			a2display.MinimumSize = new Size(0, 110);
			a2display.Name = "a2display";
			a2display.Selected = false;
			a2display.SinkOffsetUnscaled = 44;
			a2display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			a2display.TabIndex = 4;
			a2display.SinkClick += CompartmentDisplay_SinkClick;
			a2display.ArrowClick += CompartmentDisplay_SinkClick;
			a2display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// b1display
			// 
			b1display.AutoSize = true;
			b1display.Compartment = null;
			b1display.Location = new Point(87, 58);
			b1display.MinimumSize = new Size(0, 110);
			b1display.Name = "b1display";
			b1display.Selected = false;
			b1display.SinkOffsetUnscaled = 44;
			b1display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			b1display.TabIndex = 2;
			b1display.SinkClick += CompartmentDisplay_SinkClick;
			b1display.ArrowClick += CompartmentDisplay_SinkClick;
			b1display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// a2_a3
			// 
			a2_a3.Destination = a3display;
			a2_a3.Location = new Point(48, 246);
			a2_a3.Name = "a2_a3";
			a2_a3.Selected = false;
			a2_a3.Size = new Size(15, 41);
			a2_a3.Source = a2display;
			a2_a3.TabIndex = 16;
			a2_a3.Click += Link_Click;
			// 
			// a2_b2
			// 
			a2_b2.Destination = b2display;
			a2_b2.IsBidirectional = true;
			a2_b2.Location = new Point(84, 210);
			a2_b2.Name = "a2_b2";
			a2_b2.Selected = false;
			a2_b2.Size = new Size(34, 15);
			a2_b2.Source = a2display;
			a2_b2.TabIndex = 15;
			a2_b2.Click += Link_Click;
			// 
			// b1_c1
			// 
			b1_c1.Destination = c1display;
			b1_c1.IsBidirectional = true;
			b1_c1.Location = new Point(176, 111);
			b1_c1.Name = "b1_c1";
			b1_c1.Selected = false;
			b1_c1.Size = new Size(34, 15);
			b1_c1.Source = b1display;
			b1_c1.TabIndex = 11;
			b1_c1.Click += Link_Click;
			// 
			// p_c1
			// 
			p_c1.Destination = c1display;
			p_c1.Location = new Point(200, 53);
			p_c1.Name = "p_c1";
			p_c1.Selected = false;
			p_c1.Size = new Size(27, 40);
			p_c1.Source = parentDisplay;
			p_c1.TabIndex = 9;
			p_c1.Click += Link_Click;
			// 
			// p_b1
			// 
			p_b1.Destination = b1display;
			p_b1.Location = new Point(159, 53);
			p_b1.Name = "p_b1";
			p_b1.Selected = false;
			p_b1.Size = new Size(27, 40);
			p_b1.Source = parentDisplay;
			p_b1.TabIndex = 8;
			p_b1.Click += Link_Click;
			// 
			// p_a1
			// 
			p_a1.Destination = a1display;
			p_a1.Location = new Point(79, 40);
			p_a1.Name = "p_a1";
			p_a1.Selected = false;
			p_a1.Size = new Size(93, 63);
			p_a1.Source = parentDisplay;
			p_a1.TabIndex = 7;
			p_a1.Click += Link_Click;
			// 
			// a1display
			// 
			a1display.AutoSize = true;
			a1display.Compartment = null;
			a1display.Location = new Point(-5, 58);
			a1display.MinimumSize = new Size(0, 110);
			a1display.Name = "a1display";
			a1display.Selected = false;
			a1display.SinkOffsetUnscaled = 44;
			a1display.Size = new Size(CompartmentDimensionsUnscaled, CompartmentDimensionsUnscaled);
			a1display.TabIndex = 1;
			a1display.SinkClick += CompartmentDisplay_SinkClick;
			a1display.ArrowClick += CompartmentDisplay_SinkClick;
			a1display.MouseClick += CompartmentDisplay_MouseClick;
			// 
			// a1_b1
			// 
			a1_b1.Destination = b1display;
			a1_b1.IsBidirectional = true;
			a1_b1.Location = new Point(84, 111);
			a1_b1.Name = "a1_b1";
			a1_b1.Selected = false;
			a1_b1.Size = new Size(34, 15);
			a1_b1.Source = a1display;
			a1_b1.TabIndex = 10;
			a1_b1.Click += Link_Click;
			// 
			// b1_b2
			// 
			b1_b2.Destination = b2display;
			b1_b2.Location = new Point(140, 147);
			b1_b2.Name = "b1_b2";
			b1_b2.Selected = false;
			b1_b2.Size = new Size(15, 41);
			b1_b2.Source = b1display;
			b1_b2.TabIndex = 14;
			b1_b2.Click += Link_Click;
			// 
			// a1_a2
			// 
			a1_a2.Destination = a2display;
			a1_a2.Location = new Point(48, 147);
			a1_a2.Name = "a1_a2";
			a1_a2.Selected = false;
			a1_a2.Size = new Size(15, 41);
			a1_a2.Source = a1display;
			a1_a2.TabIndex = 12;
			a1_a2.Click += Link_Click;
			// 
			// dataGroupSelectorLabel
			// 
			dataGroupSelectorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataGroupSelectorLabel.AutoSize = true;
			dataGroupSelectorLabel.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			dataGroupSelectorLabel.Location = new Point(3, 585);
			dataGroupSelectorLabel.Name = "dataGroupSelectorLabel";
			dataGroupSelectorLabel.Size = new Size(406, 22);
			dataGroupSelectorLabel.TabIndex = 19;
			dataGroupSelectorLabel.Text = "Select Data Group:";
			dataGroupSelectorLabel.TextAlign = ContentAlignment.BottomLeft;
			dataGroupSelectorLabel.Visible = false;
			// 
			// dataGroupSelectorCombobox
			// 
			dataGroupSelectorCombobox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			dataGroupSelectorCombobox.DrawMode = DrawMode.OwnerDrawFixed;
			dataGroupSelectorCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
			dataGroupSelectorCombobox.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
			dataGroupSelectorCombobox.ForeColor = SystemColors.ControlText;
			dataGroupSelectorCombobox.FormattingEnabled = true;
			dataGroupSelectorCombobox.Location = new Point(6, 4);
			dataGroupSelectorCombobox.Margin = new Padding(6, 2, 0, 2);
			dataGroupSelectorCombobox.Name = "dataGroupSelectorCombobox";
			dataGroupSelectorCombobox.Size = new Size(236, 37);
			dataGroupSelectorCombobox.TabIndex = 8;
			dataGroupSelectorCombobox.Visible = false;
			dataGroupSelectorCombobox.DrawItem += DataGroupSelectorCombobox_DrawItem;
			dataGroupSelectorCombobox.SelectedValueChanged += DataGroupSelectorCombobox_SelectedValueChanged;
			dataGroupSelectorCombobox.VisibleChanged += DataGroupSelectorCombobox_VisibleChanged;
			// 
			// namesInfoLabel
			// 
			namesInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			namesInfoLabel.AutoSize = true;
			namesInfoLabel.ForeColor = SystemColors.GrayText;
			namesInfoLabel.Location = new Point(3, 652);
			namesInfoLabel.Name = "namesInfoLabel";
			namesInfoLabel.Padding = new Padding(0, 0, 0, 5);
			namesInfoLabel.Size = new Size(406, 22);
			namesInfoLabel.TabIndex = 10;
			namesInfoLabel.Text = "Names in reports are only updated when the fit is re-run.";
			namesInfoLabel.TextAlign = ContentAlignment.BottomLeft;
			// 
			// topologyLabel
			// 
			topologyLabel.AutoSize = true;
			topologyLabel.Dock = DockStyle.Bottom;
			topologyLabel.Font = new Font("Segoe UI Semibold", 8F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
			topologyLabel.Location = new Point(3, 7);
			topologyLabel.Margin = new Padding(3, 0, 0, 0);
			topologyLabel.Name = "topologyLabel";
			topologyLabel.Padding = new Padding(20, 0, 0, 0);
			topologyLabel.Size = new Size(409, 13);
			topologyLabel.TabIndex = 12;
			topologyLabel.Text = "&Topology";
			// 
			// topologyControlLayoutPanel
			// 
			topologyControlLayoutPanel.ColumnCount = 1;
			topologyControlLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			topologyControlLayoutPanel.Controls.Add(topologyLabel, 0, 0);
			topologyControlLayoutPanel.Controls.Add(topologyPanel, 0, 1);
			topologyControlLayoutPanel.Controls.Add(topologyNameMapping, 0, 5);
			topologyControlLayoutPanel.Controls.Add(dataGroupSelectorLabel, 0, 2);
			topologyControlLayoutPanel.Controls.Add(selectCopyTablePanel, 0, 3);
			topologyControlLayoutPanel.Controls.Add(namesInfoLabel, 0, 4);
			topologyControlLayoutPanel.Dock = DockStyle.Fill;
			topologyControlLayoutPanel.Location = new Point(0, 0);
			topologyControlLayoutPanel.Name = "topologyControlLayoutPanel";
			topologyControlLayoutPanel.RowCount = 6;
			topologyControlLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			topologyControlLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			topologyControlLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
			topologyControlLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 45F));
			topologyControlLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
			topologyControlLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 130F));
			topologyControlLayoutPanel.Size = new Size(412, 804);
			topologyControlLayoutPanel.TabIndex = 13;
			// 
			// topologyNameMapping
			// 
			topologyNameMapping.AllowUserToAddRows = false;
			topologyNameMapping.AllowUserToDeleteRows = false;
			topologyNameMapping.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			topologyNameMapping.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
			topologyNameMapping.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
			columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			columnHeadersCellStyle.BackColor = SystemColors.Control;
			columnHeadersCellStyle.Font = new Font("Segoe UI", 9F);
			columnHeadersCellStyle.ForeColor = SystemColors.WindowText;
			columnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
			columnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
			columnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
			topologyNameMapping.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
			topologyNameMapping.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			topologyNameMapping.Columns.AddRange(new DataGridViewColumn[] { dgvKey, dgvName });
			defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			defaultCellStyle.BackColor = SystemColors.Window;
			defaultCellStyle.Font = new Font("Segoe UI", 9F);
			defaultCellStyle.ForeColor = SystemColors.ControlText;
			defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
			defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
			defaultCellStyle.WrapMode = DataGridViewTriState.False;
			topologyNameMapping.DefaultCellStyle = defaultCellStyle;
			topologyNameMapping.Location = new Point(3, 677);
			topologyNameMapping.Name = "topologyNameMapping";
			topologyNameMapping.RowHeadersVisible = false;
			topologyNameMapping.RowHeadersWidth = 51;
			topologyNameMapping.Size = new Size(406, 124);
			topologyNameMapping.TabIndex = 11;
			topologyNameMapping.CellValidating += TopologyNameMapping_CellValidating;
			// 
			// dgvKey
			// 
			dgvKey.DataPropertyName = "Name";
			dgvKey.HeaderText = "Key";
			dgvKey.MinimumWidth = 6;
			dgvKey.Name = "dgvKey";
			dgvKey.ReadOnly = true;
			dgvKey.Width = 51;
			// 
			// dgvName
			// 
			dgvName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dgvName.DataPropertyName = "ExportedName";
			dgvName.HeaderText = "Name";
			dgvName.MinimumWidth = 6;
			dgvName.Name = "dgvName";
			// 
			// selectCopyTablePanel
			// 
			selectCopyTablePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			selectCopyTablePanel.ColumnCount = 2;
			selectCopyTablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			selectCopyTablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
			selectCopyTablePanel.Controls.Add(topologyCopyButton, 1, 0);
			selectCopyTablePanel.Controls.Add(dataGroupSelectorCombobox, 0, 0);
			selectCopyTablePanel.Location = new Point(0, 607);
			selectCopyTablePanel.Margin = new Padding(0);
			selectCopyTablePanel.Name = "selectCopyTablePanel";
			selectCopyTablePanel.RowCount = 1;
			selectCopyTablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			selectCopyTablePanel.Size = new Size(412, 45);
			selectCopyTablePanel.TabIndex = 21;
			// 
			// topologyCopyButton
			// 
			topologyCopyButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			topologyCopyButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			topologyCopyButton.Location = new Point(252, 10);
			topologyCopyButton.Margin = new Padding(10);
			topologyCopyButton.Name = "topologyCopyButton";
			topologyCopyButton.Size = new Size(150, 25);
			topologyCopyButton.TabIndex = 20;
			topologyCopyButton.Text = "Copy Topology Image";
			topologyCopyButton.UseVisualStyleBackColor = true;
			topologyCopyButton.Click += TopologyCopyButton_Click;
			// 
			// TopologyControl
			// 
			AutoScaleDimensions = new SizeF(6F, 12F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			Controls.Add(topologyControlLayoutPanel);
			Font = new Font("Segoe UI", 7.2000003F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Name = "TopologyControl";
			Size = new Size(412, 804);
			Resize += TopologyControl_Resized;
			topologyPanel.ResumeLayout(false);
			topologyPanel.PerformLayout();
			topologyControlLayoutPanel.ResumeLayout(false);
			topologyControlLayoutPanel.PerformLayout();
			((ISupportInitialize)topologyNameMapping).EndInit();
			selectCopyTablePanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
