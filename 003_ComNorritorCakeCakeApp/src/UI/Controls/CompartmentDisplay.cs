/*
 * Draws one compartment as a round, focusable control: a labelled body circle plus a smaller sink
 * circle joined to it by an arrow, placed left, top, right or lower right. Every size derives from
 * CompartmentSizeUnscaled and the sink offset. AdjustRegion turns the same geometry into the
 * control's Region and a hit path, so any setter that moves a shape calls it before Invalidate.
 * OnPaintBackground paints the circles and the arrow, and OnPaint adds the label, focus cue and
 * selection ring on top. GetZone sorts a point into body, sink or other, and the mouse and key
 * handlers turn those zones into Click, SinkClick or ArrowClick.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static System.Math;

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    public class CompartmentDisplay : UserControl
    {
        /// <summary>
        /// √2/2, used to place the lower-right sink on the 45° diagonal. With the default offset
        /// 44, the sink centre sits 44 × 0.7071 ≈ 31.1 units right of and below the middle.
        /// </summary>
        private const float Root2Over2 = 0.7071f;
        /// <summary>
        /// √2/4, so Root2Over4 × size equals the body radius times cos 45°. For size 55 this is ≈
        /// 19.4, the point where the diagonal arrow leaves the body edge.
        /// </summary>
        private const float Root2Over4 = 0.3536f;
        /// <summary>
        /// The zone GetZone returned at mouse down, kept for comparison at mouse up. Null means no
        /// press is pending.
        /// </summary>
        private int? mouseDownZone;
        /// <summary>
        /// Distance from the control centre to the sink centre, in 96-DPI units. It starts at 44,
        /// which equals 0.8 × 55, and the CompartmentSizeUnscaled setter overwrites it with the
        /// same ratio.
        /// </summary>
        private int sinkOffsetUnscaled = 55 - 11;
        /// <summary>
        /// Body circle diameter in 96-DPI units. The sink diameter (0.3×) and the control's side
        /// length both follow from it.
        /// </summary>
        private int compartmentSizeUnscaled;
        private bool active = true, selected;
        [Browsable(false)]
        private Compartment myCompartment;
        /// <summary>
        /// Read by AdjustRegion, GetZone and the painters to decide where the sink sits. The
        /// two-argument constructor writes this field directly, which bypasses the setter's region
        /// rebuild.
        /// </summary>
        private SinkLocation sinkLocation;
        /// <summary>
        /// All shapes, combined under winding fill and rebuilt by AdjustRegion. Only the
        /// hand-cursor test reads it; the control's Region is built separately from its subpaths.
        /// </summary>
        private GraphicsPath path;

        /// <summary>
        /// Mono's WinForms has no Control.DeviceDpi and raises no DPI changes, so every shape uses
        /// the 96-DPI base scale.
        /// </summary>
        private const int DeviceDpi = 96;

        /// <summary>
        /// Runs the parameterless constructor first, so the defaults and a first region already
        /// exist. The location goes to the field rather than the property, so the closing
        /// AdjustRegion call is what rebuilds the region for it.
        /// </summary>
        public CompartmentDisplay(Compartment c, SinkLocation sinkLocation) : this()
        {
            this.sinkLocation = sinkLocation;
            Compartment = c;
            AdjustRegion();
        }

        /// <summary>
        /// Each default is read from its property's DefaultValueAttribute, so the attributes hold
        /// the only copy of these values. Setting CompartmentSizeUnscaled last sizes the control:
        /// 55 gives sink offset 44 and sink size 16.5, so width is ceil(4 + 55 + 44 + 16.5) = 120
        /// and height is 120.
        /// </summary>
        public CompartmentDisplay()
        {
            // First, initialize some backing fields.
            ActiveColor = GetDefaultValue<Color>(nameof(ActiveColor));
            ActiveSinkColor = GetDefaultValue<Color>(nameof(ActiveSinkColor));
            InactiveColor = GetDefaultValue<Color>(nameof(InactiveColor));
            ActiveSinkInactiveColor = GetDefaultValue<Color>(nameof(ActiveSinkInactiveColor));
            BorderColor = GetDefaultValue<Color>(nameof(BorderColor));
            SelectionBorderColor = GetDefaultValue<Color>(nameof(SelectionBorderColor));
            SinkLocation = GetDefaultValue<SinkLocation>(nameof(SinkLocation));
            CompartmentSizeUnscaled = GetDefaultValue<int>(nameof(CompartmentSizeUnscaled));

            DoubleBuffered = true;
            MouseMove += Linkage_MouseMove;
            // With StandardClick off, the base class never raises Click or MouseClick by itself.
            // OnMouseUp and OnKeyPress raise them only for the body zone or a key press.
            SetStyle(ControlStyles.StandardClick, false);
            // Selectable lets the control take focus, which the keyboard handlers and the focus
            // cue depend on. FixedWidth and FixedHeight keep auto-scaling from changing the size
            // set by CompartmentSizeUnscaled.
            SetStyle(ControlStyles.Selectable | ControlStyles.FixedHeight | ControlStyles.FixedWidth, true);
        }

        /// <summary>
        /// Shows the hand cursor over any shape in the hit path (body, connector or sink) and the
        /// default cursor elsewhere. While no path exists yet, the cursor is left unchanged.
        /// </summary>
        private void Linkage_MouseMove(object sender, MouseEventArgs e)
        {
            if (path is not null)
            {
                Cursor = path.IsVisible(e.Location) ? Cursors.Hand : Cursors.Default;
            }
        }

        /// <summary>
        /// Raised when a press and its release both land on the sink circle, or when S or s is
        /// typed while the control has focus.
        /// </summary>
        public event EventHandler SinkClick;

        /// <summary>
        /// Raised when a press and its release both land in zone 2, meaning any point outside both
        /// the body and sink circles, such as the connector.
        /// </summary>
        public event EventHandler ArrowClick;

        [DefaultValue(typeof(Color), "130, 200, 220")]
        public Color ActiveColor { get; set; }

        [DefaultValue(typeof(Color), "Control")]
        public Color InactiveColor { get; set; }

        [DefaultValue(typeof(Color), "0, 160, 190")]
        public Color ActiveSinkColor { get; set; }

        [DefaultValue(typeof(Color), "98, 100, 105")]
        public Color ActiveSinkInactiveColor { get; set; }

        [DefaultValue(typeof(Color), "98, 100, 105")]
        public Color BorderColor { get; set; }

        [DefaultValue(typeof(Color), "0, 0, 128")]
        public Color SelectionBorderColor { get; set; }

        [DefaultValue(false)]
        public bool IsRootNode { get; set; }

        /// <summary>
        /// Every set repaints, even when the value is unchanged. When true, OnPaint draws a 2-pixel
        /// ring in SelectionBorderColor over the body outline.
        /// </summary>
        [Browsable(false)]
        public bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Resizes the whole control from the body diameter. For example, 100 gives sink offset 80
        /// and sink size 30, so the control becomes a 214-unit square.
        /// </summary>
        [DefaultValue(55)]
        public int CompartmentSizeUnscaled
        {
            get => compartmentSizeUnscaled;
            set
            {
                compartmentSizeUnscaled = value;
                // Writes the field directly, so SinkOffsetUnscaled's own rebuild is skipped; the
                // AdjustRegion call below covers it. The result is rounded to an int: 55 × 0.8
                // gives 44.
                sinkOffsetUnscaled = Convert.ToInt32(value * 0.8F);
                float scale = DeviceDpi / 96F;
                // Width and Height must be set before AdjustRegion runs, because MiddleOffset, and
                // so every shape, is half of them. With scale fixed at 1, this is just the
                // rounded-up sum.
                Width = (int)Ceiling(scale * (4 + compartmentSizeUnscaled + SinkOffsetUnscaled + SinkSizeUnscaled));
                Height = Width;
                AdjustRegion();
                Invalidate();
            }
        }

        /// <summary>
        /// Subscribes to PropertyChanged so that a changed ExportedName repaints the label. With
        /// null, OnPaint skips the label and SinkEnabled reports true.
        /// </summary>
        public Compartment Compartment
        {
            get => myCompartment;
            set
            {
                myCompartment = value;
                if (value is not null)
                {
                    myCompartment.PropertyChanged += MyCompartment_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Repaints only for ExportedName, matched exactly under the invariant culture. Any other
        /// property change, HasSink included, leaves the drawing as it is.
        /// </summary>
        private void MyCompartment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ExportedName", StringComparison.InvariantCulture))
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Only a different value rebuilds the region and repaints, so setting the current location
        /// does no work.
        /// </summary>
        [DefaultValue(SinkLocation.LowerRight)]
        public SinkLocation SinkLocation
        {
            get => sinkLocation;
            set
            {
                if (value != sinkLocation)
                {
                    sinkLocation = value;
                    AdjustRegion();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Reads and writes HasSink on the compartment; with no compartment, the getter returns
        /// true. AdjustRegion does not read this value, so the sink shape stays in place, and the
        /// repaint only switches the sink fill between the sink colours and InactiveColor.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(true)]
        public bool SinkEnabled
        {
            get => Compartment?.HasSink ?? true;
            set
            {
                if (value != Compartment.HasSink)
                {
                    Compartment.HasSink = value;
                    AdjustRegion();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// A different value rebuilds the region and repaints. The control's size is not recomputed
        /// here; only CompartmentSizeUnscaled sets the size, and it also resets this offset to 0.8
        /// × size.
        /// </summary>
        [Browsable(false)]
        public int SinkOffsetUnscaled
        {
            get => sinkOffsetUnscaled;
            set
            {
                if (value != sinkOffsetUnscaled)
                {
                    sinkOffsetUnscaled = value;
                    AdjustRegion();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Chooses the body colour (ActiveColor or InactiveColor) and, when a sink exists, the sink
        /// colour (ActiveSinkColor or ActiveSinkInactiveColor).
        /// </summary>
        [DefaultValue(true)]
        public bool Active
        {
            get => active;
            set
            {
                if (value != active)
                {
                    active = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Sink diameter, 0.3 × the body diameter, which is 16.5 at the default size 55.
        /// </summary>
        [Browsable(false)]
        public float SinkSizeUnscaled => CompartmentSizeUnscaled * 0.3F;

        /// <summary>
        /// Centre of the control, from which every shape and hit test is measured. Because the size
        /// setter keeps the control square, this is (60, 60) at the default side length 120.
        /// </summary>
        [Browsable(false)]
        public PointF MiddleOffset => new(Width * 0.5F, Height * 0.5F);

        /// <summary>
        /// Returns the compartment's Name when it has visible text, and otherwise the base
        /// description of the control.
        /// </summary>
        public override string ToString()
        {
            if (Compartment is not null && !string.IsNullOrWhiteSpace(Compartment.Name))
            {
                return Compartment.Name;
            }
            return base.ToString();
        }

        /// <summary>
        /// Reads the DefaultValueAttribute of the named property on this class; the attribute has
        /// already converted its value to the property's type, e.g. "130, 200, 220" becomes a
        /// Color. The property must exist and carry such an attribute, or the lookup throws.
        /// </summary>
        private static T GetDefaultValue<T>(string propertyName)
        {
            return (T)(typeof(CompartmentDisplay).GetProperty(propertyName).GetCustomAttributes(typeof(DefaultValueAttribute), false)[0] as DefaultValueAttribute).Value;
        }

        /// <summary>
        /// Builds the clip and hit path: the connector, the sink circle and the body, each padded
        /// by 2 units. Winding fill keeps overlapping shapes solid in the hit path rather than
        /// punching holes where they overlap.
        /// </summary>
        private void AdjustRegion()
        {
            // Scale is always 1 because DeviceDpi is the constant 96, so every unscaled value is
            // used as pixels.
            float scale = DeviceDpi / 96F;
            path = new GraphicsPath { FillMode = FillMode.Winding };
            switch (SinkLocation)
            {
                // Adds a diagonal band about 6√2 ≈ 8.5 units wide from near the centre out to the
                // sink centre at (d, d), where d = 0.7071 × offset. It then adds the padded sink
                // circle around that point; at defaults, d ≈ 31.1 and the circle is 20.5 across.
                case SinkLocation.LowerRight:
                    path.AddPolygon(new[]
                    {
                        new PointF(
                            MiddleOffset.X - scale * 6,
                            MiddleOffset.Y),
                        new PointF(
                            MiddleOffset.X,
                            MiddleOffset.Y - scale * 6),
                        new PointF(
                            MiddleOffset.X + scale * sinkOffsetUnscaled * Root2Over2,
                            MiddleOffset.Y + scale * (sinkOffsetUnscaled * Root2Over2 - 6)),
                        new PointF(
                            MiddleOffset.X + scale * (sinkOffsetUnscaled * Root2Over2 - 6),
                            MiddleOffset.Y + scale * sinkOffsetUnscaled * Root2Over2)
                    });
                    path.AddEllipse(
                        MiddleOffset.X + scale * (sinkOffsetUnscaled * Root2Over2 - 0.5F * SinkSizeUnscaled - 2),
                        MiddleOffset.Y + scale * (sinkOffsetUnscaled * Root2Over2 - 0.5F * SinkSizeUnscaled - 2),
                        scale * (SinkSizeUnscaled + 4),
                        scale * (SinkSizeUnscaled + 4));
                    break;
                // The rectangle is a 10-unit-wide stem filling the gap between body and sink. At
                // defaults its length is 44 − (55 + 16.5)/2 = 8.25, running from 35.75 to 27.5
                // units above the centre, and the sink circle is centred 44 units above the
                // centre.
                case SinkLocation.Top:
                    float pillSectionLengthUnscaled = scale * (sinkOffsetUnscaled - 0.5F * (CompartmentSizeUnscaled + SinkSizeUnscaled));
                    float offsetUnscaled = scale * 0.5F * CompartmentSizeUnscaled;
                    path.AddRectangle(new RectangleF(MiddleOffset.X - scale * 5, MiddleOffset.Y - offsetUnscaled - pillSectionLengthUnscaled, scale * 10, pillSectionLengthUnscaled));

                    path.AddEllipse(
                        MiddleOffset.X - scale * (0.5F * SinkSizeUnscaled + 2),
                        MiddleOffset.Y - scale * (sinkOffsetUnscaled + 0.5F * SinkSizeUnscaled + 2),
                        scale * (SinkSizeUnscaled + 4),
                        scale * (SinkSizeUnscaled + 4));
                    break;
                // Mirrors the Top case onto the horizontal axis: the stem starts at the body edge,
                // half the body size right of centre, and the sink centre lies offset units to the
                // right.
                case SinkLocation.Right:
                    float pillSectionLengthUnscaled2 = scale * (sinkOffsetUnscaled - 0.5F * (CompartmentSizeUnscaled + SinkSizeUnscaled));
                    float offsetUnscaled2 = scale * 0.5F * CompartmentSizeUnscaled;
                    path.AddRectangle(new RectangleF(MiddleOffset.X + offsetUnscaled2, MiddleOffset.Y - scale * 5, pillSectionLengthUnscaled2, scale * 10));

                    path.AddEllipse(
                        MiddleOffset.X + scale * (sinkOffsetUnscaled - 0.5F * SinkSizeUnscaled - 2),
                        MiddleOffset.Y - scale * (0.5F * SinkSizeUnscaled + 2),
                        scale * (SinkSizeUnscaled + 4),
                        scale * (SinkSizeUnscaled + 4));
                    break;
                // The stem's left edge sits at −(size/2 + stem length). At defaults that is −(27.5
                // + 8.25) = −35.75, so the 8.25-unit stem ends at the body edge, −27.5.
                case SinkLocation.Left:
                    float pillSectionLengthUnscaled3 = scale * (sinkOffsetUnscaled - 0.5F * (CompartmentSizeUnscaled + SinkSizeUnscaled));
                    float offsetUnscaled3 = -0.5F * scale * (CompartmentSizeUnscaled + 2 * pillSectionLengthUnscaled3);
                    path.AddRectangle(new RectangleF(MiddleOffset.X + offsetUnscaled3, MiddleOffset.Y - scale * 5, pillSectionLengthUnscaled3, scale * 10));

                    path.AddEllipse(
                        MiddleOffset.X - scale * (sinkOffsetUnscaled + 0.5F * SinkSizeUnscaled + 2),
                        MiddleOffset.Y - scale * (0.5F * SinkSizeUnscaled + 2),
                        scale * (SinkSizeUnscaled + 4),
                        scale * (SinkSizeUnscaled + 4));
                    break;
            }
            // Adds the body circle, padded by 2 units on every side, for every location. A
            // location matching no case gets no connector or sink, only this body.
            path.AddEllipse(
                MiddleOffset.X - scale * (CompartmentSizeUnscaled * 0.5F + 2),
                MiddleOffset.Y - scale * (CompartmentSizeUnscaled * 0.5F + 2),
                scale * (CompartmentSizeUnscaled + 4),
                scale * (CompartmentSizeUnscaled + 4));
            // Mono's libgdiplus ignores the winding fill when it turns a path into a region, so
            // the overlapping shapes cut holes through the body and its label. The region is
            // therefore the union of the separate shapes.
            Region region = new(Rectangle.Empty);
            using GraphicsPathIterator shapes = new(path);
            // NextSubpath copies the next figure into shape and returns its point count, or 0 once
            // every figure has been read. Each figure goes into a fresh path and is unioned into a
            // region that starts empty.
            for (GraphicsPath shape = new(); shapes.NextSubpath(shape, out _) > 0; shape = new())
            {
                region.Union(shape);
            }
            Region = region;
        }

        /// <summary>
        /// Classifies a point in client pixels: 0 inside the body circle, 1 inside the sink circle,
        /// 2 anywhere else. The body is tested first, so a point inside both circles counts as
        /// body.
        /// </summary>
        private int GetZone(float x, float y)
        {
            float scale = DeviceDpi / 96F;
            x -= MiddleOffset.X;
            y -= MiddleOffset.Y;
            // Compared with squared distance, so the body radius tested is scale * size / 2.
            if (x * x + y * y <= scale * scale * 0.25F * compartmentSizeUnscaled * compartmentSizeUnscaled)
            {
                return 0;
            }
            // Any location that matches no branch below falls back to the Left direction (−1, 0).
            var newOffset = -1.0F;
            var newOffsetY = 0.0F;
            // The sink test places the sink centre where it is painted for each location.
            if (this.SinkLocation == SinkLocation.Right)
                newOffset = 1;
            else if (this.SinkLocation == SinkLocation.Top)
            {
                newOffset = 0;
                newOffsetY = -1;
            }
            else if (this.SinkLocation == SinkLocation.LowerRight)
            {
                newOffset = Root2Over2;
                newOffsetY = Root2Over2;
            }
            // Moves the point so the sink centre becomes the origin. For example, at defaults with
            // the sink lower right, a click at (+31, +31) from the middle misses the body (1922 >
            // 756.25) and lands about (−0.1, −0.1) from the sink centre, so GetZone returns 1.
            x = x - (newOffset * sinkOffsetUnscaled * scale);
            y = y - (newOffsetY * sinkOffsetUnscaled * scale);
            // Tests against the sink radius, half the sink diameter: 8.25 at defaults, which is
            // 68.06 squared.
            if (x * x + y * y <= 0.25 * Pow(scale * SinkSizeUnscaled, 2))
            {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// Paints the body, sink and arrow during the background pass, so OnPaint's label and rings
        /// are drawn on top. When Active, the body is ActiveColor passed through Greyify with
        /// !Enabled; otherwise it is plain InactiveColor.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            float scale = DeviceDpi / 96F;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush body = new(Active ? ActiveColor.Greyify(!Enabled) : InactiveColor);
            Pen border = new(BorderColor, 1);
            g.FillEllipse(body,
                MiddleOffset.X - scale * CompartmentSizeUnscaled * 0.5F,
                MiddleOffset.Y - scale * CompartmentSizeUnscaled * 0.5F,
                scale * CompartmentSizeUnscaled,
                scale * CompartmentSizeUnscaled);
            g.DrawEllipse(border,
                MiddleOffset.X - scale * CompartmentSizeUnscaled * 0.5F,
                MiddleOffset.Y - scale * CompartmentSizeUnscaled * 0.5F,
                scale * CompartmentSizeUnscaled,
                scale * CompartmentSizeUnscaled);
            body.Dispose();

            //This block is for color of the blue circle (linkage circle) - If it's blue (or has data) or greyed out (no data). 
            SolidBrush sinkBody = new(SinkEnabled ? (Active ? ActiveSinkColor : ActiveSinkInactiveColor).Greyify(!Enabled) : InactiveColor);
            switch (SinkLocation)
            {
                case SinkLocation.LowerRight:
                    g.FillEllipse(sinkBody,
                        MiddleOffset.X + scale * (Root2Over2 * sinkOffsetUnscaled - SinkSizeUnscaled * 0.5F),
                        MiddleOffset.Y + scale * (Root2Over2 * sinkOffsetUnscaled - SinkSizeUnscaled * 0.5F),
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    g.DrawEllipse(border,
                        MiddleOffset.X + scale * (Root2Over2 * sinkOffsetUnscaled - SinkSizeUnscaled * 0.5F),
                        MiddleOffset.Y + scale * (Root2Over2 * sinkOffsetUnscaled - SinkSizeUnscaled * 0.5F),
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    // The arrow runs from the body edge at 45° (≈ 19.4 from centre at defaults) to
                    // the near edge of the sink. That end point is ≈ 25.3 from centre: 31.1 −
                    // 0.3536 × 16.5 on x, and 0.7071 × (44 − 8.25) on y.
                    float x = MiddleOffset.X + scale * (Root2Over2 * sinkOffsetUnscaled - Root2Over4 * SinkSizeUnscaled);
                    float y = MiddleOffset.Y + scale * (Root2Over2 * (sinkOffsetUnscaled - 0.5F * SinkSizeUnscaled));
                    float x1 = MiddleOffset.X + scale * Root2Over4 * CompartmentSizeUnscaled;
                    float y1 = MiddleOffset.Y + scale * Root2Over4 * CompartmentSizeUnscaled;
                    g.DrawLine(border, x1, y1, x, y);
                    // Two 6-unit strokes running back along −x and −y from the tip form an
                    // arrowhead that points at the sink.
                    g.DrawLines(border, new[] { new PointF(x - scale * 6, y), new PointF(x, y), new PointF(x, y - scale * 6) });
                    break;
                case SinkLocation.Right:
                    g.FillEllipse(sinkBody,
                        MiddleOffset.X + scale * (sinkOffsetUnscaled - SinkSizeUnscaled * 0.5F),
                        MiddleOffset.Y - scale * SinkSizeUnscaled * 0.5F,
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    g.DrawEllipse(border,
                        MiddleOffset.X + scale * (sinkOffsetUnscaled - SinkSizeUnscaled * 0.5F),
                        MiddleOffset.Y - scale * SinkSizeUnscaled * 0.5F,
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    // The tip sits on the sink's left edge, 44 − 8.25 = 35.75 right of centre at
                    // defaults. The chevron's arms reach 4 units back toward the body.
                    float x2 = MiddleOffset.X + scale * (sinkOffsetUnscaled - 0.5F * SinkSizeUnscaled);
                    float y2 = MiddleOffset.Y;
                    float x3 = MiddleOffset.X + scale * 0.5F * CompartmentSizeUnscaled;
                    float y3 = MiddleOffset.Y;
                    g.DrawLine(border, x3, y3, x2, y2);
                    g.DrawLines(border, new[] {
                        new PointF(x2 - scale * 4, y2 - scale * 4),
                        new PointF(x2, y2),
                        new PointF(x2 - scale * 4, y2 + scale * 4)
                    });
                    break;
                case SinkLocation.Top:
                    g.FillEllipse(sinkBody,
                        MiddleOffset.X - scale * SinkSizeUnscaled * 0.5F,
                        MiddleOffset.Y - scale * (sinkOffsetUnscaled + SinkSizeUnscaled * 0.5F),
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    g.DrawEllipse(border,
                        MiddleOffset.X - scale * SinkSizeUnscaled * 0.5F,
                        MiddleOffset.Y - scale * (sinkOffsetUnscaled + SinkSizeUnscaled * 0.5F),
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    float x4 = MiddleOffset.X;
                    float y4 = MiddleOffset.Y - scale * (sinkOffsetUnscaled - 0.5F * SinkSizeUnscaled);
                    float x5 = MiddleOffset.X;
                    float y5 = MiddleOffset.Y - scale * 0.5F * CompartmentSizeUnscaled;
                    g.DrawLine(border, x5, y5, x4, y4);
                    g.DrawLines(border, new[] {
                        new PointF(x4 - scale * 4, y4 + scale * 4),
                        new PointF(x4, y4),
                        new PointF(x4 + scale * 4, y4 + scale * 4)
                    });
                    break;
                case SinkLocation.Left:
                    g.FillEllipse(sinkBody,
                        MiddleOffset.X - scale * (sinkOffsetUnscaled + SinkSizeUnscaled * 0.5F),
                        MiddleOffset.Y - scale * SinkSizeUnscaled * 0.5F,
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    g.DrawEllipse(border,
                        MiddleOffset.X - scale * (sinkOffsetUnscaled + SinkSizeUnscaled * 0.5F),
                        MiddleOffset.Y - scale * SinkSizeUnscaled * 0.5F,
                        scale * SinkSizeUnscaled,
                        scale * SinkSizeUnscaled);
                    float x6 = MiddleOffset.X - scale * (sinkOffsetUnscaled - 0.5F * SinkSizeUnscaled);
                    float y6 = MiddleOffset.Y;
                    float x7 = MiddleOffset.X - scale * 0.5F * CompartmentSizeUnscaled;
                    float y7 = MiddleOffset.Y;
                    g.DrawLine(border, x7, y7, x6, y6);
                    g.DrawLines(border, new[] {
                        new PointF(x6 + scale * 4, y6 - scale * 4),
                        new PointF(x6, y6),
                        new PointF(x6 + scale * 4, y6 + scale * 4)
                    });
                    break;
            }
            sinkBody.Dispose();
            border.Dispose();
        }

        /// <summary>
        /// With no compartment, it returns before base.OnPaint, so Paint subscribers are not raised
        /// either.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Compartment == null)
            {
                return; //Nothing to paint. We're in a designer.
            }

            float scale = DeviceDpi / 96F;
            Graphics g = e.Graphics;
            // Draw text
            string s = Compartment.ExportedName;
            // Drops one character at a time from the name and appends "..." until the text fits
            // the body width less 4 units, which is 51 at defaults. A name that already fits is
            // drawn unchanged.
            string original = s;
            SizeF stringSize = g.MeasureString(s, Font);
            while (stringSize.Width > scale * (CompartmentSizeUnscaled - 4))
            {
                original = original[..^1];
                s = original + "...";
                stringSize = g.MeasureString(s, Font);
            }
            SolidBrush text = new(Enabled ? ForeColor : SystemColors.GrayText);
            // Centres the final, possibly shortened string on the middle, using its measured size.
            g.DrawString(s, Font, text, MiddleOffset.X - 0.5F * stringSize.Width, MiddleOffset.Y - 0.5F * stringSize.Height);
            text.Dispose();

            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Draws a dotted ring 4 units inside the body edge (diameter 47 at defaults), only
            // while focused and only when focus cues are shown.
            if (Focused && ShowFocusCues)
            {
                Pen focus = new(Color.Black)
                {
                    DashStyle = DashStyle.Dot,
                };
                g.DrawEllipse(focus,
                    MiddleOffset.X - scale * (CompartmentSizeUnscaled * 0.5F - 4),
                    MiddleOffset.Y - scale * (CompartmentSizeUnscaled * 0.5F - 4),
                    scale * (CompartmentSizeUnscaled - 8),
                    scale * (CompartmentSizeUnscaled - 8));
                focus.Dispose();
            }

            // The 2-pixel ring follows the same circle as the border drawn in OnPaintBackground,
            // so selection thickens and recolours the outline.
            if (Selected)
            {
                Pen selectionBorder = new(SelectionBorderColor, 2);
                g.DrawEllipse(selectionBorder,
                    MiddleOffset.X - scale * CompartmentSizeUnscaled * 0.5F,
                    MiddleOffset.Y - scale * CompartmentSizeUnscaled * 0.5F,
                    scale * CompartmentSizeUnscaled,
                    scale * CompartmentSizeUnscaled);
                selectionBorder.Dispose();
            }

            base.OnPaint(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate(); // To paint the focus cues
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate(); // To remove the focus cues
        }

        /// <summary>
        /// Stores the zone under the press so that OnMouseUp can require the release to be in the
        /// same zone.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseDownZone = GetZone(e.X, e.Y);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int zone = GetZone(e.X, e.Y);
            // A press and release in different zones raise nothing. The stored zone is cleared
            // only when the two match.
            if (mouseDownZone == zone)
            {
                mouseDownZone = null;
                switch (zone)
                {
                    // Raises both Click and MouseClick here, because StandardClick is off and the
                    // base class never raises them.
                    case 0:
                        OnClick(EventArgs.Empty);
                        OnMouseClick(e);
                        break;
                    case 1:
                        SinkClick?.Invoke(this, new EventArgs());
                        break;
                    case 2:
                        ArrowClick?.Invoke(this, new EventArgs());
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reports space, S, s and carriage return as input characters so they reach OnKeyPress
        /// instead of being handled as dialog keys.
        /// </summary>
        protected override bool IsInputChar(char charCode)
        {
            if (charCode == ' ' || charCode == 'S' || charCode == 's' || charCode == '\r')
            {
                return true;
            }
            else
            {
                return base.IsInputChar(charCode);
            }
        }

        /// <summary>
        /// S or s raises SinkClick, passing the KeyPressEventArgs as its event data. Space and
        /// Enter raise Click, just as a body click does. Every key is then passed on to the base
        /// handler.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == 'S' || e.KeyChar == 's')
            {
                SinkClick?.Invoke(this, e);
            }
            else if (e.KeyChar == ' ' || e.KeyChar == '\r')
            {
                OnClick(e);
            }
            base.OnKeyPress(e);
        }
    }
}
