// Stands in for the maker's library Allador.Windows.Controls, which cannot be had: written from
// what Allador.Windows.Controls.Db calls.
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Allador.Windows.Controls
{
	#region public class CListView : ListView

	/// <summary>
	/// Details list that sorts by a clicked column (each header's Tag holds its column's Type),
	/// groups rows by a column's text and draws images in sub-item cells.
	/// </summary>
	public class CListView : ListView
	{
		private bool m_bEnableSorting;
		private int m_nSortColumn;
		private SortOrder m_SortOrder = SortOrder.Ascending;
		private int m_nGroupByColumn = -1;

		#region properties

		/// <summary>
		/// On, a click on a column header sorts by it and a second click reverses.
		/// </summary>
		public bool EnableSorting
		{
			get { return m_bEnableSorting; }
			set
			{
				m_bEnableSorting = value;
				ListViewItemSorter = value ? new CItemComparer( this ) : null;
			}
		}

		/// <summary>
		/// The column that rows are grouped by, -1 for none.
		/// </summary>
		public int GroupByColumn
		{
			get { return m_nGroupByColumn; }
		}
		#endregion properties

		public CListView()
		{
			View = View.Details;
			OwnerDraw = true;
		}

		/// <summary>
		/// One group per distinct text in that column.
		/// </summary>
		public void GroupBy( int nColumn )
		{
			m_nGroupByColumn = nColumn;
			Groups.Clear();

			foreach( ListViewItem item in Items )
			{
				string sText = item.SubItems[nColumn].Text;
				ListViewGroup group = Groups[sText] ?? Groups.Add( sText, sText );

				group.Items.Add( item );
			}
			ShowGroups = true;
		}

		/// <summary>
		/// Shows SmallImageList's image in the cell after nColumn, the image column's own cell.
		/// </summary>
		public void SetSubItemImage( ListViewItem item, int nColumn, int nImageIndex )
		{
			item.SubItems[nColumn + 1].Tag = nImageIndex;
			Invalidate();
		}

		/// <summary>
		/// Marks the sort column's header with the sort direction; nothing while sorting is off.
		/// </summary>
		public void SetColumnImage()
		{
			foreach( ColumnHeader header in Columns )
			{
				header.ImageKey = ( m_bEnableSorting && header.Index == m_nSortColumn ) ? m_SortOrder.ToString() : string.Empty;
			}
			Invalidate();
		}

		protected override void OnColumnClick( ColumnClickEventArgs e )
		{
			base.OnColumnClick( e );

			if( m_bEnableSorting )
			{
				bool bReverse = e.Column == m_nSortColumn && m_SortOrder == SortOrder.Ascending;

				m_nSortColumn = e.Column;
				m_SortOrder = bReverse ? SortOrder.Descending : SortOrder.Ascending;
				Sort();
				SetColumnImage();
			}
		}

		protected override void OnDrawColumnHeader( DrawListViewColumnHeaderEventArgs e )
		{
			e.DrawBackground();
			e.DrawText();

			if( e.Header.ImageKey != string.Empty )
			{
				// A small triangle at the header's right edge: up ascending, down descending.
				int nX = e.Bounds.Right - 12;
				int nY = e.Bounds.Top + e.Bounds.Height / 2;
				Point[] points = ( m_SortOrder == SortOrder.Ascending ) ?
					new Point[] { new Point( nX, nY + 2 ), new Point( nX + 8, nY + 2 ), new Point( nX + 4, nY - 2 ) } :
					new Point[] { new Point( nX, nY - 2 ), new Point( nX + 8, nY - 2 ), new Point( nX + 4, nY + 2 ) };
				e.Graphics.FillPolygon( SystemBrushes.ControlText, points );
			}
		}

		protected override void OnDrawItem( DrawListViewItemEventArgs e )
		{
			e.DrawDefault = View != View.Details;
		}

		protected override void OnDrawSubItem( DrawListViewSubItemEventArgs e )
		{
			if( e.SubItem.Tag is int && SmallImageList != null )
			{
				e.DrawBackground();
				e.Graphics.DrawImage( SmallImageList.Images[(int) e.SubItem.Tag], e.Bounds.Location );
			}
			else
			{
				e.DrawDefault = true;
			}
		}

		#region private class CItemComparer : IComparer

		/// <summary>
		/// Compares the sort column's texts as its header's Type: numbers and dates as such.
		/// </summary>
		private class CItemComparer : IComparer
		{
			private CListView m_ListView;

			public CItemComparer( CListView listView )
			{
				m_ListView = listView;
			}

			public int Compare( object x, object y )
			{
				int nColumn = m_ListView.m_nSortColumn;
				string sX = ( (ListViewItem) x ).SubItems[nColumn].Text;
				string sY = ( (ListViewItem) y ).SubItems[nColumn].Text;
				Type columnType = ( nColumn < m_ListView.Columns.Count ) ? m_ListView.Columns[nColumn].Tag as Type : null;
				int nResult;

				try
				{
					IComparable valueX = (IComparable) Convert.ChangeType( sX, columnType, CultureInfo.CurrentCulture );
					nResult = valueX.CompareTo( Convert.ChangeType( sY, columnType, CultureInfo.CurrentCulture ) );
				}
				catch( Exception )
				{
					nResult = string.Compare( sX, sY, StringComparison.CurrentCulture );
				}

				return ( m_ListView.m_SortOrder == SortOrder.Descending ) ? -nResult : nResult;
			}
		}
		#endregion CItemComparer
	}
	#endregion CListView
}
