using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>The colour-column cell of a person's row in a <see cref="ColorCodingListView"/>.</summary>
    public class PersonColorSubItem : ListViewItem.ListViewSubItem
    {
        /// <summary>Creates the cell of the person with id <paramref name="personId"/>.</summary>
        public PersonColorSubItem(int personId)
        {
            PersonId = personId;
        }

        /// <summary>The person's id.</summary>
        public int PersonId { get; }

        /// <summary>The person's colour codes, drawn as swatches (null or empty: none).</summary>
        public List<Color> PersonColors { get; set; }
    }
}
