/*
 * List view whose rows sort by the text of a column: a click on a column header sorts by that
 * column, and a second click on the same column reverses the order.
 */
using System.Collections;
using System.Windows.Forms;

namespace Common
{
    internal class SortableListView : ListView
    {
        private int m_sortColumn = -1;
        private bool m_ascending;

        internal void SortByColumn(int column)
        {
            SetSorter(column, true);
        }

        internal void AdjustColumnSizes()
        {
            foreach (ColumnHeader column in Columns)
            {
                column.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            SetSorter(e.Column, e.Column != m_sortColumn || !m_ascending);
        }

        private void SetSorter(int column, bool ascending)
        {
            m_sortColumn = column;
            m_ascending = ascending;
            ListViewItemSorter = new ItemComparer(column, ascending);
        }

        private class ItemComparer : IComparer
        {
            private int m_column;
            private int m_direction;

            internal ItemComparer(int column, bool ascending)
            {
                m_column = column;
                m_direction = ascending ? 1 : -1;
            }

            public int Compare(object x, object y)
            {
                return m_direction * string.Compare(((ListViewItem)x).SubItems[m_column].Text, ((ListViewItem)y).SubItems[m_column].Text);
            }
        }
    }
}
