/*
 * Tests the text box and check box against plain and string values: how a value is shown, how it
 * is validated, and when it is written back. They cover rejected text, empty text on nullable and
 * non-nullable values, MaxLength taken from a CDbValueString, and NoUserInput, which blocks both
 * editing and writing.
 */
using System.Drawing;
using Allador.Data.Common;
using Xunit;

namespace Allador.Windows.Controls.Db.Tests
{
	public class CDbTextBoxCheckBoxTests
	{
		[Fact]
		public void TextBoxShowsValidatesAndWritesBack()
		{
			CDbTextBox box = new CDbTextBox();
			using( CTestHelper.Show( box ) )
			{
				CDbValueBase value = new CDbValueBase( "amount", typeof( int ), false ) { Value = 42 };
				box.DbValue = value;
				box.UpdateControl();
				Assert.Equal( "42", box.Text );
				Assert.False( box.IsModified() );

				// "4x" does not convert to int, so validation fails, the box turns red and
				// UpdateData keeps 42.
				box.Text = "4x";
				Assert.True( box.IsModified() );
				Assert.False( box.ValidateControl() );
				Assert.Equal( Color.Red, box.BackColor );
				Assert.False( box.UpdateData() );
				Assert.Equal( 42, value.Value );

				// "43" converts to the int 43, and the background returns to SystemColors.Window.
				box.Text = "43";
				Assert.True( box.ValidateControl() );
				Assert.Equal( SystemColors.Window, box.BackColor );
				Assert.True( box.UpdateData() );
				Assert.Equal( 43, value.Value );
			}
		}

		[Fact]
		public void TextBoxRejectsEmptyTextOnlyWhereNotNullable()
		{
			CDbTextBox box = new CDbTextBox();
			using( CTestHelper.Show( box ) )
			{
				// The value has never been set, so it is null. Empty text therefore fails while
				// Nullable is false, and once Nullable is true it passes and writes null.
				box.DbValue = new CDbValueBase( "amount", typeof( int ), false );
				Assert.False( box.ValidateControl() );
				box.DbValue.Nullable = true;
				Assert.True( box.ValidateControl() );
				Assert.True( box.UpdateData() );
				Assert.True( box.DbValue.IsNull );
			}
		}

		[Fact]
		public void TextBoxWithNoUserInputIsReadOnlyAndLeavesTheValue()
		{
			CDbTextBox box = new CDbTextBox();
			using( CTestHelper.Show( box ) )
			{
				CDbValueBase value = new CDbValueBase( "amount", typeof( int ), false ) { Value = 5 };
				box.DbValue = value;
				// NoUserInput makes the box read-only and ignores typed text: it stays valid and
				// unmodified, and the 5 remains.
				box.NoUserInput = true;
				Assert.True( box.ReadOnly );
				box.Text = "x";
				Assert.True( box.ValidateControl() );
				Assert.False( box.IsModified() );
				Assert.True( box.UpdateData() );
				Assert.Equal( 5, value.Value );
			}
		}

		[Fact]
		public void TextBoxTakesMaxLengthOfAStringValue()
		{
			CDbTextBox box = new CDbTextBox();
			using( CTestHelper.Show( box ) )
			{
				box.DbValue = new CDbValueString( "name", 4 );
				Assert.Equal( 4, box.MaxLength );
			}
		}

		[Fact]
		public void CheckBoxShowsAndWritesOneOrZero()
		{
			CDbCheckBox box = new CDbCheckBox();
			using( CTestHelper.Show( box ) )
			{
				// An int value of 1 shows as checked. Unchecking writes 0 as an int, the value's
				// own type, after which the box is no longer modified.
				CDbValueBase value = new CDbValueBase( "active", typeof( int ), false ) { Value = 1 };
				box.DbValue = value;
				box.UpdateControl();
				Assert.True( box.Checked );
				Assert.False( box.IsModified() );

				box.Checked = false;
				Assert.True( box.IsModified() );
				Assert.True( box.UpdateData() );
				Assert.Equal( 0, value.Value );
				Assert.False( box.IsModified() );
			}
		}

		[Fact]
		public void CheckBoxWithNoUserInputIsDisabledAndWritesNothing()
		{
			CDbCheckBox box = new CDbCheckBox();
			using( CTestHelper.Show( box ) )
			{
				CDbValueBase value = new CDbValueBase( "active", typeof( bool ), false ) { Value = true };
				box.DbValue = value;
				box.Checked = false;
				Assert.True( box.UpdateData() );
				Assert.Equal( false, value.Value );

				// NoUserInput disables the box, and later changes to Checked are neither seen as
				// modified nor written.
				box.NoUserInput = true;
				Assert.False( box.Enabled );
				box.Checked = true;
				Assert.False( box.IsModified() );
				Assert.True( box.UpdateData() );
				Assert.Equal( false, value.Value );
			}
		}
	}
}
