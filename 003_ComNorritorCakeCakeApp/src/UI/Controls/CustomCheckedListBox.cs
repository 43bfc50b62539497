/*
 * Extends the checked list box with per-index state: items in DisabledIndices show a greyed
 * checkbox and cannot change state, and items in DataMissingIndices draw their text in dark grey.
 * DisableIfTooManyChecked enforces MaxCheckedItems by disabling every unchecked item once the
 * limit is reached, and it is not run automatically when checks change. OnDrawItem replaces the
 * item drawing to show these states, and SetHorizontalScrollbarVisibility sets the scroll extent
 * from the widest item text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    public class CustomCheckedListBox : CheckedListBox
    {
        public CustomCheckedListBox()
        {
            MaxCheckedItems = Int32.MaxValue;
            DisabledIndices = new List<int>();
            DataMissingIndices = new List<int>();
            DoubleBuffered = true;
        }

        /// <summary>
        /// Starts at Int32.MaxValue, so no limit applies until it is set. Only
        /// DisableIfTooManyChecked reads it.
        /// </summary>
        public int MaxCheckedItems { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<int> DisabledIndices { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<int> DataMissingIndices { get; set; }

        public void SetHorizontalScrollbarVisibility()
        {
            //Calculates whether to show horizontal scroll. Creating using this in the constructor will cause False
            var graphics = CreateGraphics();
            // Takes the widest item text in pixels (0 for an empty list) and adds room for the
            // vertical scroll bar and a check glyph. Every item must be a string, or the cast
            // throws.
            int maxLength = Items.Cast<string>().Select(x => (int)graphics.MeasureString(x, this.Font).Width).DefaultIfEmpty(0).Max()
                + SystemInformation.VerticalScrollBarWidth
                + SystemInformation.MenuCheckSize.Width;
            if (maxLength > Width)
            {
                HorizontalScrollbar = true;
                HorizontalExtent = maxLength;
            }
            else
            {
                HorizontalScrollbar = false;
            }
        }


        /// <summary>
        /// Draws each item without calling the base: the background, then a checkbox glyph centred
        /// vertically and inset by the same padding, then the text to the right of a square slot as
        /// wide as the row height. An indeterminate item draws as checked, because GetItemChecked
        /// is true for it.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            Graphics g = e.Graphics;
            Size checkSize = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal); //other 2 states are the same size
            int padding = (e.Bounds.Height - checkSize.Height) / 2;

            // Skips the glyph and text when the list is empty, because there is then no item at
            // e.Index to read.
            if (Items.Count > 0)
            {
                if (DisabledIndices.Contains(e.Index))
                {
                    CheckBoxRenderer.DrawCheckBox(g, new Point(e.Bounds.Left + padding, e.Bounds.Top + padding), GetItemChecked(e.Index) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(g, new Point(e.Bounds.Left + padding, e.Bounds.Top + padding), GetItemChecked(e.Index) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                }
                using (var textBrush = new SolidBrush(DataMissingIndices.Contains(e.Index) ? Color.DarkGray : e.ForeColor))
                {
                    g.DrawString(Items[e.Index].ToString(), e.Font, textBrush, new Rectangle(e.Bounds.Left + e.Bounds.Height, e.Bounds.Top, e.Bounds.Width - e.Bounds.Height, e.Bounds.Height), StringFormat.GenericDefault);
                }
            }
        }

        /// <summary>
        /// For a disabled index, the new value is reset to the current one before the base raises
        /// ItemCheck. Subscribers therefore see no change, and the box stays as it was.
        /// </summary>
        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            if (DisabledIndices.Contains(ice.Index))
            {
                ice.NewValue = ice.CurrentValue;
            }
            base.OnItemCheck(ice);
            Invalidate();
        }

        /// <summary>
        /// At or above the limit, each unchecked index is added, and repeat calls can add the same
        /// index again, which Contains ignores. Below the limit, the whole list is cleared,
        /// including indices added by other code. Example: with a limit of 2, five items and items
        /// 0 and 3 checked, items 1, 2 and 4 become disabled.
        /// </summary>
        public void DisableIfTooManyChecked()
        {
            //Gets the current state of the CheckedIndices. 
            if (CheckedIndices.Count >= MaxCheckedItems)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (!CheckedIndices.Cast<int>().Contains(i))
                        DisabledIndices.Add(i);
                }
            }
            else
            {
                DisabledIndices.Clear();
            }
        }
    }
}
