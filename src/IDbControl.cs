using Allador.Data.Common;

namespace Allador.Windows.Controls.Db
{
	#region IDbControl

	/// <summary>
	/// Contract for controls bound to a CDbValueBase. UpdateControl copies the value to the
	/// display, and UpdateData copies it back.
	/// </summary>
	public interface IDbControl
	{
		CDbValueBase DbValue
		{
			get;
			set;
		}

		bool ErrorState
		{
			get;
			set;
		}

		bool NoUserInput
		{
			get;
			set;
		}

		/// <summary>
		/// The text currently shown, which can differ from DbValue until UpdateData runs.
		/// </summary>
		string CurrentValueAsString
		{
			get;
		}

		// Validate input from user, determine redraw flag
		bool ValidateControl();

		// Display DbValue
		void UpdateControl();

		// Get user input, Copy data from user control to CDbValue
		bool UpdateData();

		// Determine if user changed the value in control
		// Indicate menus which might be enabled (save, undo, ...)
		bool IsModified();
	}
	#endregion IDbControl

	// Allow dynamic forms to query and set user settings in common menu and dialog
	public interface IDbMultiControl : IDbControl
	{
		CDbValueBase GetDbValue( int index );

		void SetDbValue( int index, CDbValueBase v );

		int GetNumDbValues();

		// Serialize internal settings (check boxes in options dlg, radio buttons)
		object GetSettingsSerializable();

		// Apply settings
		void SetSettingsSerializable( object settings );
	}
}
