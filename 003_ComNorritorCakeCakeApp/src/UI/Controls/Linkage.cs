/*
 * Draws a link between two compartment displays as a small control whose bounds and window region
 * fit a single arrow. RefreshLink works out the geometry from the centres of the two displays. It
 * moves and resizes the control to fit, sets the clickable region, and caches the endpoints, unit
 * direction and focus polygon that OnPaint draws from. Changing Source or Destination, a layout
 * pass, or Reverse each rerun RefreshLink, while changing Active only repaints. UpdateActive sets
 * Active from the model and, for a bidirectional link, may swap the two ends to find a direction
 * that is allowed.
 */
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.UI.Controls {
    public sealed class Linkage : UserControl, IPropertyProvider {
        /// <summary>
        /// Arrow length along the line and half-width across it, in 96-DPI units; GetArrowPoints
        /// multiplies both by the DPI factor.
        /// </summary>
        private const float ArrowXSizeUnscaled = 6f;
        private const float ArrowYSizeUnscaled = 4f;
        /// <summary>
        /// Extra margin added to the arrow outline used for the window region, so the clickable
        /// area is slightly larger than the drawn stroke.
        /// </summary>
        private const float RegionPaddingUnscaled = 2f;

        private CompartmentDisplay source;
        private CompartmentDisplay destination;
        /// <summary>
        /// These cached values are set by RefreshLink in control-local coordinates (after Left and
        /// Top are subtracted) for OnPaint to draw from; direction and reverseDirection are unit
        /// vectors.
        /// </summary>
        private PointF fromPoint;
        private PointF toPoint;
        private PointF direction;
        private PointF reverseDirection;
        /// <summary>
        /// Outline of the clickable area, also used by the mouse-move handler; it stays null until
        /// the first complete RefreshLink, and until then the cursor is left alone.
        /// </summary>
        private GraphicsPath path;
        /// <summary>
        /// Polygon drawn as the dashed focus cue.
        /// </summary>
        private PointF[] selectionArea;
        /// <summary>
        /// Set by OnLayout and cleared by the next OnPaint, which reruns RefreshLink once before
        /// drawing.
        /// </summary>
        private bool needsLinkRefresh;

        /// <summary>
        /// Mono's WinForms has no Control.DeviceDpi, so the arrow uses the 96-DPI base scale.
        /// </summary>
        private const int DeviceDpi = 96;

        /// <summary>
        /// Determines whether the link is currently active. If the link for less important in a bidirectional situation (one 
        /// direction, or a direction where the source compartment is active) is currently inactive, then it is just switched for
        /// the more important case (makes the other side a source). Tied to the active field.
        /// </summary>
        private bool active = true;

        public Linkage() {
            IsReversed = false;
            // Anchoring to all four sides matches the DefaultValue on the Anchor override, so the
            // designer does not write it out.
            Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            DoubleBuffered = true;
            // Selectable lets the link take focus, which the focus cue in OnPaint and the
            // Space/Enter handling rely on.
            SetStyle(ControlStyles.Selectable | ControlStyles.UserMouse, true);
            MouseMove += Linkage_MouseMove;
        }

        private void Linkage_MouseMove(object sender, MouseEventArgs e) {
            if (path is not null) {
                // Hit-tests against the arrow outline, so the hand cursor shows only over the
                // arrow and not over the whole bounding rectangle.
                if (path.IsVisible(e.Location)) {
                    Cursor = Cursors.Hand;
                } else {
                    Cursor = Cursors.Default;
                }
            }
        }

        public Linkage(CompartmentDisplay source, CompartmentDisplay destination) : this() {
            Source = source;
            Destination = destination;
            // The Source setter's refresh returned early because Destination was still null; this
            // call recomputes without asking for an extra repaint.
            RefreshLink(false);
        }

        [DefaultValue(AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom)]
        public override AnchorStyles Anchor {
            get => base.Anchor;
            set => base.Anchor = value;
        }

        [DefaultValue(null)]
        public CompartmentDisplay Source {
            get => source;
            set {
                // Only a real change triggers a recalculation; assigning the same display again
                // does nothing.
                if (source != value) {
                    source = value;
                    RefreshLink(true);

                }
            }
        }

        public CompartmentDisplay Destination {
            get => destination;
            set {
                if (destination != value) {
                    destination = value;
                    RefreshLink(true);
                }
            }
        }

        [DefaultValue(true)]
        public bool Active {
            get => active;
            set {
                // Only schedules a repaint; OnPaint reads Active for the pen colour and the second
                // arrowhead, while the region and selection polygon are rebuilt only by
                // RefreshLink.
                if (value != active) {
                    active = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a compartment can be both a source and a destination in realtion to another compartment.
        /// </summary>
        [DefaultValue(false)]
        public bool IsBidirectional { get; set; }

        /// <summary>
        /// Gets a value indicating if the link's source and destination are different from what they are in the model.
        /// </summary>
        [DefaultValue(false)]
        public bool IsReversed { get; private set; }

        /// <summary>
        /// Recalculates the visual elements of our link (and the rectangle they fit into), positioning the arrow correctly
        /// and determining if a path change is necessary.
        /// </summary>
        /// <param name="invalidate">Tells the system to invalidate the link, causing it to call the OnPaint event.</param>
        public void RefreshLink(bool invalidate) {
            if (source is null || destination is null) {
                // Can happen during insertion and if there is a malformed input file.
                return;
            }

            // Centre of each display in parent coordinates: its location plus the offset to its
            // middle.
            PointF fromPoint = new PointF(source.Location.X + source.MiddleOffset.X, source.Location.Y + source.MiddleOffset.Y);
            PointF toPoint = new PointF(destination.Location.X + destination.MiddleOffset.X, destination.Location.Y + destination.MiddleOffset.Y);

            PointF direction = new PointF(toPoint.X - fromPoint.X, toPoint.Y - fromPoint.Y);
            PointF reverseDirection = new PointF(fromPoint.X - toPoint.X, fromPoint.Y - toPoint.Y);

            // Scales the vector to unit length; when the two centres coincide there is no
            // direction, so the previous geometry and bounds are kept.
            float directionLength = (float) Math.Sqrt(Math.Pow(direction.X, 2) + Math.Pow(direction.Y, 2));
            if (directionLength <= float.Epsilon) {
                return; // Probably just still messing around with the UI -- no need to update.
            }
            direction.X /= directionLength;
            direction.Y /= directionLength;

            reverseDirection.X /= directionLength;
            reverseDirection.Y /= directionLength;

            // Always 1 here because DeviceDpi is fixed at 96, so every scaled size equals its
            // unscaled value.
            float dpiFactor = DeviceDpi / 96f;

            // Pulls both ends in from the centres by 0.55 of each compartment's size, so the line
            // starts and stops just outside the compartments. Example: centres (0,0) and (100,0)
            // with size 40 give direction (1,0), fromPoint (22,0) and toPoint (78,0).
            fromPoint.X = fromPoint.X + (direction.X * 0.55f * dpiFactor * source.CompartmentSizeUnscaled);
            fromPoint.Y = fromPoint.Y + (direction.Y * 0.55f * dpiFactor * source.CompartmentSizeUnscaled);

            toPoint.X = toPoint.X - (direction.X * 0.55f * dpiFactor * destination.CompartmentSizeUnscaled);
            toPoint.Y = toPoint.Y - (direction.Y * 0.55f * dpiFactor * destination.CompartmentSizeUnscaled);

            // Unpadded arrowhead at the destination end. The reverse head at the source end is
            // built only for an inactive bidirectional link; otherwise it is empty, so the bounds
            // below skip it.
            PointF[] arrowPoints = GetArrowPoints(toPoint, direction, 0);
            PointF[] reverseArrowPoints = (!Active && IsBidirectional) ? GetArrowPoints(fromPoint, reverseDirection, 0) : Array.Empty<PointF>();

            // Points six units either side of the line at each end, using (direction.Y,
            // -direction.X), the direction turned a quarter turn; in the example backArrow is
            // (22,6) and backPoint is (22,-6).
            PointF backArrow = new PointF(fromPoint.X - (ArrowXSizeUnscaled * dpiFactor * direction.Y), fromPoint.Y + (ArrowXSizeUnscaled * dpiFactor * direction.X));
            PointF backPoint = new PointF(fromPoint.X + (ArrowXSizeUnscaled * dpiFactor * direction.Y), fromPoint.Y - (ArrowXSizeUnscaled * dpiFactor * direction.X));
            PointF reverseBackArrow = new PointF(toPoint.X - (ArrowXSizeUnscaled * dpiFactor * direction.Y), toPoint.Y + (ArrowXSizeUnscaled * dpiFactor * direction.X));
            PointF reverseBackPoint = new PointF(toPoint.X + (ArrowXSizeUnscaled * dpiFactor * direction.Y), toPoint.Y - (ArrowXSizeUnscaled * dpiFactor * direction.X));

            // Bounding box of the line ends and arrow corners in parent coordinates. In the
            // example the arrow corners are (72,4) and (72,-4), so x runs from 22 to 78 and y from
            // -6 to 6.
            float minX = MoreMath.Min(toPoint.X, backArrow.X, backPoint.X, arrowPoints[0].X, arrowPoints[2].X);
            float maxX = MoreMath.Max(toPoint.X, backArrow.X, backPoint.X, arrowPoints[0].X, arrowPoints[2].X);
            float minY = MoreMath.Min(toPoint.Y, backArrow.Y, backPoint.Y, arrowPoints[0].Y, arrowPoints[2].Y);
            float maxY = MoreMath.Max(toPoint.Y, backArrow.Y, backPoint.Y, arrowPoints[0].Y, arrowPoints[2].Y);

            if (reverseArrowPoints.Any()) {
                minX = MoreMath.Min(minX, reverseArrowPoints[0].X, reverseArrowPoints[2].X, reverseBackArrow.X, reverseBackPoint.X);
                maxX = MoreMath.Max(maxX, reverseArrowPoints[0].X, reverseArrowPoints[2].X, reverseBackArrow.X, reverseBackPoint.X);
                minY = MoreMath.Min(minY, reverseArrowPoints[0].Y, reverseArrowPoints[2].Y, reverseBackArrow.Y, reverseBackPoint.Y);
                maxY = MoreMath.Max(maxY, reverseArrowPoints[0].Y, reverseArrowPoints[2].Y, reverseBackArrow.Y, reverseBackPoint.Y);
            }

            // Places the control one pixel before the box and makes it three pixels larger, so
            // antialiased edges are not cut off; the int casts truncate toward zero. The example
            // gives Left 21, Top -7, Width 59 and Height 15.
            SuspendLayout();
            Left = (int) Math.Floor(dpiFactor * -1) + (int) minX;
            Top = (int) Math.Floor(dpiFactor * -1) + (int) minY;
            Width = (int) Math.Ceiling(dpiFactor * 3) + (int) (maxX - minX);
            Height = (int) Math.Ceiling(dpiFactor * 3) + (int) (maxY - minY);
            ResumeLayout();

            // Converts every cached point to control-local coordinates, because drawing and the
            // region use the control's own origin; in the example fromPoint becomes (1,7) and
            // toPoint (57,7).
            fromPoint.X -= Left;
            fromPoint.Y -= Top;

            toPoint.X -= Left;
            toPoint.Y -= Top;

            backArrow.X -= Left;
            backArrow.Y -= Top;

            backPoint.X -= Left;
            backPoint.Y -= Top;

            reverseBackArrow.X -= Left;
            reverseBackArrow.Y -= Top;

            reverseBackPoint.X -= Left;
            reverseBackPoint.Y -= Top;

            this.path = new GraphicsPath();

            // Padded arrowhead for the clickable region; GetArrowPoints explains how padding
            // shifts and widens it.
            arrowPoints = GetArrowPoints(toPoint, direction, RegionPaddingUnscaled * dpiFactor);

            // An inactive bidirectional link has heads at both ends, so the region is the hexagon
            // spanning both heads. Otherwise it is a pentagon: the head plus the two points beside
            // the source end. Setting Region limits painting and mouse input to this shape.
            if (!Active && IsBidirectional) {
                reverseArrowPoints = GetArrowPoints(fromPoint, reverseDirection, RegionPaddingUnscaled * dpiFactor);
                path.AddPolygon(new[] { reverseArrowPoints[0], reverseArrowPoints[1], reverseArrowPoints[2], arrowPoints[0], arrowPoints[1], arrowPoints[2] });
                Region = new Region(path);
            } else {
                path.AddPolygon(new[] { arrowPoints[0], arrowPoints[1], arrowPoints[2], backPoint, backArrow });
                Region = new Region(path);
            }

            // The focus polygon is five units either side at the source end plus a head padded by
            // one unit, so the dashed outline sits just around the drawn arrow.
            backArrow = new PointF(fromPoint.X - ((RegionPaddingUnscaled + 3) * dpiFactor * direction.Y), fromPoint.Y + ((RegionPaddingUnscaled + 3) * dpiFactor * direction.X));
            backPoint = new PointF(fromPoint.X + ((RegionPaddingUnscaled + 3) * dpiFactor * direction.Y), fromPoint.Y - ((RegionPaddingUnscaled + 3) * dpiFactor * direction.X));

            arrowPoints = GetArrowPoints(toPoint, direction, 0 + (dpiFactor * 1f));
            if (!Active && IsBidirectional) {
                reverseArrowPoints = GetArrowPoints(fromPoint, reverseDirection, 0 + (dpiFactor * 1f));
                selectionArea = new[] { reverseArrowPoints[0], reverseArrowPoints[1], reverseArrowPoints[2], arrowPoints[0], arrowPoints[1], arrowPoints[2] };
            } else {
                selectionArea = new[] { arrowPoints[0], arrowPoints[1], arrowPoints[2], backPoint, backArrow };
            }
            // The fields are written only after every step has run, so an early return leaves the
            // previous geometry in use.
            this.direction = direction;
            this.reverseDirection = reverseDirection;
            this.fromPoint = fromPoint;
            this.toPoint = toPoint;
            if (invalidate) {
                Invalidate();
            }
        }

        /// <summary>
        /// Swaps the ends through the property setters, so each assignment reruns
        /// RefreshLink(true); IsReversed flips on every call, so two calls restore the original
        /// state.
        /// </summary>
        public void Reverse() {
            // Reverse the source and destination.
            var temp = Source; Source = Destination; Destination = temp;
            IsReversed = !IsReversed;
        }

        public override string ToString() {
            if (Source is null || Destination is null) {
                return base.ToString();
            }

            // Relies on CompartmentDisplay.ToString for the text of each end.
            return Source + " -> " + Destination;
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (source is null || destination is null) {
                return; // Not completeley initialized, so can't draw.
            }
            // A layout pass sets this flag; the geometry is refreshed here so the cached points
            // match where both displays are now.
            if (needsLinkRefresh) {
                needsLinkRefresh = false;
                RefreshLink(false);
            }

            // Black when active and light grey when not; the line is dotted unless the source
            // display is active or, for a bidirectional link, the destination display is.
            Pen pen = new Pen(Active ? Color.Black : Color.LightGray, 2) {
                DashStyle = (Source.Active || (IsBidirectional && Destination.Active)) ?
                    DashStyle.Solid : DashStyle.Dot
            };

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawLine(pen, fromPoint, toPoint);

            // Drawn as an open line through the three corners, giving a V-shaped head rather than
            // a filled triangle.
            PointF[] arrowPoints = GetArrowPoints(toPoint, direction, 0);
            g.DrawLines(pen, arrowPoints);

            // The second head at the source end marks an inactive link that may run either way.
            if (!Active && IsBidirectional) {
                PointF[] reverseArrow = GetArrowPoints(fromPoint, reverseDirection, 0);
                g.DrawLines(pen, reverseArrow);
            }

            // Thin dashed outline of selectionArea, without antialiasing, drawn only while the
            // link is focused and focus cues are shown.
            if (Focused && ShowFocusCues) {
                pen.Width = 1;
                g.SmoothingMode = SmoothingMode.Default;
                pen.DashStyle = DashStyle.Dash;
                g.DrawPolygon(pen, selectionArea);
            }

            pen.Dispose();
        }

        /// <inheritdoc/>
        protected override void OnLayout(LayoutEventArgs e) {
            base.OnLayout(e);
            // Besides this immediate refresh and invalidation, the flag makes the next OnPaint
            // recompute again before it draws.
            needsLinkRefresh = true;
            RefreshLink(true);
        }

        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
            Invalidate(); // Make sure focus cues drawn.
        }

        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
            Invalidate(); // Remove focus cues.
        }

        /// <inheritdoc/>
        protected override bool IsInputChar(char charCode) {
            // Claims Space and Enter as input characters so they reach OnKeyPress, which treats
            // them as a click.
            if (charCode == ' ' || charCode == '\r') {
                return true;
            }
            return base.IsInputChar(charCode);
        }

        /// <inheritdoc/>
        protected override void OnKeyPress(KeyPressEventArgs e) {
            if (e.KeyChar == ' ' || e.KeyChar == '\r') {
                OnClick(e);
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Builds a three-point head: index 1 is the tip, and 0 and 2 are the back corners,
        /// ArrowXSize behind and ArrowYSize to each side. Padding moves all three forward by
        /// padding and pushes the corners outward by padding. With endOfLine (78,0) and direction
        /// (1,0), padding 0 gives (72,4), (78,0), (72,-4); padding 2 gives (74,6), (80,0), (74,-6).
        /// </summary>
        private PointF[] GetArrowPoints(PointF endOfLine, PointF direction, float padding) {
            float xSz = ArrowXSizeUnscaled * (DeviceDpi / 96f);
            float ySz = ArrowYSizeUnscaled * (DeviceDpi / 96f);

            PointF[] arrowPoints = new PointF[3]; // Assume triangular arrow.
            arrowPoints[1] = new PointF(endOfLine.X + (padding * direction.X), endOfLine.Y + (padding * direction.Y)); // Front of arrow 
            arrowPoints[0] = new PointF(endOfLine.X - ((xSz - padding) * direction.X) - ((ySz + padding) * direction.Y),   // Back of arrow on one side 
                                        endOfLine.Y - ((xSz - padding) * direction.Y) + ((ySz + padding) * direction.X));

            arrowPoints[2] = new PointF(endOfLine.X - ((xSz - padding) * direction.X) + ((ySz + padding) * direction.Y),   // Back of arrow on other side
                                        endOfLine.Y - ((xSz - padding) * direction.Y) - ((ySz + padding) * direction.X));
            return arrowPoints;
        }

        /// <summary>
        /// Active when the source compartment's Metabolites contains the destination compartment,
        /// and false when either end or its compartment is missing.
        /// </summary>
        public void UpdateActive() {
            Active = (source is not null) && (destination is not null) && source.Compartment is not null && destination.Compartment is not null && source.Compartment.Metabolites.Contains(destination.Compartment);
            // For a bidirectional link, tries the opposite direction by swapping the ends; if that
            // is not allowed either, it swaps back, leaving Active false and IsReversed as before.
            if (!Active && IsBidirectional) {
                Reverse();
                Active = (source is not null) && (destination is not null) && source.Compartment is not null && destination.Compartment is not null && source.Compartment.Metabolites.Contains(destination.Compartment);
                if (!Active) {
                    Reverse(); // If neither direction is permitted, go back to the original direction.
                }
            }
        }

        #region IPropertyProvider Members

        /// <summary>
        /// The link has no series, parameters, extended properties or graph to show, so these
        /// members return null or false; TypeText and Title give a fixed label and the names of the
        /// two ends.
        /// </summary>
        public IList<IList<PointD>> DisplaySeries {
            get { return null; }
        }

        [Browsable(false)]
        public bool ExtendedPropertiesVisible {
            get { return false; }
        }

        [Browsable(false)]
        public bool ParametersVisible {
            get { return false; }
        }

        [Browsable(false)]
        public IList<IModelParamBinding> ParameterBindings {
            get { return null; }
        }

        [Browsable(false)]
        public bool GraphVisible {
            get { return false; }
        }

        [Browsable(false)]
        public string TypeText {
            get { return "Linkage"; }
        }

        [Browsable(false)]
        public string Title {
            // A missing end shows as "(n/a)"; a present end contributes its compartment's Name.
            get { return (source == null ? "(n/a)" : source.Compartment.Name) + " to " + (destination == null ? "(n/a)" : destination.Compartment.Name); }
        }

        #endregion

        #region IPropertyProvider Members

        /// <summary>
        /// Plain auto-property; nothing in this class reads or sets it.
        /// </summary>
        [Browsable(false)]
        public bool Selected {
            get;
            set;
        }

        #endregion
    }
}
