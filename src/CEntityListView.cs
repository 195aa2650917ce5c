using System;
using System.Collections.Generic;

using Allador.Windows.Controls;

using Allador.Data.Common;
using Allador.Data.Common.Entities;

using System.Windows.Forms;

namespace Allador.Windows.Controls.Db
{
	#region public class CEntityListView : CListView
	/// <summary>
	/// Each item's Tag holds its entity, and SelectedEntities and CheckedEntities cast Tag back.
	/// Items must therefore come from FillData or AppendRow.
	/// </summary>
	public class CEntityListView : CListView
	{
		private CColumnDescriptor[] m_columnDescriptors;
		private Type m_entityType;

		private System.ComponentModel.IContainer components;

		#region properties

		public Type EntityType
		{
			get
			{
				return m_entityType;
			}

			set
			{
				m_entityType = value;
			}
		}
		#endregion properties

		public CEntityListView()
			: base()
		{
			InitializeComponent();
		}

		public void InitListViewColumns( CColumnDescriptor[] columnDescriptors )
		{
			Columns.Clear();
			// Key descriptors get no header but are kept here, so rows still hold a sub-item for
			// them. A sub-item's index equals its descriptor index, not its header index.
			m_columnDescriptors = columnDescriptors;

			foreach( CColumnDescriptor descriptor in columnDescriptors )
			{
				// Rows are grouped by the descriptor whose flag is set.
				if( descriptor is CColumnDescriptorEx && ( (CColumnDescriptorEx) descriptor ).GroupByColumn )
				{
					GroupBy( Array.IndexOf( columnDescriptors, descriptor ) );
				}

				if( !descriptor.IsKey )
				{
					ColumnHeader columnHeader = new ColumnHeader();

					// Update column heading
					columnHeader.Text = descriptor.ColumnHeading;

					// Keep raw info about column type
					columnHeader.Tag = descriptor.ColumnType;

					// Set column alignment
					columnHeader.TextAlign = descriptor.ColumnAlignment;

					// A zero or negative width keeps the ColumnHeader default.
					if( descriptor.InitialWidth > 0 )
					{
						columnHeader.Width = descriptor.InitialWidth;
					}

					Columns.Add( columnHeader );
				}
			}
		}

		#region properties

		public List<CEntityBase> SelectedEntities
		{
			get
			{
				List<CEntityBase> entities = new List<CEntityBase>();
				foreach( ListViewItem item in SelectedItems )
				{
					entities.Add( (CEntityBase) item.Tag );
				}
				return entities;
			}
		}

		public List<CEntityBase> CheckedEntities
		{
			get
			{
				List<CEntityBase> entities = new List<CEntityBase>();
				foreach( ListViewItem item in CheckedItems )
				{
					entities.Add( (CEntityBase) item.Tag );
				}
				return entities;
			}
		}
		#endregion properties

		public void FillData( List<CEntityBase> entities )
		{
			// Remember if sorting was enabled - disable while updating
			bool bEnableSorting = EnableSorting;

			// Remove items
			BeginUpdate();

			// Sorting is off while items are added and is restored afterwards.
			EnableSorting = false;
			Items.Clear();

			foreach( CEntityBase _entity in entities )
			{
				// If an entity type is given, then dont display other entities
				if( EntityType != null && _entity.GetType() != EntityType )
				{
					continue;
				}

				int nSubItemNr = 0;
				
				// Create list view item
				ListViewItem item = new ListViewItem();

				Dictionary<int, int> imageList = new Dictionary<int, int>();

				// Update from data
				foreach( CColumnDescriptor descriptor in m_columnDescriptors )
				{
					// Determine db attribute value
					CDbValueBase dbValue = _entity.GetDbValue( descriptor.SqlAttributeName );

					if( nSubItemNr == 0 )
					{
						// This is the main item -> Text
						if( descriptor.ColumnType == typeof(System.Drawing.Image) )
						{
							// An image column's value must be an int image index, or this cast
							// throws.
							item.ImageIndex = (int) dbValue.Value;
						}
						else
						{
							item.Text = MakeSingleLine( dbValue.GetString( descriptor.FormatString ) );
						}
					}
					else
					{
						// This is a subitem /column
						if( descriptor.ColumnType == typeof(System.Drawing.Image) )
						{
							item.SubItems.Add( string.Empty );
							// The image key is one less than the descriptor position; for example,
							// the third descriptor (nSubItemNr 2) uses key 1.
							imageList.Add( nSubItemNr - 1, (int) dbValue.Value );
						}
						else
						{
							item.SubItems.Add( MakeSingleLine( dbValue.GetString( descriptor.FormatString ) ) );
						}
					}

					++nSubItemNr;
				}

				// Add entity to tag, for later access
				item.Tag = _entity;
				Items.Add( item );

				foreach( int key in imageList.Keys )
				{
					SetSubItemImage( item, key, imageList[key] );
				}
			}

			EnableSorting = bEnableSorting;

			// Sort by last configured column / sort order
			if( EnableSorting )
			{
				Sort();
			}

			// Reload group by column, otherwise groups would be lost
			if( GroupByColumn != -1 )
			{
				// -1 means no grouping.
				GroupBy( GroupByColumn );
			}

			// Ensure that selected index (if any) will be visible after remove all / insert, etc.
			if( SelectedIndices.Count > 0 )
			{
				EnsureVisible( SelectedIndices[0] );
			}

			// Finally set image of main column
			SetColumnImage();

			EndUpdate();
		}

		// Copy entity data to listview row
		public void UpdateRow( int nRowIndex )
		{
			// Remember if sorting was enabled - disable while updating
			bool bEnableSorting = EnableSorting;

			// Remove items
			BeginUpdate();

			EnableSorting = false;

			// Get associated entity
			ListViewItem item = Items[nRowIndex];
			CEntityBase entity = item.Tag as CEntityBase;

			int nSubItemNr = 0;
			Dictionary<int, int> imageList = new Dictionary<int, int>();

			// Update from data
			foreach( CColumnDescriptor descriptor in m_columnDescriptors )
			{
				// Determine db attribute value
				CDbValueBase dbValue = entity.GetDbValue( descriptor.SqlAttributeName );

				if( nSubItemNr == 0 )
				{
					// This is the main item -> Text
					if( descriptor.ColumnType == typeof(System.Drawing.Image) )
					{
						item.ImageIndex = (int) dbValue.Value;
					}
					else
					{
						item.Text = MakeSingleLine( dbValue.GetString( descriptor.FormatString ) );
					}
				}
				else
				{
					// This is a subitem /column
					if( descriptor.ColumnType == typeof(System.Drawing.Image) )
					{
						item.SubItems[nSubItemNr].Text = string.Empty;
						imageList.Add( nSubItemNr - 1, (int) dbValue.Value );
					}
					else
					{
						item.SubItems[nSubItemNr].Text = MakeSingleLine( dbValue.GetString( descriptor.FormatString ) );
					}
				}

				++nSubItemNr;
			}

			foreach( int key in imageList.Keys )
			{
				SetSubItemImage( item, key, imageList[key] );
			}

			EnableSorting = bEnableSorting;

			// Sort by last configured column / sort order
			if( EnableSorting )
			{
				Sort();
			}

			EndUpdate();
		}

		public void AppendRow( CEntityBase entity )
		{
			ListViewItem item = new ListViewItem();
			item.Tag = entity;

			// Starts at 1 because the item itself is sub-item 0; for example, 4 descriptors add 3
			// empty sub-items.
			for( int i = 1; i < m_columnDescriptors.Length; ++i )
			{
				item.SubItems.Add( string.Empty );
			}

			Items.Add( item );
			// Index is read right after Add, before the sort in UpdateRow can move the row.
			UpdateRow( item.Index );

			// Reload group by column, otherwise new entity wouldn't be shown inside its groups section
			if( GroupByColumn != -1 )
			{
				GroupBy( GroupByColumn );
			}
		}

		private string MakeSingleLine( string sText )
		{
			// Remove EOL to get single-line text
			return sText.Replace( "\r\n", " " );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
		}
	#endregion public class CEntityListView : CListView
}
