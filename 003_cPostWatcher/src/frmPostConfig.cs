// PLACEHOLDER: replaced by the dialogs issue
using System.Collections;
using System.Windows.Forms;

namespace cPostWatcher
{
	public class frmPostConfig : Form
	{
		public SortedList servers;

		public frmPostConfig(PostWatch pw)
		{
			Text = "Post Configuration";
		}
	}
}
