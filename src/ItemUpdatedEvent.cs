/*
 * Declares an event-handler delegate that takes a sender and plain EventArgs.
 */
using System;

namespace Allador.Windows.Controls.Db
{
    public delegate void ItemUpdatedEventHandler(object sender, EventArgs e);
}
