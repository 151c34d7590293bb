/*
 * Declares a callback type taking the form, a PostWatch and an expand flag.
 */
using System.Windows.Forms;

namespace cPostWatcher
{
public partial class MainForm : System.Windows.Forms.Form
{
	public delegate void ShowPostWatch(MainForm form, PostWatch post, bool expand);
}

}
