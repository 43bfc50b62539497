namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    using Com.Norritor.Cake.CakeApp.DataBinding;
    using Com.Norritor.Cake.CakeApp.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Custom TabControl to facilitate a opaque background when showing dropdowns.
    /// Also supports labels on the bottom of the control.
    /// </summary>
    public class CustomTabControl : TabControl, IDataPanel
    {
        private readonly object lockObject = new object();

        private readonly IDictionary<int, Rectangle> tabTitles = new Dictionary<int, Rectangle>();
        private TextBox tabLabelTextBox;
        private volatile Queue<Action> updateSize = new Queue<Action>();
        private Action releaseFocus;

        // Queue for holding event handling tasks that should run on the UI thread
        // Some items on the queue don't directly touch the UI thread, but are routed
        // through here to prevent UI lockups.
        // Note that it is necessary to iterate over the queue in the UI thread
        // on OnPaint.

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomTabControl"/> class.
        /// </summary>
        public CustomTabControl()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

            this.MouseDoubleClick += this.CustomTabControl_MouseDoubleClick;

            this.GotFocus += this.CustomTabControl_GotFocus;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The edit box is disposed after the base control. It is owned here because it is
            // parented by handle, not added to Controls.
            base.Dispose(disposing);

            if (disposing)
            {
                this.tabLabelTextBox?.Dispose();
            }
        }

        /// <inheritdoc/>
        protected override void WndProc(ref Message m)
        {
            // The scroll message is handled normally first. Focus then goes back to the selected
            // page; this throws if no tab is selected.
            base.WndProc(ref m);

            // Passing the horizontal scroll events on to the selected tab
            const int WM_HSCROLL = 0x0114;
            if (m.Msg == WM_HSCROLL)
            {
                this.SelectedTab.Focus();
            }
        }

        /// <summary>
        /// Gets or Sets the length of the text box in the tab
        /// </summary>
        public int? TextBoxMaxLength { get; set; }

        /// <summary>
        /// Sets off the editing process of the name of the dataset on the tab.
        /// </summary>
        /// <param name="tab">Current tab.</param>
        public void BeginEditingDataSetName(TabPage tab)
        {
            // The edit box is put over the tab with Win32 SetParent, so off Windows the inline
            // rename is skipped.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            this.tabLabelTextBox = new TextBox { Text = tab.Text, Font = tab.Font, };
            if (this.TextBoxMaxLength != null)
            {
                // Without a configured length, the text box keeps its own default maximum.
                this.tabLabelTextBox.MaxLength = this.TextBoxMaxLength.Value;
            }

            // Treating the texbox as a child of the tab
            NativeMethods.SetParent(this.tabLabelTextBox.Handle, this.Handle);

            int index = this.TabPages.IndexOf(tab);

            // Styling it to match the tab
            this.tabLabelTextBox.BorderStyle = BorderStyle.None;
            // Throws if this tab index has not been painted yet, because the rectangle comes only
            // from the map that PaintTab fills.
            AdjustEditBoxMetrics(this.tabTitles[index], tab, this.tabLabelTextBox);
            this.tabLabelTextBox.BackColor = tab.BackColor;
            this.tabLabelTextBox.ForeColor = GetTextColor(tab);
            this.tabLabelTextBox.TextAlign = HorizontalAlignment.Center;

            // Keeps the box sized to the tab as its text changes. The handler is removed again in
            // Value_LostFocus, so a closed editor no longer reacts to tab text.
            EventHandler sizeHandler = (obj, sizeEventArgs) => this.Tab_TextChanged(tab, this.tabLabelTextBox, index);

            // Adding handle events
            this.tabLabelTextBox.LostFocus += (a, __) =>
            {
                Value_LostFocus(tab, this.tabLabelTextBox, sizeHandler);
            };

            // Closes the editor when the control itself gets focus, for example after Enter moves
            // focus to the tab. It is cleared after one call in CustomTabControl_GotFocus.
            this.releaseFocus = () =>
            {
                Value_LostFocus(tab, this.tabLabelTextBox, sizeHandler);
            };

            this.tabLabelTextBox.KeyPress += (a, key) =>
            {
                Value_KeyPress(tab, key);
            };
            this.tabLabelTextBox.TextChanged += (a, __) =>
            {
                this.Value_TextChanged(tab, this.tabLabelTextBox, index);
            };
            tab.TextChanged += sizeHandler;

            // Show box and load focus
            this.tabLabelTextBox.Visible = true;
            this.tabLabelTextBox.Focus();
            this.tabLabelTextBox.SelectAll();
        }

        /// <summary>
        /// Fired by the OS when the tab control receives focus.
        /// </summary>
        private void CustomTabControl_GotFocus(object sender, EventArgs e)
        {
            lock (this.lockObject)
            {
                // Runs the release at most once per edit, then forgets it.
                if (this.releaseFocus is not null)
                {
                    this.releaseFocus();
                    this.releaseFocus = null;
                }
            }
        }

        private void CustomTabControl_MouseDoubleClick(object sender, MouseEventArgs eventArgs)
        {
            lock (this.lockObject)
            {
                // Looks up keys 0 to Count-1 by position. This relies on PaintTab having filled
                // the map with the indexes of all tabs.
                for (var index = 0; index < this.tabTitles.Keys.Count; index++)
                {
                    if (this.tabTitles[index].Contains(eventArgs.Location))
                    {
                        var tab = this.TabPages[index];
                        this.BeginEditingDataSetName(tab);
                    }
                }
            }
        }

        private static void AdjustEditBoxMetrics(Rectangle rect, TabPage tab, TextBox value)
        {
            // Shrinks the tab rectangle by the 3D border on each side and by the tab margin. For
            // example, a 100x24 rectangle with a 2x2 border and a margin of 3 on every side gives
            // a 90x14 box.
            value.Size =
                new Size(
                    rect.Size.Width - (2 * SystemInformation.Border3DSize.Width) - tab.Margin.Horizontal,
                    rect.Size.Height - (2 * SystemInformation.Border3DSize.Height) - tab.Margin.Vertical);

            // Offsets the box by the same border and margin, then moves it up one pixel. With the
            // numbers above, a rectangle at (10, 0) places the box at (15, 4).
            value.Location =
                new Point(
                    rect.Location.X + SystemInformation.Border3DSize.Width + tab.Margin.Left,
                    rect.Location.Y + SystemInformation.Border3DSize.Height + tab.Margin.Top - 1);

            value.Tag = value.Location.X;
        }

        private void Value_TextChanged(TabPage tab, TextBox value, int index)
        {
            // To ensure that no matter what happens it changes trough data binding as well,
            // it's necessary to replicate the text changing in the tab
            var text = string.IsNullOrWhiteSpace(value.Text) ? string.Empty : value.Text;
            tab.Text = text;
            // Uses the index captured when editing began. If the tab moves during the edit, this
            // still names the old position.
            this.UpdateName?.Invoke(text, index);
        }

        // This setter's meant to over ride the binding delegate
        // that's set with aob.bind(string, object, string)
        // to allow sets from the UI thread avoid reentrancy issues
        // on naming the tab

        public void SetUpdateDataSetBinding(Action<string, int> updater)
        {
            this.UpdateName = updater;
        }

        private void Tab_TextChanged(TabPage tab, TextBox textBox, int index)
        {

            this.updateSize.Enqueue(() =>
            {
                var rect = this.GetTabRect(index);
                rect = this.CalculateAlignment(index, rect);

                if (string.IsNullOrWhiteSpace(tab.Text))
                {
                    // An empty title gets a fixed width of 44 before the border and margin are
                    // removed, so the box stays clickable and visible.
                    textBox.Width = 44 - (2 * SystemInformation.Border3DSize.Width) - tab.Margin.Horizontal;
                }
                else
                {
                    textBox.Width = rect.Size.Width - (2 * SystemInformation.Border3DSize.Width) - tab.Margin.Horizontal;
                }

                // Uses the same horizontal offset as AdjustEditBoxMetrics. Only the width and left
                // edge follow the tab; the height and top stay as first set.
                textBox.Left = rect.Location.X + SystemInformation.Border3DSize.Width + tab.Margin.Left;

                textBox.Refresh();
            });
        }

        // calling focus on the parent will remove focus from the edit box, which
        // in turn will launch the updateSize (this.Tab_TextChanged) again 
        // unable to call focus normally since the tab's being reordered in the list
        // net result, simplest to just lost the control instead of trying to focus the parent tab

        private static void Value_KeyPress(TabPage tab, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                // Suppresses the Enter character so it is not inserted into the name. Moving focus
                // to the tab then triggers LostFocus, which ends the edit.
                e.Handled = true;
                tab.Focus();
            }
        }

        private static void Value_LostFocus(TabPage tab, TextBox textBox, EventHandler sizeHandler)
        {
            // Hides the box before disposing it, then detaches the resize handler so later tab
            // text changes do not touch the disposed box.
            textBox.Visible = false;
            textBox.Dispose();
            tab.TextChanged -= sizeHandler;
        }

        /// <inheritdoc/>
        protected override void OnPaintBackground(PaintEventArgs pEvent)
        {
            this.PaintTransparentBackground(pEvent.Graphics, pEvent.ClipRectangle);
        }

        /// <summary>
        /// Paints transparent background.
        /// </summary>
        /// <param name="graphics">Drawing surface.</param>
        /// <param name="clipRect">Clipping region for content.</param>
        protected void PaintTransparentBackground(Graphics graphics, Rectangle clipRect)
        {
            graphics.Clear(Color.Transparent);

            if (this.Parent != null)
            {
                // Moves the clip into the parent's coordinates, because the parent paints itself
                // in its own space.
                clipRect.Offset(this.Location);
                PaintEventArgs myE = new PaintEventArgs(graphics, clipRect);

                GraphicsState state = graphics.Save();
                graphics.SmoothingMode = SmoothingMode.HighSpeed;

                try
                {
                    // Shifts drawing by minus this control's location so the parent's pixels land
                    // under this control. The saved state is restored in the finally block even if
                    // the parent's paint throws.
                    graphics.TranslateTransform(-this.Location.X, -this.Location.Y);

                    this.InvokePaintBackground(this.Parent, myE);
                    this.InvokePaint(this.Parent, myE);
                }
                finally
                {
                    graphics.Restore(state);
                    // Moves the clip back to this control's coordinates.
                    clipRect.Offset(-this.Location.X, -this.Location.Y);
                    myE.Dispose();
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnPaint(PaintEventArgs pEvent)
        {
            base.OnPaint(pEvent);

            // There's stuff in the queue that's waiting to be dispatched
            // and this is the only thread that can access it / the UI
            while (this.updateSize.Count > 0)
            {
                // Runs the text-box resizes queued by Tab_TextChanged. They wait for a paint so
                // the tab rectangles reflect the new title. The queue is drained on the thread
                // that paints, so each resize touches the text box from the UI thread.
                this.updateSize.Dequeue()();
            }

            if (pEvent.ClipRectangle.Y != 0)
            {
                // Pushing a new paint event through to work around an issue after the
                // control is undocked from a floating window and then docked back into
                // the anchored window.  The re-docking doesn't properly tell the tab
                // control to redraw itself, but it's only happening for the y being at
                // zero (something isn't getting offset correctly, or the OS is sending
                // a bad initial clip rectangle).  In that case, forcing a new paint event
                // will correct it.
                Invalidate();
            }

            Graphics graphics = pEvent.Graphics;

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // Unselected tabs are drawn from last to first, then the page border, then the
            // selected tab. This order keeps the selected tab, which CalculateAlignment enlarges,
            // drawn over its neighbours and over the border.
            for (int index = this.TabCount - 1; index >= 0; index--)
            {
                if (index != this.SelectedIndex)
                {
                    this.PaintTab(graphics, index);
                }
            }

            if (this.TabCount > 0)
            {
                Rectangle rect = this.TabPages[this.SelectedIndex >= 0 ? this.SelectedIndex : 0].Bounds;
                rect.Inflate(4, 4);
                ControlPaint.DrawBorder3D(graphics, rect, Border3DStyle.Raised, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom | Border3DSide.Middle);
            }

            if (this.SelectedIndex >= 0)
            {
                this.PaintTab(graphics, this.SelectedIndex);
            }
        }

        private void PaintTab(Graphics graphics, int index)
        {
            var rect = this.GetTabRect(index);
            // Every page must be a DataTabPage, because the tab colour comes from that type. Any
            // other page makes this cast throw.
            var tab = (DataTabPage)this.TabPages[index];

            rect = this.CalculateAlignment(index, rect);

            // The fill is made one pixel larger all round so it also covers the border lines drawn
            // below.
            rect.Inflate(1, 1);
            using var brush = new SolidBrush(tab.TabColor);
            graphics.FillRectangle(brush, rect);
            rect.Inflate(-1, -1);

            using var lightPen = new Pen(SystemColors.ControlLight);
            using var lightLightPen = new Pen(SystemColors.ControlLightLight);
            using var darkPen = new Pen(SystemColors.ControlDark);
            using var darkDarkPen = new Pen(SystemColors.ControlDarkDark);
            if (this.Alignment != TabAlignment.Right)
            {
                graphics.DrawLine(lightPen, rect.Left + 1, rect.Top, rect.Left + 1, rect.Bottom - 2);
                graphics.DrawLine(lightLightPen, rect.Left, rect.Top, rect.Left, rect.Bottom - 2);
            }

            if (this.Alignment != TabAlignment.Left)
            {
                graphics.DrawLine(darkPen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 2);
                graphics.DrawLine(darkDarkPen, rect.Right, rect.Top, rect.Right, rect.Bottom - 2);
            }

            if (this.Alignment != TabAlignment.Bottom)
            {
                graphics.DrawLine(lightPen, rect.Left, rect.Top + 1, rect.Right - 1, rect.Top + 1);
                graphics.DrawLine(lightLightPen, rect.Left + 1, rect.Top, rect.Right - 2, rect.Top);
            }

            if (this.Alignment != TabAlignment.Top)
            {
                graphics.DrawLine(darkPen, rect.Left, rect.Bottom - 2, rect.Right - 1, rect.Bottom - 2);
                graphics.DrawLine(darkDarkPen, rect.Left + 1, rect.Bottom - 1, rect.Right - 2, rect.Bottom - 1);
            }

            TextRenderer.DrawText(graphics, tab.Text, this.Font, rect, GetTextColor(tab), TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);

            // Records where each tab title was drawn. The double-click hit test and
            // BeginEditingDataSetName read these rectangles, so a tab can only be edited after it
            // has been painted at least once.
            lock (this.lockObject)
            {
                if (this.tabTitles.ContainsKey(index))
                {
                    this.tabTitles[index] = rect;
                }
                else
                {
                    this.tabTitles.Add(index, rect);
                }
            }

            if (this.ShowFocusCues && this.Focused && index == this.SelectedIndex)
            {
                // The focus rectangle sits two pixels inside the tab edge, clear of the bevel
                // lines.
                rect.Inflate(-2, -2);
                ControlPaint.DrawFocusRectangle(graphics, rect);
            }
        }

        private Rectangle CalculateAlignment(int index, Rectangle rect)
        {
            // Selected tab
            if (index == this.SelectedIndex)
            {
                // The selected tab grows by one pixel on each side and is pushed one pixel
                // outward, toward the side the tabs are on.
                rect.Inflate(1, 1);
                switch (this.Alignment)
                {
                    case TabAlignment.Top:
                        rect.Offset(0, -1);
                        break;
                    case TabAlignment.Bottom:
                        rect.Offset(0, 1);
                        break;
                    case TabAlignment.Left:
                        rect.Offset(-1, 0);
                        break;
                    case TabAlignment.Right:
                        rect.Offset(1, 0);
                        break;
                    default:
                        break;
                }

                // The first tab, when selected, keeps its left edge and gains two pixels on the
                // right. For example, X=9, W=52 becomes X=9, W=54.
                if (index == 0)
                {
                    rect.Inflate(1, 0);
                    rect.Offset(1, 0);
                }
            }

            return rect;
        }

        private static Color GetTextColor(TabPage tab)
        {
            if (!tab.Enabled)
            {
                return SystemColors.GrayText;
            }

            return SystemColors.ControlText;
        }

        // http://support.microsoft.com/kb/814631

        /// <inheritdoc/>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Applies the font-based tab height once the handle exists, not only when the font
            // later changes.
            this.OnFontChanged(EventArgs.Empty);
        }

        /// <inheritdoc/>
        protected override void OnFontChanged(EventArgs eventArgs)
        {
            base.OnFontChanged(eventArgs);

            // Adjusting the height of the tab based on the font
            Message msg1 = new Message()
            {
                Msg = 0x30,
                HWnd = this.Handle,
                WParam = this.Font.ToHfont(),
                LParam = new IntPtr(-1),
            };

            this.WndProc(ref msg1);

            Message msg2 = new Message()
            {
                Msg = 0x1D,
                HWnd = this.Handle,
                WParam = IntPtr.Zero,
                LParam = IntPtr.Zero,
            };

            this.WndProc(ref msg2);

            this.UpdateStyles();
            // Width 0 leaves tab widths to the text. The height is the font height plus 6 pixels;
            // for a 15-pixel font that is 21.
            this.ItemSize = new Size(0, this.Font.Height + 6);
        }

        /// <summary>
        /// Gets or sets update name.
        /// </summary>
        public Action<string, int> UpdateName { get; set; }

        /// <inheritdoc/>
        public IReadOnlyList<TabPage> DataTabPages => this.TabPages.OfType<TabPage>().ToList().AsReadOnly();

        /// <inheritdoc/>
        public void AddTabPage(TabPage tabPage)
        {
            this.TabPages.Add(tabPage);
        }

        /// <inheritdoc/>
        public void InsertTabPage(int index, TabPage tabPage)
        {
            this.TabPages.Insert(index, tabPage);
        }

        /// <inheritdoc/>
        public void RemoveTabPage(TabPage tabPage)
        {
            // Tab indexes shift when a page is removed, so the stored title rectangles are dropped
            // and the next paint rebuilds them.
            tabTitles.Clear();
            this.TabPages.Remove(tabPage);
        }

        /// <inheritdoc/>
        public void ClearTabPages()
        {
            // Clears the stored title rectangles along with the pages so no stale index stays
            // hit-testable.
            tabTitles.Clear();
            this.TabPages.Clear();
        }
    }
}
