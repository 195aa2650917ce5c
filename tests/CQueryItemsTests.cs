/*
 * Fills the data-bound text box and combo box from queries against a three-row table. It checks
 * the items they get, how the combo box maps a bound value to a selection and back, and what
 * failed or malformed queries leave behind. The constructor rebuilds the table before each test;
 * its third row has a NULL name and its second is inactive, and the expected texts rely on both.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Allador.Data.Common;
using Xunit;

namespace Allador.Windows.Controls.Db.Tests
{
	public class CQueryItemsTests
	{
		/// <summary>
		/// Opens the protected key and drop-down handlers to the tests.
		/// </summary>
		private class CTestComboBox : CDbComboBox
		{
			public void PressDelete()
			{
				OnKeyUp( new KeyEventArgs( Keys.Delete ) );
			}

			public void DropDownList()
			{
				OnDropDown( EventArgs.Empty );
			}
		}

		public CQueryItemsTests()
		{
			CTestHelper.Execute( "DROP TABLE IF EXISTS qi_items; CREATE TABLE qi_items (id INT, name VARCHAR(60), active BOOLEAN, price DECIMAL(10,0));" +
				"INSERT INTO qi_items VALUES (1, 'apple', TRUE, 10), (2, 'banana', FALSE, 20), (3, NULL, TRUE, 30)" );
		}

		/// <summary>
		/// Items are expected to be CDbComboBoxItem; an item of any other type would make the cast
		/// throw.
		/// </summary>
		private static CDbComboBox.CDbComboBoxItem[] Items( ComboBox comboBox )
		{
			return comboBox.Items.Cast<CDbComboBox.CDbComboBoxItem>().ToArray();
		}

		[Fact]
		public void TextBoxQueryFillsAndReplacesTheSuggestions()
		{
			CDbTextBox box = new CDbTextBox();
			using( CTestHelper.Show( box ) )
			{
				// The text box takes one column, and the NULL name of row 3 gives no suggestion,
				// so three rows yield two.
				Assert.True( box.QueryItems( CTestHelper.s_Factory, "SELECT name FROM qi_items ORDER BY id" ) );
				Assert.Equal( new[] { "apple", "banana" }, box.AutoCompleteCustomSource.Cast<string>() );
				Assert.Equal( AutoCompleteMode.SuggestAppend, box.AutoCompleteMode );
				Assert.Equal( AutoCompleteSource.CustomSource, box.AutoCompleteSource );

				// A second query replaces the suggestions rather than adding to them.
				Assert.True( box.QueryItems( CTestHelper.s_Factory, "SELECT name FROM qi_items WHERE id = 2" ) );
				Assert.Equal( new[] { "banana" }, box.AutoCompleteCustomSource.Cast<string>() );

				// A query with the wrong column count returns false, traces the reason and leaves
				// autocompletion off and empty.
				string sTraced = CTestHelper.Traced( () =>
					Assert.False( box.QueryItems( CTestHelper.s_Factory, "SELECT id, name FROM qi_items" ) ) );
				Assert.Contains( "Wrong number of columns", sTraced );
				Assert.Empty( box.AutoCompleteCustomSource );
				Assert.Equal( AutoCompleteMode.None, box.AutoCompleteMode );
			}
		}

		[Fact]
		public void ComboBoxQueryGivesOneItemPerRow()
		{
			CDbComboBox comboBox = new CDbComboBox();
			using( CTestHelper.Show( comboBox ) )
			{
				// The first column becomes the item value and the second its text. The inactive
				// row gets a trailing "*", and the NULL name shows as empty text.
				Assert.True( comboBox.QueryItems( CTestHelper.s_Factory, "SELECT id, name, active FROM qi_items ORDER BY id" ) );
				Assert.Equal( new object[] { 1, 2, 3 }, Items( comboBox ).Select( item => item.DbValue.Value ) );
				Assert.Equal( new[] { "apple", "banana*", "" }, Items( comboBox ).Select( item => item.ToString() ) );
			}
		}

		[Fact]
		public void ComboBoxQueryTakesDecimalValuesAsIntAndRejectsBadQueries()
		{
			CDbComboBox comboBox = new CDbComboBox();
			using( CTestHelper.Show( comboBox ) )
			{
				// DECIMAL values come back as int values.
				Assert.True( comboBox.QueryItems( CTestHelper.s_Factory, "SELECT price, name FROM qi_items ORDER BY id" ) );
				Assert.Equal( new object[] { 10, 20, 30 }, Items( comboBox ).Select( item => item.DbValue.Value ) );

				string sTraced = CTestHelper.Traced( () =>
					Assert.False( comboBox.QueryItems( CTestHelper.s_Factory, "SELECT id FROM qi_items" ) ) );
				Assert.Contains( "Wrong number of columns", sTraced );
				Assert.Empty( comboBox.Items );

				sTraced = CTestHelper.Traced( () =>
					Assert.False( comboBox.QueryItems( CTestHelper.s_Factory, "SELECT id, name FROM no_such_table" ) ) );
				// A server error traces the failing query text.
				Assert.Contains( "SELECT id, name FROM no_such_table", sTraced );
			}
		}

		[Fact]
		public void ComboBoxSelectsTheBoundValueAndWritesTheSelectionBack()
		{
			CDbComboBox comboBox = new CDbComboBox();
			using( CTestHelper.Show( comboBox ) )
			{
				// CAST AS SIGNED makes the server return 64-bit integers, so the items hold long
				// values.
				comboBox.QueryItems( CTestHelper.s_Factory, "SELECT CAST(id AS SIGNED), name FROM qi_items ORDER BY id" );
				CDbValueBase value = new CDbValueBase( "id", typeof( int ), false ) { Value = 2 };
				comboBox.DbValue = value;
				comboBox.UpdateControl();
				// The int 2 finds the item holding long 2, and the control counts as unmodified
				// because it matches the bound value.
				Assert.Equal( 1, comboBox.SelectedIndex );
				Assert.Equal( "2", comboBox.CurrentValueAsString );
				Assert.False( comboBox.IsModified() );

				// A decimal 3 likewise matches the long 3.
				comboBox.SelectItem( new CDbValueBase( "id", typeof( decimal ), true ) { Value = 3m } );
				Assert.Equal( 2, comboBox.SelectedIndex );
				Assert.Equal( 3L, comboBox.GetSelectedValue().Value );
				Assert.True( comboBox.IsModified() );
				// Writing back stores the selection in the bound value.
				Assert.True( comboBox.UpdateData() );
				Assert.Equal( 3, value.Value );
			}
		}

		[Fact]
		public void ComboBoxShowsNoneForNullOrUnknownAndRejectsNullWhereNotNullable()
		{
			CDbComboBox comboBox = new CDbComboBox();
			using( CTestHelper.Show( comboBox ) )
			{
				comboBox.QueryItems( CTestHelper.s_Factory, "SELECT id, name FROM qi_items ORDER BY id" );
				CDbValueBase value = new CDbValueBase( "id", typeof( int ), false ) { Value = 99 };
				comboBox.DbValue = value;
				// Preselecting an item shows that UpdateControl clears the selection when the
				// bound value, 99, matches no item.
				comboBox.SelectedIndex = 0;
				comboBox.UpdateControl();
				Assert.Equal( -1, comboBox.SelectedIndex );
				Assert.Equal( string.Empty, comboBox.CurrentValueAsString );
				Assert.True( comboBox.IsModified() );

				// An empty selection bound to a non-nullable value fails validation, turns the box
				// red and writes nothing.
				Assert.False( comboBox.ValidateControl() );
				Assert.Equal( System.Drawing.Color.Red, comboBox.BackColor );
				Assert.False( comboBox.UpdateData() );
				Assert.Equal( 99, value.Value );

				// Once the value is nullable, the empty selection is valid and is written as null;
				// a null bound value again clears any selection.
				value.Nullable = true;
				Assert.True( comboBox.ValidateControl() );
				Assert.Equal( comboBox.NormalBackColor, comboBox.BackColor );
				Assert.True( comboBox.UpdateData() );
				Assert.True( value.IsNull );
				comboBox.SelectedIndex = 0;
				comboBox.UpdateControl();
				Assert.Equal( -1, comboBox.SelectedIndex );
			}
		}

		[Fact]
		public void ComboBoxClearsOnDeleteWhereAllowedAndWidensItsList()
		{
			CTestComboBox comboBox = new CTestComboBox();
			using( CTestHelper.Show( comboBox ) )
			{
				// The eight repeats make the item text far wider than the box, which the drop-down
				// width check needs.
				comboBox.QueryItems( CTestHelper.s_Factory, "SELECT id, CONCAT(name, REPEAT(' long text', 8)) FROM qi_items WHERE id = 1" );
				comboBox.DbValue = new CDbValueBase( "id", typeof( int ), true ) { Value = 1 };
				comboBox.UpdateControl();
				// Delete does nothing until AllowDelete is set; then it clears the selection and
				// marks the control modified.
				comboBox.PressDelete();
				Assert.Equal( 0, comboBox.SelectedIndex );
				comboBox.AllowDelete = true;
				comboBox.PressDelete();
				Assert.Equal( -1, comboBox.SelectedIndex );
				Assert.True( comboBox.IsModified() );

				comboBox.DropDownList();
				Assert.True( comboBox.DropDownWidth > comboBox.Width );
			}
		}
	}
}
