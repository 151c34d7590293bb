/*
 * Edits the global server list Globals.servers, which is keyed by server name, through a list of
 * servers and a panel of fields. The field current links the two: selecting a row loads that
 * server into the fields, and New sets it to null and fills in defaults. Apply either creates a
 * server from the fields or updates the current one, re-adding it under its possibly changed name.
 * A new server is wired to the owner's log and started at once, and Remove aborts a server before
 * dropping it. Changes reach Globals.Save only when OK is clicked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using BririVik;
using Internet.NNTP.Client;

namespace cPostWatcher
{
	/// <summary>
	/// Form for adding, editing and removing the NNTP servers of Globals.servers.
	/// </summary>
	public class frmServers : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListView lvServers;
		private System.Windows.Forms.ColumnHeader nameColumnHeader;
		private System.Windows.Forms.ColumnHeader addressColumnHeader;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown nmudPort;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtAccount;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown nmudConnections;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown nmudPriority;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.NumericUpDown nmudRetry;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.NumericUpDown nmudReconnectTimeout;
		private System.Windows.Forms.CheckBox chkbActive;
		private System.Windows.Forms.CheckBox chkbUseProxy;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox txtProxyAddress;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.NumericUpDown nmudProxyPort;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btOK;

		private System.ComponentModel.Container components = null;

		// The server the fields show; null while a new one is entered.
		private cServer current = null;

		public frmServers()
		{
			InitializeComponent();

			show_servers();
			// The form opens in new-server mode, so an Apply before any row is selected creates a
			// server.
			btnNew_Click(null, null);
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lvServers = new System.Windows.Forms.ListView();
			this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.addressColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.nmudPort = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.txtAccount = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.nmudConnections = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.nmudPriority = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.nmudRetry = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.nmudReconnectTimeout = new System.Windows.Forms.NumericUpDown();
			this.chkbActive = new System.Windows.Forms.CheckBox();
			this.chkbUseProxy = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.txtProxyAddress = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.nmudProxyPort = new System.Windows.Forms.NumericUpDown();
			this.btnNew = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nmudPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudConnections)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudPriority)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudRetry)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudReconnectTimeout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudProxyPort)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lvServers);
			this.groupBox1.Location = new System.Drawing.Point(5, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(220, 300);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Servers";
			// 
			// lvServers
			// 
			this.lvServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.nameColumnHeader,
																						this.addressColumnHeader});
			this.lvServers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvServers.FullRowSelect = true;
			this.lvServers.HideSelection = false;
			this.lvServers.MultiSelect = false;
			this.lvServers.Name = "lvServers";
			this.lvServers.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvServers.TabIndex = 0;
			this.lvServers.View = System.Windows.Forms.View.Details;
			this.lvServers.SelectedIndexChanged += new System.EventHandler(this.lvServers_SelectedIndexChanged);
			// 
			// nameColumnHeader
			// 
			this.nameColumnHeader.Text = "Name";
			this.nameColumnHeader.Width = 90;
			// 
			// addressColumnHeader
			// 
			this.addressColumnHeader.Text = "Address";
			this.addressColumnHeader.Width = 120;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.txtName);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.txtAddress);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.nmudPort);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.txtAccount);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.txtPassword);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.nmudConnections);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.nmudPriority);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.nmudRetry);
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.nmudReconnectTimeout);
			this.groupBox2.Controls.Add(this.chkbActive);
			this.groupBox2.Controls.Add(this.chkbUseProxy);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Controls.Add(this.txtProxyAddress);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.nmudProxyPort);
			this.groupBox2.Location = new System.Drawing.Point(230, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(300, 300);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Server";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(100, 20);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(190, 20);
			this.txtName.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 46);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(90, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Address";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtAddress
			// 
			this.txtAddress.Location = new System.Drawing.Point(100, 46);
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.Size = new System.Drawing.Size(190, 20);
			this.txtAddress.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "Port";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudPort
			// 
			this.nmudPort.Location = new System.Drawing.Point(100, 72);
			this.nmudPort.Maximum = new System.Decimal(new int[] {65535, 0, 0, 0});
			this.nmudPort.Name = "nmudPort";
			this.nmudPort.Size = new System.Drawing.Size(70, 20);
			this.nmudPort.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 98);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(90, 20);
			this.label4.TabIndex = 6;
			this.label4.Text = "Account";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtAccount
			// 
			this.txtAccount.Location = new System.Drawing.Point(100, 98);
			this.txtAccount.Name = "txtAccount";
			this.txtAccount.Size = new System.Drawing.Size(190, 20);
			this.txtAccount.TabIndex = 7;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 124);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(90, 20);
			this.label5.TabIndex = 8;
			this.label5.Text = "Password";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(100, 124);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(190, 20);
			this.txtPassword.TabIndex = 9;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 150);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(90, 20);
			this.label6.TabIndex = 10;
			this.label6.Text = "Connections";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudConnections
			// 
			this.nmudConnections.Location = new System.Drawing.Point(100, 150);
			this.nmudConnections.Minimum = new System.Decimal(new int[] {1, 0, 0, 0});
			this.nmudConnections.Name = "nmudConnections";
			this.nmudConnections.Size = new System.Drawing.Size(50, 20);
			this.nmudConnections.TabIndex = 11;
			this.nmudConnections.Value = new System.Decimal(new int[] {1, 0, 0, 0});
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(160, 150);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(75, 20);
			this.label7.TabIndex = 12;
			this.label7.Text = "Priority";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudPriority
			// 
			this.nmudPriority.Location = new System.Drawing.Point(240, 150);
			this.nmudPriority.Maximum = new System.Decimal(new int[] {10, 0, 0, 0});
			this.nmudPriority.Name = "nmudPriority";
			this.nmudPriority.Size = new System.Drawing.Size(50, 20);
			this.nmudPriority.TabIndex = 13;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 176);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(90, 20);
			this.label8.TabIndex = 14;
			this.label8.Text = "Retries";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudRetry
			// 
			this.nmudRetry.Location = new System.Drawing.Point(100, 176);
			this.nmudRetry.Name = "nmudRetry";
			this.nmudRetry.Size = new System.Drawing.Size(50, 20);
			this.nmudRetry.TabIndex = 15;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(160, 176);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(75, 20);
			this.label9.TabIndex = 16;
			this.label9.Text = "Reconnect ms";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudReconnectTimeout
			// 
			this.nmudReconnectTimeout.Increment = new System.Decimal(new int[] {1000, 0, 0, 0});
			this.nmudReconnectTimeout.Location = new System.Drawing.Point(240, 176);
			this.nmudReconnectTimeout.Maximum = new System.Decimal(new int[] {600000, 0, 0, 0});
			this.nmudReconnectTimeout.Name = "nmudReconnectTimeout";
			this.nmudReconnectTimeout.Size = new System.Drawing.Size(50, 20);
			this.nmudReconnectTimeout.TabIndex = 17;
			// 
			// chkbActive
			// 
			this.chkbActive.Location = new System.Drawing.Point(8, 202);
			this.chkbActive.Name = "chkbActive";
			this.chkbActive.Size = new System.Drawing.Size(90, 20);
			this.chkbActive.TabIndex = 18;
			this.chkbActive.Text = "Active";
			// 
			// chkbUseProxy
			// 
			this.chkbUseProxy.Location = new System.Drawing.Point(100, 202);
			this.chkbUseProxy.Name = "chkbUseProxy";
			this.chkbUseProxy.Size = new System.Drawing.Size(190, 20);
			this.chkbUseProxy.TabIndex = 19;
			this.chkbUseProxy.Text = "Connect through proxy";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 228);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(90, 20);
			this.label10.TabIndex = 20;
			this.label10.Text = "Proxy address";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtProxyAddress
			// 
			this.txtProxyAddress.Location = new System.Drawing.Point(100, 228);
			this.txtProxyAddress.Name = "txtProxyAddress";
			this.txtProxyAddress.Size = new System.Drawing.Size(190, 20);
			this.txtProxyAddress.TabIndex = 21;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 254);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(90, 20);
			this.label11.TabIndex = 22;
			this.label11.Text = "Proxy port";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudProxyPort
			// 
			this.nmudProxyPort.Location = new System.Drawing.Point(100, 254);
			this.nmudProxyPort.Maximum = new System.Decimal(new int[] {65535, 0, 0, 0});
			this.nmudProxyPort.Name = "nmudProxyPort";
			this.nmudProxyPort.Size = new System.Drawing.Size(70, 20);
			this.nmudProxyPort.TabIndex = 23;
			// 
			// btnNew
			// 
			this.btnNew.Location = new System.Drawing.Point(5, 307);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(70, 23);
			this.btnNew.TabIndex = 2;
			this.btnNew.Text = "New";
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(80, 307);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(70, 23);
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "Remove";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(380, 307);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(70, 23);
			this.btnApply.TabIndex = 4;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(460, 307);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(70, 23);
			this.btOK.TabIndex = 5;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// frmServers
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(535, 337);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmServers";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Servers";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nmudPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudConnections)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudPriority)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudRetry)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudReconnectTimeout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudProxyPort)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void show_servers()
		{
			// Rows are always rebuilt from Globals.servers rather than patched; with Sorting set
			// to Ascending they appear ordered by name.
			lvServers.Items.Clear();
			foreach(cServer server in Globals.servers.Values)
			{
				ListViewItem li = new ListViewItem(new string[] {server.name, server.netAddress});
				li.Tag = server;
				lvServers.Items.Add(li);
			}
		}

		/// <summary>
		/// Splits "host:port" of the address into the text box and the port box; an address never set
		/// leaves both as they are.
		/// </summary>
		private static void show_address(cServerAddress address, TextBox txt, NumericUpDown nmud)
		{
			string host_port = address.netAddress;
			if(host_port == null)
				return;
			// The text box gets netNameAddress as it stands, while the port comes from netAddress.
			txt.Text = address.netNameAddress;
			// The port is taken from the text after the last colon, so "host:563" gives 563. If
			// there is no colon, the whole string is parsed and int.Parse throws unless it is
			// numeric. A port above 65535 makes setting Value throw ArgumentOutOfRangeException.
			nmud.Value = int.Parse(host_port.Substring(host_port.LastIndexOf(':') + 1));
		}

		private void lvServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// This event also fires when New clears the selection; with nothing selected, current
			// and the fields are left as they are.
			if(lvServers.SelectedItems.Count <= 0)
				return;

			current = (cServer)lvServers.SelectedItems[0].Tag;
			txtName.Text = current.name;
			show_address(current, txtAddress, nmudPort);
			txtAccount.Text = current.account.name;
			txtPassword.Text = current.account.password;
			// nmudConnections has a Minimum of 1, and setting Value below it throws, so a stored 0
			// is shown as 1.
			nmudConnections.Value = Math.Max(current.connections, 1);
			nmudPriority.Value = current.priority;
			nmudRetry.Value = current.number_of_retry;
			nmudReconnectTimeout.Value = current.reconnect_timeout;
			chkbActive.Checked = current.active;
			chkbUseProxy.Checked = current.use_proxy;
			// Cleared first because show_address leaves the box untouched when the proxy has no
			// address, which would otherwise keep the previous server's proxy text.
			txtProxyAddress.Text = "";
			show_address(current.proxy, txtProxyAddress, nmudProxyPort);
		}

		private void btnNew_Click(object sender, System.EventArgs e)
		{
			current = null;
			lvServers.SelectedItems.Clear();
			txtName.Text = "";
			txtAddress.Text = "";
			nmudPort.Value = 119;
			txtAccount.Text = "";
			txtPassword.Text = "";
			nmudConnections.Value = 2;
			nmudPriority.Value = 1;
			nmudRetry.Value = 3;
			nmudReconnectTimeout.Value = 5000;
			chkbActive.Checked = true;
			chkbUseProxy.Checked = false;
			txtProxyAddress.Text = "";
			nmudProxyPort.Value = 119;
			txtName.Focus();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(current == null)
				return;

			current.abort(true, 0);
			Globals.servers.RemoveAt(Globals.servers.IndexOfValue(current));
			show_servers();
			btnNew_Click(null, null);
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			string name = txtName.Text.Trim();
			string address = txtAddress.Text.Trim();

			if(name.Length == 0 || address.Length == 0)
			{
				MessageBox.Show(this, "Enter the server's name and address.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The list is keyed by name, and a second server of the same name would replace the first.
			if(Globals.servers.ContainsKey(name) && Globals.servers[name] != current)
			{
				MessageBox.Show(this, "A server named '" + name + "' exists already.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			cServer server = current;
			if(server == null)
				server = new cServer();
			else
				Globals.servers.RemoveAt(Globals.servers.IndexOfValue(server));

			server.name = name;
			// Value is a decimal, so the port is concatenated as its digits: "host" and 119 give
			// "host:119".
			server.netAddress = address + ":" + nmudPort.Value;
			server.account = new cLogin(txtAccount.Text, txtPassword.Text);
			server.connections = (int)nmudConnections.Value;
			server.priority = (int)nmudPriority.Value;
			server.number_of_retry = (int)nmudRetry.Value;
			server.reconnect_timeout = (int)nmudReconnectTimeout.Value;
			server.active = chkbActive.Checked;
			server.use_proxy = chkbUseProxy.Checked;
			// An empty proxy box leaves the server's existing proxy address unchanged; it does not
			// clear it.
			if(txtProxyAddress.Text.Trim().Length > 0)
				server.proxy.netAddress = txtProxyAddress.Text.Trim() + ":" + nmudProxyPort.Value;

			Globals.servers.Add(server.name, server);

			// A new server is set up the way the main form sets up the loaded ones at start.
			if(current == null)
			{
				// The Owner must be a MainForm: with no owner this throws NullReferenceException,
				// and with an owner of another type it throws InvalidCastException. In both cases
				// the server has already been added to Globals.servers.
				server.log()._event_log += new eventHandlerLog(((MainForm)this.Owner).formLogEventHandler);
				server.log().mask = Globals.log.mask;
				server.pool_path = "./pool/";
				server.start();
			}

			show_servers();
			// Reselecting the applied row fires SelectedIndexChanged, which sets current to this
			// server, so a second Apply edits it instead of creating a duplicate.
			foreach(ListViewItem li in lvServers.Items)
				li.Selected = (li.Tag == server);
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Only OK saves; closing the form another way keeps the edits and started servers in
			// memory without writing them.
			Globals.Save();
			this.Close();
		}
	}
}
