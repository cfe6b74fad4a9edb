using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.ConfigureColumns
{
    /// <summary>
    /// The Configure Columns dialog helper methods.
    /// </summary>
    internal static class Helper
    {
        #region Methods

        /// <summary>
        /// Determines whether it's possible to move one or several list items
        /// down one position.
        /// </summary>
        /// <param name="list">The list.</param>
        internal static bool CanMoveDown(ListView list)
        {
            if (list == null)
            {
                return false;
            }

            // SelectedIndices is a non-generic collection, so OfType<int> converts it to ints; the
            // checks below treat the first element as the lowest index and the last as the
            // highest.
            int[] selected = list.SelectedIndices.OfType<int>().ToArray();

            if (selected.Length < 1)
            {
                return false;
            }

            // Only the bottom-most selected item matters: if it is not on the last row, every
            // selected item can shift down by one.
            if (selected.Last() < list.Items.Count - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether it's possible to move one or several list items
        /// up one position.
        /// </summary>
        /// <param name="list">The list.</param>
        internal static bool CanMoveUp(ListView list)
        {
            if (list == null)
            {
                return false;
            }

            int[] selected = list.SelectedIndices.OfType<int>().ToArray();

            if (selected.Length < 1)
            {
                return false;
            }

            // Moving up is possible only when the top-most selected item is not already on row 0.
            if (selected[0] > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the list items down one position.
        /// </summary>
        /// <param name="list">The list.</param>
        internal static void MoveDown(ListViewEx list)
        {
            if (!CanMoveDown(list))
            {
                return;
            }

            // Layout and redraw are paused for the whole batch so the list repaints once instead
            // of after every remove and insert.
            list.SuspendLayout();
            list.BeginUpdate();

            int[] indeces = list.SelectedIndices.OfType<int>().ToArray();

            // Walking from the highest index down keeps each item from landing on a selected
            // neighbour not yet moved; with rows 2 and 3 selected, row 3 goes to 4 first and then
            // row 2 goes to 3.
            for (int i = indeces.Length - 1; i >= 0; i--)
            {
                int index = indeces[i];

                ListViewItem item = list.Items[index];
                // Remove and re-insert keeps the same item object, and the checks below rely on
                // the moved items still being selected afterwards.
                list.Items.RemoveAt(index);
                list.Items.Insert(index + 1, item);
            }

            // The list is read again after the move so that the lowest moved item is the one
            // scrolled into view.
            list.EnsureVisible(list.SelectedIndices.OfType<int>().Last());

            list.EndUpdate();
            list.ResumeLayout(true);
        }

        /// <summary>
        /// Moves the list items up one position.
        /// </summary>
        /// <param name="list">The list.</param>
        internal static void MoveUp(ListViewEx list)
        {
            if (!CanMoveUp(list))
            {
                return;
            }

            list.SuspendLayout();
            list.BeginUpdate();

            int[] indeces = list.SelectedIndices.OfType<int>().ToArray();

            // Ascending order is the mirror of MoveDown: the top row moves first, so with rows 1
            // and 2 selected, row 1 goes to 0 and then row 2 goes to 1.
            foreach (int index in indeces)
            {
                ListViewItem item = list.Items[index];
                list.Items.RemoveAt(index);
                list.Items.Insert(index - 1, item);
            }

            list.EnsureVisible(list.SelectedIndices[0]);

            list.EndUpdate();
            list.ResumeLayout(true);
        }

        #endregion
    }
}
