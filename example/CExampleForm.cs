/*
 * Lists the rows of example_task and binds four editing controls to whichever row is chosen. CTask
 * turns each reader row into an entity whose values are keyed by column name, and ReadTasks fills
 * the list with these entities once, while the form is built. Choosing a row hands that entity's
 * values to the controls and refreshes them. Save validates all four controls and, only when every
 * one passes, writes them back into those values and refreshes the row. The changes stay in
 * memory, since no statement in this form writes to the table.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Allador.Data.Common;
using Allador.Data.Common.Entities;
using Allador.Windows.Controls.Db;

namespace Allador.Windows.Controls.Db.Example
{
	#region public class CTask : CEntityBase

	/// <summary>
	/// One row of the example's table, its values made from the row's columns.
	/// </summary>
	public class CTask : CEntityBase
	{
		public CTask( DbDataReader reader )
			: base( Values( reader ) )
		{
		}

		/// <summary>
		/// Builds one nullable value per column of the reader's current row, named after the column
		/// and typed by its field type, so GetDbValue( "title" ) finds the title column. A DateTime
		/// column yields a CDbValueDateTime, and DBNull becomes null. Two columns with the same
		/// name would make the base constructor throw, because it adds the values to a dictionary
		/// keyed by name.
		/// </summary>
		private static CDbValueBase[] Values( DbDataReader reader )
		{
			CDbValueBase[] dbValues = new CDbValueBase[reader.FieldCount];
			for( int i = 0; i < reader.FieldCount; ++i )
			{
				dbValues[i] = CDbValueFactory.CreateDbValue( reader.GetName( i ), reader.GetFieldType( i ), true, reader.GetValue( i ) );
			}
			return dbValues;
		}
	}
	#endregion CTask

	#region public class CExampleForm : Form

	/// <summary>
	/// The library at work on one form: a list of the table's rows, and controls bound to the
	/// values of the row chosen in it.
	/// </summary>
	public class CExampleForm : Form
	{
		/// <summary>
		/// Shared by ReadTasks and the row-limit dialog. Its column names are the attribute names
		/// that ShowSelected and the list's column descriptors look up.
		/// </summary>
		private const string SELECT_TASKS = "SELECT id, title, priority, done, due FROM example_task";

		private CDbObjectFactory m_dbObjectFactory;
		private CEntityListView m_listView = new CEntityListView { Dock = DockStyle.Top, Height = 200, FullRowSelect = true, MultiSelect = false };
		private CDbTextBox m_tbTitle = new CDbTextBox { Location = new Point( 100, 215 ), Width = 250 };
		private CDbComboBox m_cbPriority = new CDbComboBox { Location = new Point( 100, 245 ), Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
		private CDbCheckBox m_chkDone = new CDbCheckBox { Location = new Point( 100, 275 ), Text = "Done" };
		private CDbDateControl m_dateDue = new CDbDateControl { Location = new Point( 100, 305 ) };
		/// <summary>
		/// Holds the four bound controls, so Save and ShowSelected can loop over them in one fixed
		/// order.
		/// </summary>
		private IDbControl[] m_dbControls;

		public CExampleForm( CDbObjectFactory dbObjectFactory )
		{
			m_dbObjectFactory = dbObjectFactory;
			m_dbControls = new IDbControl[] { m_tbTitle, m_cbPriority, m_chkDone, m_dateDue };
			Text = "Allador.Windows.Controls.Db example";
			ClientSize = new Size( 520, 380 );

			Button btnSave = new Button { Text = "Save", Location = new Point( 100, 340 ) };
			Button btnLimit = new Button { Text = "Row limit...", Location = new Point( 190, 340 ), Width = 100 };
			btnSave.Click += delegate { Save(); };
			btnLimit.Click += delegate { ShowRowLimit(); };
			m_listView.SelectedIndexChanged += delegate { ShowSelected(); };
			Controls.AddRange( new Control[] { m_listView, m_tbTitle, m_cbPriority, m_chkDone, m_dateDue, btnSave, btnLimit,
				new Label { Text = "Title", Location = new Point( 12, 218 ) }, new Label { Text = "Priority", Location = new Point( 12, 248 ) },
				new Label { Text = "Due", Location = new Point( 12, 308 ) } } );

			m_listView.InitListViewColumns( new CColumnDescriptor[] {
				new CColumnDescriptor( "Title", typeof( string ), HorizontalAlignment.Left, "title", false, 200 ),
				new CColumnDescriptor( "Priority", typeof( int ), HorizontalAlignment.Right, "priority", false, 70 ),
				new CColumnDescriptor( "Done", typeof( bool ), HorizontalAlignment.Left, "done", false, 60 ),
				new CColumnDescriptor( "Due", typeof( DateTime ), HorizontalAlignment.Left, "due", false, 100 ),
				new CColumnDescriptor( "Id", typeof( int ), HorizontalAlignment.Right, "id", true ) } );
			m_listView.EnableSorting = true;
			m_listView.FillData( ReadTasks() );

			m_tbTitle.QueryItems( m_dbObjectFactory, "SELECT DISTINCT title FROM example_task" );
			// The query yields three rows, each pairing a priority from 1 to 3 with a label, which
			// are the same numbers the seeding in CProgram stores as i % 3 + 1.
			m_cbPriority.QueryItems( m_dbObjectFactory, "SELECT 1, 'High' UNION SELECT 2, 'Normal' UNION SELECT 3, 'Low'" );
		}

		private List<CEntityBase> ReadTasks()
		{
			List<CEntityBase> tasks = new List<CEntityBase>();
			DbCommand dbCommand = m_dbObjectFactory.CreateCommand( SELECT_TASKS );
			// CreateCommand returns a command on a new, closed connection, so the connection is
			// opened here and closed only after the reader has been disposed.
			dbCommand.Connection.Open();
			using( DbDataReader reader = dbCommand.ExecuteReader() )
			{
				while( reader.Read() )
				{
					tasks.Add( new CTask( reader ) );
				}
			}
			dbCommand.Connection.Close();
			return tasks;
		}

		private void ShowSelected()
		{
			// MultiSelect is off, so the count is 0 or 1. When nothing is chosen, the controls
			// keep the previous row's values.
			if( m_listView.SelectedEntities.Count == 1 )
			{
				CEntityBase task = m_listView.SelectedEntities[0];
				m_tbTitle.DbValue = task.GetDbValue( "title" );
				m_cbPriority.DbValue = task.GetDbValue( "priority" );
				m_chkDone.DbValue = task.GetDbValue( "done" );
				m_dateDue.DbValue = task.GetDbValue( "due" );
				// UpdateControl fills each control from the value just assigned; the tests show
				// that it also leaves IsModified false.
				foreach( IDbControl dbControl in m_dbControls )
				{
					dbControl.UpdateControl();
				}
			}
		}

		/// <summary>
		/// Writes the controls back into the chosen row, where every one of them is valid.
		/// </summary>
		private void Save()
		{
			if( m_listView.SelectedIndices.Count == 1 )
			{
				bool bValid = true;
				foreach( IDbControl dbControl in m_dbControls )
				{
					// The non-short-circuit &= runs ValidateControl on every control, so each
					// failing control gets marked (the tests show a text box turning red), not
					// only the first one.
					bValid &= dbControl.ValidateControl();
				}
				if( bValid )
				{
					foreach( IDbControl dbControl in m_dbControls )
					{
						// Runs only when all four controls are valid, so a row is never written
						// back in part. The tests show UpdateData writing into the very value
						// objects assigned in ShowSelected, which belong to the chosen entity.
						dbControl.UpdateData();
					}
					m_listView.UpdateRow( m_listView.SelectedIndices[0] );
				}
			}
		}

		private void ShowRowLimit()
		{
			// MaxLines is 3, while the seeded table holds five rows. The dialog runs modally and
			// is disposed when it closes.
			using( MaxLinesLimitReachedDlg dlg = new MaxLinesLimitReachedDlg { MaxLines = 3, SelectCommand = SELECT_TASKS, DbObjectFactory = m_dbObjectFactory } )
			{
				dlg.ShowDialog( this );
			}
		}
	}
	#endregion CExampleForm
}
