/*
 * A ListView that sorts by the clicked column. A second click on the same column reverses the
 * order, and a click on a new column sorts ascending. Its comparer keeps File items apart from the
 * other item types.
 */
using System;
using System.Windows.Forms;
using GarleTra.Interfaces;
using GarleTra.Interfaces.ClassExports;

namespace GarleTra.HEKPlus
{
	public class ListViewEx : ListView
	{
		public int SelectedColumnIndex;
		private bool reverseSort;

		public ListViewEx()
		{
			reverseSort = false;
			SelectedColumnIndex = 0;
			ListViewItemSorter = new ListViewItemComparer(0,false);
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick (e);
			SortEx(e.Column);
		}


		public void SortEx(int i)
		{
			if (i == this.SelectedColumnIndex)
			{
				// For example, clicking column 2 twice sorts it descending, and a third click
				// sorts it ascending again.
				reverseSort = !(reverseSort);
			}
			else
			{
				reverseSort = false;
			}

			this.SelectedColumnIndex = i;
			sortExplorerListView(i, reverseSort);
		}

		private void sortExplorerListView(int col, bool rev)
		{
			// Assigning a new sorter makes the ListView sort its items again.
			this.ListViewItemSorter = new ListViewItemComparer(col, rev);
		}

		public class ListViewItemComparer : System.Collections.IComparer
		{
			private int col;
			private bool rev;

			public ListViewItemComparer()
			{
				col = 0;
			}
			public ListViewItemComparer(int column)
			{
				col = column;
			}

			public ListViewItemComparer(int column, bool reverse)
			{
				col = column;
				rev = reverse;
			}
			public int Compare(object x, object y)
			{
				// In reverse mode the arguments are swapped, so the grouping flips as well:
				// non-File items come first when ascending and File items come first when
				// descending. Every item must be a ListViewItemEx, or the cast throws.
				ListViewItemEx xx = (ListViewItemEx)(rev ? y : x);
				ListViewItemEx yy = (ListViewItemEx)(rev ? x : y);

				if (xx.Type != yy.Type)
				{
					if (xx.Type == ListViewItemExType.File)
					{
						return 1;
					}
					else
					{
						return -1;
					}
				}

				// This is a culture-sensitive text comparison, and the column index must exist on
				// both items.
				return String.Compare(xx.SubItems[col].Text, yy.SubItems[col].Text);
			}

		}
	}
}
