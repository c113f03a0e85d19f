using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Shared;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;


namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Sort <see cref="IFact"/> in specified <see cref="ListViewItem"/>
    /// </summary>
    public class LinkFactListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Date comparer.
        /// </summary>
        private readonly IComparer<IFact> _dateComparer = new FactDateComparer();

        /// <summary>
        /// Compare <see cref="IFact"/> data of <see cref="ListViewItem"/>'s.
        /// </summary>
        /// <param name="x">First <see cref="ListViewItem"/>.</param>
        /// <param name="y">Second <see cref="ListViewItem"/>.</param>
        /// <returns>Integer, that represents result of comparing.</returns>
        public int Compare(object x, object y)
        {
            // Every item's Tag must be an EventArgs<IFact>; a tag of another type throws here.
            var xRow = (EventArgs<IFact>)((ListViewItem)x).Tag;
            var yRow = (EventArgs<IFact>)((ListViewItem)y).Tag;

            // An item without a tag compares equal to any other. Otherwise items are ordered by
            // fact date only, whichever column was clicked.
            if (xRow == null || yRow == null)
                return 0;
            
            return _dateComparer.Compare(xRow.Data, yRow.Data);
        }
    }
}
