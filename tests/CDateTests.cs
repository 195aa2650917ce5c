/*
 * Tests the date control and its calendar dialog by driving them the way a user would, each test
 * hosting the control on a form through CTestHelper.Show. CTestDateControl exposes the inner text
 * box and the editor button so the tests can check colours, read-only state and clicks. ClickDay
 * finds a day's cell by hit-testing and raises mouse down and up there, and WhileShown runs a
 * callback against the dialog while it is open. The tests cover display, validation against
 * MinValue, MaxValue and Nullable, writing back, event counts, the dialog's position and limits,
 * and its OK and Cancel results.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Allador.Data.Common;
using Xunit;

namespace Allador.Windows.Controls.Db.Tests
{
	public class CDateTests
	{
		/// <summary>
		/// Opens the date control's text box to the tests.
		/// </summary>
		private class CTestDateControl : CDbDateControl
		{
			public TextBox Box
			{
				// tbDate is the base control's own text box, reachable here because this class
				// derives from it.
				get { return tbDate; }
			}

			public Button ShowEditorButton
			{
				get { return (Button) Controls["btnShowEditor"]; }
			}
		}

		/// <summary>
		/// Fixed day that the tests offset from, so every expected date follows from it.
		/// </summary>
		private static readonly DateTime s_Day = new DateTime( 2026, 3, 15 );

		private static MonthCalendar Calendar( MonthCalendarDlg dlg )
		{
			// Expects the calendar to be the dialog's first child control.
			return (MonthCalendar) dlg.Controls[0];
		}

		/// <summary>
		/// Clicks the calendar on that day, as a user does.
		/// </summary>
		private static void ClickDay( MonthCalendar calendar, DateTime day )
		{
			// Scans the calendar in 2-pixel steps until HitTest reports a date cell for that day,
			// then clicks its first matching point. If no cell matches, it returns without
			// clicking.
			for( int y = 0; y < calendar.Height; y += 2 )
			{
				for( int x = 0; x < calendar.Width; x += 2 )
				{
					MonthCalendar.HitTestInfo hit = calendar.HitTest( x, y );
					if( hit.HitArea == MonthCalendar.HitArea.Date && hit.Time.Date == day )
					{
						MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, x, y, 0 );
						CTestHelper.Raise( calendar, "OnMouseDown", e );
						CTestHelper.Raise( calendar, "OnMouseUp", e );
						return;
					}
				}
			}
		}

		[Fact]
		public void DateControlShowsValidatesAndWritesBack()
		{
			CTestDateControl control = new CTestDateControl();
			using( CTestHelper.Show( control ) )
			{
				CDbValueDateTime value = new CDbValueDateTime( "day" ) { Value = s_Day, MaxValue = new DateTime( 2026, 12, 31 ) };
				control.DbValue = value;
				control.UpdateControl();
				Assert.Equal( s_Day.ToShortDateString(), control.Text );
				Assert.False( control.IsModified() );
				Assert.Equal( s_Day, control.CurrentValueAsDate );

				// Both texts fail: the first does not parse, and 2027-01-01 lies past the MaxValue
				// of 2026-12-31. Each must turn the box red, give no current date and refuse to
				// write.
				foreach( string sBad in new[] { "no date", new DateTime( 2027, 1, 1 ).ToShortDateString() } )
				{
					control.Text = sBad;
					Assert.False( control.ValidateControl() );
					Assert.Equal( Color.Red, control.Box.BackColor );
					Assert.Null( control.CurrentValueAsDate );
					Assert.False( control.UpdateData() );
				}

				// The next day is within limits, so the control counts as modified, gets its
				// normal colour back and writes the date into the value.
				control.Text = s_Day.AddDays( 1 ).ToShortDateString();
				Assert.True( control.IsModified() );
				Assert.True( control.ValidateControl() );
				Assert.Equal( control.NormalBackColor, control.Box.BackColor );
				Assert.True( control.UpdateData() );
				Assert.Equal( s_Day.AddDays( 1 ), value.Value );

				control.Text = string.Empty;
				Assert.Null( control.CurrentValueAsDate );
			}
		}

		[Fact]
		public void DateControlTakesOnlyDateValuesAndReadOnlyBlocksTheButton()
		{
			CTestDateControl control = new CTestDateControl();
			using( CTestHelper.Show( control ) )
			{
				// A plain CDbValueBase is rejected even though its type is DateTime; the control
				// needs a CDbValueDateTime.
				Assert.Throws<ArgumentException>( () => control.DbValue = new CDbValueBase( "day", typeof( DateTime ), true ) );
				Assert.NotNull( control.ShowEditorButton.Image );

				control.ReadOnly = true;
				Assert.False( control.ShowEditorButton.Enabled );
				Assert.True( control.Box.ReadOnly );
				Assert.Equal( control.ReadOnlyBackColor, control.Box.BackColor );
			}
		}

		[Fact]
		public void DateControlRaisesTextChangedOnEachEditAndDateEditedOnceOnLeave()
		{
			CTestDateControl control = new CTestDateControl();
			TextBox other = new TextBox { Top = 40 };
			using( Form form = CTestHelper.Show( control, other ) )
			{
				int nTextChanged = 0, nDateEdited = 0;
				control.TextChanged += delegate { ++nTextChanged; };
				control.DateEdited += delegate { ++nDateEdited; };

				control.Box.Focus();
				// Two text changes raise TextChanged twice. Moving focus away, with DoEvents
				// processing the focus messages, raises DateEdited only once.
				control.Box.Text = "1";
				control.Box.Text = "12";
				other.Focus();
				Application.DoEvents();
				Assert.Equal( 2, nTextChanged );
				Assert.Equal( 1, nDateEdited );

				// Entering and leaving again without an edit must raise no further DateEdited.
				control.Box.Focus();
				other.Focus();
				Application.DoEvents();
				Assert.Equal( 1, nDateEdited );
			}
		}

		[Fact]
		public void CalendarButtonOpensBelowOnTheDateWithinLimitsAndWritesTheChosenDate()
		{
			CTestDateControl control = new CTestDateControl { Location = new Point( 150, 20 ) };
			using( Form form = CTestHelper.Show( control ) )
			{
				// MinValue becomes the calendar's MinDate. MaxValue stays at DateTime.MaxValue,
				// which MonthCalendar cannot hold, so the test only checks that MaxDate lies past
				// the year 9000.
				control.DbValue = new CDbValueDateTime( "day" ) { MinValue = new DateTime( 2026, 3, 1 ) };
				control.Text = s_Day.ToShortDateString();
				int nDateEdited = 0;
				control.DateEdited += delegate { ++nDateEdited; };
				DateTime selection = DateTime.MinValue, minDate = DateTime.MinValue, maxDate = DateTime.MinValue;
				int nTop = 0;

				CTestHelper.WhileShown<MonthCalendarDlg>( control.ShowEditorButton.PerformClick, dlg =>
				{
					MonthCalendar calendar = Calendar( dlg );
					selection = calendar.SelectionStart;
					minDate = calendar.MinDate;
					maxDate = calendar.MaxDate;
					nTop = dlg.Top;
					ClickDay( calendar, s_Day.AddDays( 2 ) );
				} );
				Assert.Equal( s_Day, selection.Date );
				Assert.Equal( new DateTime( 2026, 3, 1 ), minDate );
				Assert.True( maxDate > new DateTime( 9000, 1, 1 ) );
				// The dialog opens directly below the control: its top equals the screen Y of the
				// control's bottom edge.
				Assert.Equal( form.PointToScreen( new Point( 0, control.Bottom ) ).Y, nTop );
				Assert.Equal( s_Day.AddDays( 2 ).ToShortDateString(), control.Text );
				Assert.Equal( 1, nDateEdited );

				// Escape closes the calendar without writing a date, so the text and the
				// DateEdited count stay the same.
				CTestHelper.WhileShown<MonthCalendarDlg>( control.ShowEditorButton.PerformClick, dlg => CTestHelper.Raise( Calendar( dlg ), "OnKeyDown", new KeyEventArgs( Keys.Escape ) ) );
				Assert.Equal( s_Day.AddDays( 2 ).ToShortDateString(), control.Text );
				Assert.Equal( 1, nDateEdited );
			}
		}

		[Fact]
		public void CalendarDialogClosesWithOkOnADateAndWithCancelOnEscapeOrAClickOutside()
		{
			using( MonthCalendarDlg dlg = new MonthCalendarDlg { MinDate = new DateTime( 2026, 3, 10 ), MaxDate = new DateTime( 2026, 3, 20 ) } )
			{
				dlg.SelectedDate.Value = s_Day;
				DateTime selection = DateTime.MinValue, minDate = DateTime.MinValue, maxDate = DateTime.MinValue;
				DialogResult result = DialogResult.None;

				// ShowDialog blocks, so the callback does the clicking while the dialog is up. The
				// preset SelectedDate decides which day the calendar opens on.
				CTestHelper.WhileShown<MonthCalendarDlg>( () => result = dlg.ShowDialog(), shown =>
				{
					MonthCalendar calendar = Calendar( shown );
					selection = calendar.SelectionStart;
					minDate = calendar.MinDate;
					maxDate = calendar.MaxDate;
					ClickDay( calendar, s_Day.AddDays( -1 ) );
				} );
				Assert.Equal( s_Day, selection.Date );
				Assert.Equal( new DateTime( 2026, 3, 10 ), minDate );
				Assert.Equal( new DateTime( 2026, 3, 20 ), maxDate );
				Assert.Equal( DialogResult.OK, result );
				Assert.Equal( s_Day.AddDays( -1 ), dlg.SelectedDate.Value );
			}

			// Escape and a mouse-up at -20, -20, outside the calendar, must each close the dialog
			// with Cancel.
			foreach( EventArgs e in new EventArgs[] { new KeyEventArgs( Keys.Escape ), new MouseEventArgs( MouseButtons.Left, 1, -20, -20, 0 ) } )
			{
				using( MonthCalendarDlg dlg = new MonthCalendarDlg() )
				{
					DialogResult result = DialogResult.None;
					CTestHelper.WhileShown<MonthCalendarDlg>( () => result = dlg.ShowDialog(), shown =>
						CTestHelper.Raise( Calendar( shown ), e is KeyEventArgs ? "OnKeyDown" : "OnMouseUp", e ) );
					Assert.Equal( DialogResult.Cancel, result );
				}
			}
		}

		[Fact]
		public void DateControlAcceptsEmptyTextOnlyWhereNullableAndNoDateBelowTheMinimum()
		{
			CTestDateControl control = new CTestDateControl();
			using( CTestHelper.Show( control ) )
			{
				// MinValue equals s_Day, so the day before fails. Empty text passes while the
				// value is nullable (CDbValueDateTime is created nullable) and fails once Nullable
				// is off, leaving the stored day untouched.
				CDbValueDateTime value = new CDbValueDateTime( "day" ) { Value = s_Day, MinValue = s_Day };
				control.DbValue = value;
				control.Text = s_Day.AddDays( -1 ).ToShortDateString();
				Assert.False( control.ValidateControl() );
				control.Text = string.Empty;
				Assert.True( control.ValidateControl() );
				value.Nullable = false;
				Assert.False( control.ValidateControl() );
				Assert.False( control.UpdateData() );
				Assert.Equal( s_Day, value.Value );
			}
		}
	}
}
