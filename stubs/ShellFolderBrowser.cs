// Stand-in for the ShellFolderBrowser of an outside control library; not the original. It wraps the WinForms FolderBrowserDialog.
using System.ComponentModel;
using System.Windows.Forms;

namespace CP.Windows.Forms
{
	public class ShellFolderBrowser : Component
	{
		FolderBrowserDialog _dialog = new FolderBrowserDialog();

		public DialogResult ShowDialog() { return _dialog.ShowDialog(); }
		public string FolderPath { get { return _dialog.SelectedPath; } }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_dialog.Dispose();
			base.Dispose(disposing);
		}
	}
}
