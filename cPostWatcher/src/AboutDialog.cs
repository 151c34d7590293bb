/*
 * A fixed-size modal window that fills its two labels from the executing assembly's name and
 * version when it is constructed. Its one OK button acts as both the accept and the cancel button,
 * so Enter and Esc both close it with an OK result.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace cPostWatcher
{
	/// <summary>
	/// Shows the program's name and version, both read from the assembly.
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btOK;

		private System.ComponentModel.Container components = null;

		public AboutDialog()
		{
			// This must run before the labels are written, because the label fields are null until
			// InitializeComponent creates them.
			InitializeComponent();

			AssemblyName name = Assembly.GetExecutingAssembly().GetName();
			lblName.Text = name.Name;
			lblVersion.Text = "Version " + name.Version.ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblName.Location = new System.Drawing.Point(10, 15);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(240, 25);
			this.lblName.TabIndex = 0;
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(10, 45);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(240, 20);
			this.lblVersion.TabIndex = 1;
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(95, 80);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(70, 23);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			// 
			// AboutDialog
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(260, 112);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
