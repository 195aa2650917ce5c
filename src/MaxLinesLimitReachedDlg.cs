/*
 * Dialog that tells the user a row limit was reached and lets them choose between the limited rows
 * and all rows. On Load it counts the full result of SelectCommand through DbObjectFactory and
 * formats that count together with MaxLines into the message. The host must therefore set all
 * three properties before showing it. buttonShowAll, also the AcceptButton, returns OK;
 * buttonShowTop, also the CancelButton, returns Cancel.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using Allador.Data.Common;
using Allador.Diagnostics;

namespace Allador.Windows.Controls.Db
{
	#region MaxLinesLimitReachedDlg : System.Windows.Forms.Form

	public class MaxLinesLimitReachedDlg : Form
	{
		/// <summary>
		/// Stays -1 unless the host sets MaxLines; it is only inserted into the message text.
		/// </summary>
		private int m_nMaxLines = -1;
		private string m_sSelectCommand = string.Empty;
		private CDbObjectFactory m_dbObjectFactory;

		#region Controls

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		protected Label labelBrowseSeparator;
		protected Label label1;
		protected Panel panel1;
		private Label labelMessage;
		private PictureBox pictureBox1;
		private Button buttonShowAll;
		private Button buttonShowTop;

		#endregion Controls

		#region properties

		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		public int MaxLines
		{
			get
			{
				return m_nMaxLines;
			}

			set
			{
				m_nMaxLines = value;
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		public string SelectCommand
		{
			get
			{
				return m_sSelectCommand;
			}

			set
			{
				m_sSelectCommand = value;
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		public CDbObjectFactory DbObjectFactory
		{
			get
			{
				return m_dbObjectFactory;
			}

			set
			{
				m_dbObjectFactory = value;
			}
		}
		#endregion properties

		public MaxLinesLimitReachedDlg()
		{
			InitializeComponent();
		}

		private void MaxLinesLimitReachedDlg_Load( object sender, EventArgs e )
		{
			// Apply host parameters
			int nTotalLines = CountRows();

			// The resource text of labelMessage is the format string: {0} receives MaxLines and
			// {1} the counted total, for example 500 and 1200.
			labelMessage.Text = string.Format( labelMessage.Text, MaxLines, nTotalLines );
		}

		private void buttonShowTop_Click( object sender, EventArgs e )
		{
			// Show first N lines only
			DialogResult = DialogResult.Cancel;
		}

		private void buttonShowAll_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.OK;
		}

		private int CountRows()
		{
			// Stays -1 when no top-level FROM is found; a thrown exception is traced and also
			// leaves -1, which then appears in the message.
			int? nRows = -1;

			// Parse select command and create a select for counting rows
			// Complex to do generic: 
			// (MSSQL) no paranthesis, no comments (--, /*...*/) before FROM allowed (now).
			// (no subqueries with paranthesis "(... from ... where ...)" or right join table reference before the from)
			// <select> FROM <table> ... <filter>;
			// to: SELECT COUNT(*) FROM <table> ... <filter>;

			int i = 0;
			// Tracks parenthesis depth so a FROM inside a subquery or function call is passed
			// over.
			int nBraceCounter = 0;

			string sNewQuery = string.Empty;
			try
			{
				for( ; i < m_sSelectCommand.Length - 1; ++i )
				{
					if( m_sSelectCommand[i] == '(' ) ++nBraceCounter;
					else if( m_sSelectCommand[i] == ')' ) --nBraceCounter;

					if( nBraceCounter == 0 )
					{
						// The match is case-sensitive and needs a space or newline after FROM.
						// Example: "SELECT a, b FROM t WHERE x = 1" becomes "SELECT COUNT(*) FROM
						// t WHERE x = 1", while a lower-case "from" is not found.
						if( m_sSelectCommand.Substring( i ).StartsWith( "FROM " ) || 
							m_sSelectCommand.Substring( i ).StartsWith( "FROM" + Environment.NewLine ) )
						{
							// The next string starts with FROM
							sNewQuery = "SELECT COUNT(*) " + m_sSelectCommand.Substring( i );
							break;
						}
					}
				}

				if( sNewQuery != string.Empty )
				{
					CDbHelper.ExecuteScalar( DbObjectFactory, sNewQuery, ref nRows );
				}
			}
			catch( Exception e )
			{
				CTrace.TraceException( e.StackTrace, e.Message, string.Empty );
			}

			return nRows.Value;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MaxLinesLimitReachedDlg ) );
			this.labelBrowseSeparator = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonShowAll = new System.Windows.Forms.Button();
			this.buttonShowTop = new System.Windows.Forms.Button();
			this.labelMessage = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize) ( this.pictureBox1 ) ).BeginInit();
			this.SuspendLayout();
			// 
			// labelBrowseSeparator
			// 
			this.labelBrowseSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources( this.labelBrowseSeparator, "labelBrowseSeparator" );
			this.labelBrowseSeparator.Name = "labelBrowseSeparator";
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panel1.Controls.Add( this.buttonShowAll );
			this.panel1.Controls.Add( this.buttonShowTop );
			resources.ApplyResources( this.panel1, "panel1" );
			this.panel1.Name = "panel1";
			// 
			// buttonShowAll
			// 
			resources.ApplyResources( this.buttonShowAll, "buttonShowAll" );
			this.buttonShowAll.Name = "buttonShowAll";
			this.buttonShowAll.UseVisualStyleBackColor = true;
			this.buttonShowAll.Click += new System.EventHandler( this.buttonShowAll_Click );
			// 
			// buttonShowTop
			// 
			resources.ApplyResources( this.buttonShowTop, "buttonShowTop" );
			this.buttonShowTop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonShowTop.Name = "buttonShowTop";
			this.buttonShowTop.UseVisualStyleBackColor = true;
			this.buttonShowTop.Click += new System.EventHandler( this.buttonShowTop_Click );
			// 
			// labelMessage
			// 
			resources.ApplyResources( this.labelMessage, "labelMessage" );
			this.labelMessage.Name = "labelMessage";
			// 
			// pictureBox1
			// 
			resources.ApplyResources( this.pictureBox1, "pictureBox1" );
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// MaxLinesLimitReachedDlg
			// 
			this.AcceptButton = this.buttonShowAll;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.buttonShowTop;
			this.Controls.Add( this.pictureBox1 );
			this.Controls.Add( this.labelMessage );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.panel1 );
			this.Controls.Add( this.labelBrowseSeparator );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MaxLinesLimitReachedDlg";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler( this.MaxLinesLimitReachedDlg_Load );
			this.panel1.ResumeLayout( false );
			( (System.ComponentModel.ISupportInitialize) ( this.pictureBox1 ) ).EndInit();
			this.ResumeLayout( false );
		}
		#endregion
	}
	#endregion MaxLinesLimitReachedDlg : Form
}
