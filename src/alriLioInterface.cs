using System.Drawing.Printing;
using System.Windows.Forms;
using AlriLio.Utils.Common;

namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// Callback that returns the window currently active in the application.
    /// </summary>
    public delegate Form ActiveFormHandler();
}
