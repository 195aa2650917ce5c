using System;
using System.Windows.Forms;
using CDB = Allador.Data.Common;

namespace Allador.Windows.Controls.Db
{
	#region public class MonthCalendarDlg : System.Windows.Forms.Form

	/// <summary>
	/// Pop-up date picker. It closes with OK when a date is picked, and with Cancel on Escape or a
	/// click outside the calendar.
	/// </summary>
	public class MonthCalendarDlg : Form
	{
		private bool m_FormClosed = false;
		private DateTime? m_dtMinDate = null;
		private DateTime? m_dtMaxDate = null;
		private CDB.CDbValueDateTime m_SelectedDate = new CDB.CDbValueDateTime();

		#region Controls

		private MonthCalendar m_ctrlCalendar;
		private Timer m_Timer;

		#endregion Controls

		#region properties

		public CDB.CDbValueDateTime SelectedDate
		{
			get
			{
				return m_SelectedDate;
			}
		}

		public DateTime? MinDate
		{
			get
			{
				return m_dtMinDate;
			}

			set
			{
				m_dtMinDate = value;
			}
		}

		public DateTime? MaxDate
		{
			get
			{
				return m_dtMaxDate;
			}

			set
			{
				m_dtMaxDate = value;
			}
		}
		#endregion properties
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public MonthCalendarDlg()
			: base()
		{
			InitializeComponent();
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			// The timer only starts once the form loads; its interval is the designer default.
			m_Timer.Start();

			m_ctrlCalendar.MaxSelectionCount = 1;

			// Draw the calendar onto the client area of the form.
			ClientSize = m_ctrlCalendar.Size;

			// SelectedDate has no setter, so the caller sets its Value before showing. Only a
			// valid, non-null value preselects a date.
			if( m_SelectedDate.IsValid && !m_SelectedDate.IsNull )
			{
				m_ctrlCalendar.SelectionStart = (DateTime) m_SelectedDate.Value;
			}

			if( MinDate.HasValue )
			{
				m_ctrlCalendar.MinDate = MinDate.Value;
			}

			if( MaxDate.HasValue )
			{
				m_ctrlCalendar.MaxDate = MaxDate.Value;
			}
		}

		private void TimerTickHandler( object sender, EventArgs e )
		{
			// This flag stops the timer from taking capture after the form has closed.
			if( !m_FormClosed )
			{
				// Max selection count is one -> force capturing of mouse events 
				// so user has not to click on calendar control exactly
				if( !ClientRectangle.Contains( PointToClient( Control.MousePosition ) ) &&
					!m_ctrlCalendar.Capture )
				{
					m_ctrlCalendar.Capture = true;
				}
			}
		}

		private void DateChangedHandler( object sender, DateRangeEventArgs e )
		{
			// Update interal value
			m_SelectedDate.Value = m_ctrlCalendar.SelectionStart;
		}

		private void DateSelectedHandler( object sender, DateRangeEventArgs e )
		{
			// Update interal value
			m_SelectedDate.Value = m_ctrlCalendar.SelectionStart;

			// Indication for host that a date has been selected
			DialogResult = DialogResult.OK;

			// Dismiss control
			Close();
		}

		// Cancel pressed -> Close
		private void KeyDownHandler( object sender, KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Escape )
			{
				// Escape pressed
				DialogResult = DialogResult.Cancel;

				// Dismiss control
				Close();
			}
		}

		// Hit test (clicked outside of the calendar)
		private void MouseUpHandler( object sender, MouseEventArgs e )
		{
			if( !m_FormClosed && m_ctrlCalendar.HitTest( e.Location ).HitArea == MonthCalendar.HitArea.Nowhere )
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			base.OnFormClosed( e );
			m_FormClosed = true;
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_ctrlCalendar = new System.Windows.Forms.MonthCalendar();
			this.m_Timer = new System.Windows.Forms.Timer( this.components );
			this.SuspendLayout();
			// 
			// m_ctrlCalendar
			// 
			this.m_ctrlCalendar.Location = new System.Drawing.Point( 0, 0 );
			this.m_ctrlCalendar.Name = "m_ctrlCalendar";
			this.m_ctrlCalendar.TabIndex = 0;
			this.m_ctrlCalendar.DateSelected += new System.Windows.Forms.DateRangeEventHandler( this.DateSelectedHandler );
			this.m_ctrlCalendar.MouseUp += new System.Windows.Forms.MouseEventHandler( this.MouseUpHandler );
			this.m_ctrlCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler( this.DateChangedHandler );
			this.m_ctrlCalendar.KeyDown += new System.Windows.Forms.KeyEventHandler( this.KeyDownHandler );
			// 
			// m_Timer
			// 
			this.m_Timer.Tick += new System.EventHandler( this.TimerTickHandler );
			// 
			// MonthCalendarDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 163, 154 );
			this.ControlBox = false;
			this.Controls.Add( this.m_ctrlCalendar );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "MonthCalendarDlg";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.ResumeLayout( false );
		}
		#endregion
	}
	#endregion class MonthCalendarDlg : System.Windows.Forms.Form
}
