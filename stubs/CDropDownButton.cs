// Stands in for the maker's library Allador.Windows.Controls, which cannot be had: written from
// what Allador.Windows.Controls.Db calls.
using System.Windows.Forms;

namespace Allador.Windows.Controls
{
	/// <summary>
	/// The button that drops a control's editor down; a plain Button showing its image.
	/// </summary>
	public class CDropDownButton : Button
	{
	}
}
