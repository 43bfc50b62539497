using System;
using System.Collections.Generic;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    /// <summary>
    /// Orders data groups by their display name.
    /// </summary>
    public class DataGroupComparer : IComparer<DataGroup>
    {
        public int Compare(DataGroup? x, DataGroup? y) =>
            string.Compare(x?.DisplayName, y?.DisplayName, StringComparison.CurrentCulture);
    }
}
