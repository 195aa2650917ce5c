/*
 * Builds a CEntityListView over a fixed set of fruit entities and checks, through its items, how
 * descriptors become columns, how entity values become cell text, and how rows react to updates,
 * header clicks and grouping. Each test gets its control from the ListView helper, which sets the
 * entity type and image list, declares the columns and fills the rows in that order. Most tests
 * then host the control in a shown form before asserting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Allador.Data.Common;
using Allador.Data.Common.Entities;
using Xunit;

namespace Allador.Windows.Controls.Db.Tests
{
	public class CEntityListViewTests
	{
		/// <summary>
		/// Entity with five database values, id, name, price, day and image, which the column
		/// descriptors below address by those names.
		/// </summary>
		private class CFruit : CEntityBase
		{
			public CFruit( int nId, string sName, double dPrice, DateTime day, int nImage )
				: base( new CDbValueBase( "id", typeof( int ), false ) { Value = nId }, new CDbValueBase( "name", typeof( string ), true ) { Value = sName },
					new CDbValueBase( "price", typeof( double ), true ) { Value = dPrice }, new CDbValueDateTime( "day" ) { Value = day },
					new CDbValueBase( "image", typeof( int ), false ) { Value = nImage } )
			{
			}
		}

		/// <summary>
		/// Derives from CFruit but is not CFruit itself; the first test expects three rows from
		/// four entities, so FillData leaves this one out.
		/// </summary>
		private class CVegetable : CFruit
		{
			public CVegetable()
				: base( 9, "Leek", 1, DateTime.Today, 0 )
			{
			}
		}

		/// <summary>
		/// A fixed day keeps expected date texts and date order independent of when the tests run.
		/// </summary>
		private static readonly DateTime s_Day = new DateTime( 2025, 12, 31 );

		private static CEntityListView ListView( out List<CEntityBase> entities, params CColumnDescriptor[] descriptors )
		{
			// CheckBoxes is needed for CheckedEntities, and the two blank bitmaps make image
			// indexes 0 and 1 valid for the image column.
			CEntityListView listView = new CEntityListView { EntityType = typeof( CFruit ), SmallImageList = new ImageList(), CheckBoxes = true };
			listView.SmallImageList.Images.Add( new Bitmap( 16, 16 ) );
			listView.SmallImageList.Images.Add( new Bitmap( 16, 16 ) );
			// Without descriptors these defaults apply; the Id descriptor, the only one with true
			// after its field name, is expected to yield no column, leaving four.
			listView.InitListViewColumns( descriptors.Length > 0 ? descriptors : new CColumnDescriptor[] {
				new CColumnDescriptor( "Name", typeof( string ), HorizontalAlignment.Left, "name", false, 120 ),
				new CColumnDescriptor( "Price", typeof( double ), HorizontalAlignment.Right, "price", false ),
				new CColumnDescriptorEx( "Day", typeof( DateTime ), HorizontalAlignment.Center, false, "day", false ),
				new CColumnDescriptor( "Image", typeof( Image ), HorizontalAlignment.Left, "image", false ),
				new CColumnDescriptor( "Id", typeof( int ), HorizontalAlignment.Right, "id", true ) } );
			// Rows follow this order without the CVegetable: Apple, Pear, Fig, so entities[2] is
			// row 1 and entities[3] is row 2.
			entities = new List<CEntityBase> { new CFruit( 1, "Apple\r\nred", 10, s_Day.AddDays( 2 ), 1 ), new CVegetable(),
				new CFruit( 2, "Pear", 9, s_Day, 0 ), new CFruit( 3, "Fig", 100, s_Day.AddDays( 2 ), 1 ) };
			listView.FillData( entities );
			return listView;
		}

		private static string[] Column( ListView listView, int nColumn )
		{
			return listView.Items.Cast<ListViewItem>().Select( item => item.SubItems[nColumn].Text ).ToArray();
		}

		[Fact]
		public void FillDataShowsOneRowPerEntityOfTheType()
		{
			List<CEntityBase> entities;
			CEntityListView listView = ListView( out entities );
			using( CTestHelper.Show( listView ) )
			{
				// A header's Tag holds the descriptor's value type, and the width of 120 comes
				// from the Name descriptor's extra argument.
				Assert.Equal( new[] { "Name", "Price", "Day", "Image" }, listView.Columns.Cast<ColumnHeader>().Select( header => header.Text ) );
				Assert.Equal( new object[] { typeof( string ), typeof( double ), typeof( DateTime ), typeof( Image ) }, listView.Columns.Cast<ColumnHeader>().Select( header => header.Tag ) );
				Assert.Equal( HorizontalAlignment.Right, listView.Columns[1].TextAlign );
				Assert.Equal( 120, listView.Columns[0].Width );

				// The line break in "Apple\r\nred" is expected as a single space, and prices print
				// with two decimals.
				Assert.Equal( new[] { "Apple red", "Pear", "Fig" }, Column( listView, 0 ) );
				Assert.Equal( new[] { 10.0, 9, 100 }.Select( d => d.ToString( "f2" ) ), Column( listView, 1 ) );
				Assert.Equal( s_Day.ToShortDateString(), listView.Items[1].SubItems[2].Text );
				// The image column keeps the entity's image index in the subitem Tag.
				Assert.Equal( new object[] { 1, 0, 1 }, listView.Items.Cast<ListViewItem>().Select( item => item.SubItems[3].Tag ) );
				Assert.Same( entities[2], listView.Items[1].Tag );
			}
		}

		[Fact]
		public void ImageInTheMainColumnIsTheItemImage()
		{
			List<CEntityBase> entities;
			CEntityListView listView = ListView( out entities, new CColumnDescriptor( "Image", typeof( Image ), HorizontalAlignment.Left, "image", false ),
				new CColumnDescriptor( "Name", typeof( string ), HorizontalAlignment.Left, "name", false, "<{0}>" ) );
			// With the image column first, its index becomes each row's ImageIndex, and the
			// "<{0}>" argument formats the name text.
			Assert.Equal( new[] { 1, 0, 1 }, listView.Items.Cast<ListViewItem>().Select( item => item.ImageIndex ) );
			Assert.Equal( "<Pear>", listView.Items[1].SubItems[1].Text );
		}

		[Fact]
		public void UpdateRowAppendRowAndTheSelectedAndCheckedEntities()
		{
			List<CEntityBase> entities;
			CEntityListView listView = ListView( out entities );
			using( CTestHelper.Show( listView ) )
			{
				// The entity is changed directly, so the row only shows the change after
				// UpdateRow.
				entities[0].GetDbValue( "name" ).Value = "Quince";
				entities[0].GetDbValue( "image" ).Value = 0;
				listView.UpdateRow( 0 );
				Assert.Equal( "Quince", listView.Items[0].Text );
				Assert.Equal( 0, listView.Items[0].SubItems[3].Tag );

				CFruit plum = new CFruit( 4, "Plum", 3, s_Day, 1 );
				listView.AppendRow( plum );
				Assert.Equal( "Plum", listView.Items[3].Text );
				Assert.Equal( 3.0.ToString( "f2" ), listView.Items[3].SubItems[1].Text );

				listView.Items[3].Selected = true;
				listView.Items[2].Checked = true;
				Assert.Equal( new[] { plum }, listView.SelectedEntities );
				Assert.Equal( new[] { entities[3] }, listView.CheckedEntities );
			}
		}

		[Fact]
		public void HeaderClicksSortNumbersAndDatesAsSuchAndMarkTheDirection()
		{
			List<CEntityBase> entities;
			CEntityListView listView = ListView( out entities );
			using( CTestHelper.Show( listView ) )
			{
				// Sorting is off by default, so the click leaves the order alone and sets no
				// direction image.
				CTestHelper.Raise( listView, "OnColumnClick", new ColumnClickEventArgs( 1 ) );
				Assert.Equal( new[] { "Apple red", "Pear", "Fig" }, Column( listView, 0 ) );
				Assert.Equal( string.Empty, listView.Columns[1].ImageKey );

				listView.EnableSorting = true;
				// Prices 9, 10 and 100 sort as numbers; compared as texts, "100.00" would come
				// before "9.00".
				CTestHelper.Raise( listView, "OnColumnClick", new ColumnClickEventArgs( 1 ) );
				Assert.Equal( new[] { "Pear", "Apple red", "Fig" }, Column( listView, 0 ) );
				Assert.Equal( "Ascending", listView.Columns[1].ImageKey );
				CTestHelper.Raise( listView, "OnColumnClick", new ColumnClickEventArgs( 1 ) );
				Assert.Equal( new[] { "Fig", "Apple red", "Pear" }, Column( listView, 0 ) );
				Assert.Equal( "Descending", listView.Columns[1].ImageKey );

				// A click on another column sorts by date, so Pear, on the earliest day, leads,
				// and the previous column's direction image is cleared.
				CTestHelper.Raise( listView, "OnColumnClick", new ColumnClickEventArgs( 2 ) );
				Assert.Equal( "Pear", listView.Items[0].Text );
				Assert.Equal( string.Empty, listView.Columns[1].ImageKey );
				// Refilling keeps the current sort.
				listView.FillData( entities );
				Assert.Equal( "Pear", listView.Items[0].Text );
			}
		}

		[Fact]
		public void GroupFlagGroupsRowsByTheColumnText()
		{
			List<CEntityBase> entities;
			CEntityListView listView = ListView( out entities, new CColumnDescriptor( "Name", typeof( string ), HorizontalAlignment.Left, "name", false ),
				new CColumnDescriptorEx( "Day", typeof( DateTime ), HorizontalAlignment.Left, true, "day", false ) );
			using( CTestHelper.Show( listView ) )
			{
				// The true before the Day field name turns on grouping by that column. Groups
				// appear in the order of their first row, so Apple's later day comes first.
				Assert.Equal( 1, listView.GroupByColumn );
				Assert.True( listView.ShowGroups );
				Assert.Equal( new[] { s_Day.AddDays( 2 ), s_Day }.Select( day => day.ToShortDateString() ), listView.Groups.Cast<ListViewGroup>().Select( group => group.Header ) );
				// An appended row joins the existing group for its day instead of making a new
				// one.
				listView.AppendRow( new CFruit( 4, "Plum", 3, s_Day, 1 ) );
				Assert.Equal( new[] { "Pear", "Plum" }, listView.Groups[1].Items.Cast<ListViewItem>().Select( item => item.Text ) );
			}
		}
	}
}
