/*
 * Checks the dialog shown when a query passes a row limit. For a select command it reports the
 * limit and the row total, and its two buttons and Escape close it with OK or Cancel. The
 * constructor runs before each test and rebuilds a seven-row table, so the expected totals are
 * fixed.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Allador.Windows.Controls.Db.Tests
{
	public class CMaxLinesLimitReachedDlgTests
	{
		public CMaxLinesLimitReachedDlgTests()
		{
			CTestHelper.Execute( "DROP TABLE IF EXISTS ml_rows; CREATE TABLE ml_rows (id INT); INSERT INTO ml_rows VALUES (1), (2), (3), (4), (5), (6), (7)" );
		}

		private static MaxLinesLimitReachedDlg Dialog( string sSelectCommand )
		{
			// MaxLines 5 is below the table's seven rows, which matches the "more than 5 rows"
			// message.
			return new MaxLinesLimitReachedDlg { MaxLines = 5, SelectCommand = sSelectCommand, DbObjectFactory = CTestHelper.s_Factory };
		}

		/// <summary>
		/// Searches nested containers too and takes the first match.
		/// </summary>
		private static Control Find( Form dlg, string sName )
		{
			return dlg.Controls.Find( sName, true )[0];
		}

		/// <summary>
		/// Shows the dialog, answers it and returns its result and message.
		/// </summary>
		private static DialogResult Answer( MaxLinesLimitReachedDlg dlg, System.Action<MaxLinesLimitReachedDlg> answer, out string sMessage )
		{
			// These locals carry the results out of the lambdas, since C# does not allow an out
			// parameter to be used inside a lambda.
			DialogResult result = DialogResult.None;
			string sShown = null;
			CTestHelper.WhileShown<MaxLinesLimitReachedDlg>( () => result = dlg.ShowDialog(), shown =>
			{
				// The message is read while the dialog is up, before the answer closes it.
				sShown = Find( shown, "labelMessage" ).Text;
				answer( shown );
			} );
			sMessage = sShown;
			return result;
		}

		[Fact]
		public void DialogCountsTheRowsAndShowAllAnswersOk()
		{
			// The WHERE clause leaves six of the seven rows, so a total of 6 shows that the count
			// honours the select's filter.
			using( MaxLinesLimitReachedDlg dlg = Dialog( "SELECT id, (SELECT COUNT(*) FROM ml_rows) AS n FROM ml_rows WHERE id > 1" ) )
			{
				string sMessage;
				Assert.Equal( DialogResult.OK, Answer( dlg, shown => ( (Button) Find( shown, "buttonShowAll" ) ).PerformClick(), out sMessage ) );
				Assert.Contains( "more than 5 rows", sMessage );
				Assert.Contains( "(Total 6 rows", sMessage );
			}
		}

		[Fact]
		public void ShowFirstAndEscapeAnswerCancel()
		{
			string sMessage;
			using( MaxLinesLimitReachedDlg dlg = Dialog( "SELECT id FROM ml_rows" ) )
			{
				Assert.Equal( DialogResult.Cancel, Answer( dlg, shown => ( (Button) Find( shown, "buttonShowTop" ) ).PerformClick(), out sMessage ) );
			}
			using( MaxLinesLimitReachedDlg dlg = Dialog( "SELECT id FROM ml_rows" ) )
			{
				Assert.Equal( DialogResult.Cancel, Answer( dlg, shown => CTestHelper.Raise( shown, "ProcessDialogKey", Keys.Escape ), out sMessage ) );
				Assert.Contains( "(Total 7 rows", sMessage );
			}
		}

		[Fact]
		public void SelectWithoutTopLevelFromOrFailingOnTheServerShowsMinusOne()
		{
			// Every select here is expected to give a total of -1. Only the one the server rejects
			// writes its text to the trace, which the last assertion checks.
			foreach( string sSelect in new[] { "SELECT (SELECT id FROM ml_rows LIMIT 1)", "SELECT id from ml_rows", "SELECT id FROM no_such_table" } )
			{
				using( MaxLinesLimitReachedDlg dlg = Dialog( sSelect ) )
				{
					string sTraced = CTestHelper.Traced( dlg.Show );
					Assert.Contains( "(Total -1 rows", Find( dlg, "labelMessage" ).Text );
					Assert.Equal( sSelect.EndsWith( "no_such_table" ), sTraced.Contains( "no_such_table" ) );
				}
			}
		}

		[Fact]
		public void LayoutShowsEveryPartWithoutCuttingText()
		{
			using( MaxLinesLimitReachedDlg dlg = Dialog( "SELECT id FROM ml_rows" ) )
			{
				dlg.Show();
				Assert.Equal( "Row limit reached", dlg.Text );
				Assert.NotNull( ( (PictureBox) Find( dlg, "pictureBox1" ) ).Image );
				foreach( string sName in new[] { "labelMessage", "buttonShowAll", "buttonShowTop", "label1", "labelBrowseSeparator", "pictureBox1" } )
				{
					Control control = Find( dlg, sName );
					// Maps the bounds through the parent to dialog client coordinates, so controls
					// inside containers are checked too.
					Rectangle bounds = dlg.RectangleToClient( control.Parent.RectangleToScreen( control.Bounds ) );
					Assert.True( control.Visible && dlg.ClientRectangle.Contains( bounds ), sName );
					// Measuring at the control's width with word wrap gives the size its text
					// needs; empty texts are exempt.
					Size needed = TextRenderer.MeasureText( control.Text, control.Font, new Size( control.Width, 0 ), TextFormatFlags.WordBreak );
					Assert.True( control.Text == string.Empty || needed.Width <= control.Width && needed.Height <= control.Height, sName );
				}
			}
		}
	}
}
