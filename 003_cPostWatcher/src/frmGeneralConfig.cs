// PLACEHOLDER: replaced by the dialogs issue
using System.Windows.Forms;

namespace cPostWatcher
{
	public class frmGeneralConfig : Form
	{
		public frmGeneralConfig(cGUICfg config)
		{
			Text = "General Configuration";
		}
	}
}
