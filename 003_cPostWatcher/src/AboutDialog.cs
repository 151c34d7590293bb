// PLACEHOLDER: replaced by the dialogs issue
using System.Windows.Forms;

namespace cPostWatcher
{
	public class AboutDialog : Form
	{
		public AboutDialog()
		{
			Text = "About";
		}
	}
}
