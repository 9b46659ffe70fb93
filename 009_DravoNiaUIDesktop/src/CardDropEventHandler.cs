/*
 * Declares a drop handler that returns Task, so callers can await each handler.
 */
using System.Threading.Tasks;

namespace DravoNia.UI.Desktop
{
    public delegate Task CardDropEventHandler(object sender, CardDropEventArgs e);
}
