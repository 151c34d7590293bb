// PLACEHOLDER: replaced by the dialogs issue
using System.Windows.Forms;

namespace cPostWatcher
{
	public class frmServers : Form
	{
		public frmServers()
		{
			Text = "Servers";
		}
	}
}
