/*
 * Describes a panel holding data tab pages, exposed as a read-only list, that callers can add,
 * insert at an index, remove or clear.
 */
using Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;

using TabPage = System.Windows.Forms.TabPage;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public interface IDataPanel
    {
        IReadOnlyList<TabPage> DataTabPages { get; }
        void AddTabPage(TabPage tabPage);
        void InsertTabPage(int index, TabPage tabPage);
        void RemoveTabPage(TabPage tabPage);
        void ClearTabPages();
    }
}
