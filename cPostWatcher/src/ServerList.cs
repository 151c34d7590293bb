/*
 * Keeps cServer objects in a SortedList keyed by each server's ToString(), saves and loads them as
 * XML through the Items array, and orders server names by priority for callers that choose
 * servers. ServerPriorityListView shows servers as checked rows with Name and Priority columns.
 * Its mouse-down handler records the clicked item and position, and OnDoubleClick reads them to
 * place a combo box over the Priority cell. The same mouse-down sets a flag that the two check
 * handlers use to block check changes when the Priority column is clicked, so mouse-down must run
 * before either.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Internet.NNTP.Client;

namespace cPostWatcher {
public delegate void JobDataUpdatedHandler(Object sender, EventArgs args);
public delegate void JobEventHandler(object sender, JobEventArg e);
public delegate void PostDownloadEventHandler(object sender, PostDownloadEventArg e);
public delegate void PostUpdateEventHandler(object sender, PostUpdateEventArg e);
public delegate void PostUpdateGuiEventHandler(object sender, EventArgs e);
public delegate void postEventHandler(object sender, postEventArg e);
public delegate void readMessageEventHandler(object sender, readMessageEventArg e);

[XmlRoot("Servers")]
public class ServerList {
	protected SortedList _list;
	public ServerList() {
		_list = new SortedList();
	}
	/// <summary>
	/// Returns -1 if this object is already stored, found by IndexOfValue. Otherwise it returns the
	/// object's index after the list re-sorts by key. A different object with an existing
	/// ToString() key makes SortedList.Add throw.
	/// </summary>
	public int Add(object val) {
		if (_list.IndexOfValue(val) >= 0) return -1;
		_list.Add(val.ToString(), val);
		return _list.IndexOfValue(val);
	}
	/// <summary>
	/// Returns the index the value had before removal, or -1 when it was not present.
	/// </summary>
	public int Remove(object val) {
		int index = _list.IndexOfValue(val);
		if (index != -1) _list.RemoveAt(index);
		return index;
	}
	/// <summary>
	/// Hidden from XmlSerializer, which reads and writes the servers through Items instead.
	/// </summary>
	[XmlIgnore()]
	public SortedList list {
		get {
			return _list;
		}
		set {
			this._list = value;
		}
	}
	/// <summary>
	/// Builds the name list by insertion: each server goes before the first placed name with a
	/// strictly higher priority number, otherwise at the end, so ties keep key order. Example:
	/// A(2), B(1), C(2) gives [A], then [B, A], then [B, A, C].
	/// </summary>
	public static ArrayList SortedByPriority(SortedList serv, bool active_only) {
		ArrayList	res;
		res = new ArrayList();
		foreach(cServer server in serv.Values) {
			if (active_only && !server.active) continue;
			if (res.Count <= 0) {
				res.Insert(0, server.name);
				continue;
			}
			foreach(string name in res) {
				// Already placed servers are looked up in serv by their name, not by their
				// ToString() key.
				if (server.priority < ((cServer)serv[name]).priority) {
					res.Insert(res.IndexOf(name), server.name);
					break;
				}
			}
			if (!res.Contains(server.name)) res.Add(server.name);
		}
		return res;
	}
	public static cServer[,] priorityMatrix(SortedList servs) {
		int			pr;
		int			n;
		cServer[,]	tmp;
		ArrayList	list;

		// Starting at 1000 means any server whose priority is 1000 or more never sets pr. With no
		// active server, pr stays 1000, n is 0 and the matrix comes back with no rows.
		pr = 1000;
		foreach(cServer srv in servs.Values) {
			if (srv.active && srv.priority < pr) pr = srv.priority;
		}
		n = 0;
		foreach(cServer srv in servs.Values) {
			if (srv.active && srv.priority == pr) n++;
		}
		// Columns are sized by every server, but only active ones are filled, so with inactive
		// servers the trailing cells of each row stay null.
		tmp = new cServer[n, servs.Count];
		list = SortedByPriority(servs, true);
		for(int i=0; i<n; i++) {
			int j=0;
			foreach(string name in list) {
				tmp[i, j++] = (cServer)servs[name];
			}
			// Rotates the list by moving the first top-priority name to index n, just past the
			// other n-1 top-priority names, so each row starts with a different one. Example: with
			// three servers at priority 1 and n = 3, rows begin with A, then B, then C.
			list.Insert(n, list[0]);
			list.RemoveAt(0);
		}
		return tmp;
	}
	public ArrayList SortedByPriority(bool active_only) {
		return SortedByPriority(this._list, active_only);
	}
	/// <summary>
	/// The setter clears the list and re-adds each deserialized server under its ToString() key.
	/// </summary>
	[XmlArray("Servers")]
	[XmlArrayItem("Server")]
	public cServer[] Items {
		get {
			cServer[] items;
			items = new cServer[this._list.Count];
			for (int i = 0; i < this._list.Count; ++i) items[i] = (cServer)this._list.GetByIndex(i);
			return items;
		}
		set {
			_list.Clear();
			for (int i = 0; i < value.Length; ++i) _list.Add(value[i].ToString(), value[i]);
		}
	}
	public static XmlSerializer serializer = new XmlSerializer(typeof(ServerList));
	/// <summary>
	/// Returns null on any read or parse failure; the exception is only written to Trace.
	/// </summary>
	public static ServerList Load(string filePath) {
		ServerList cfg = null;
		XmlTextReader textReader = null;
		try {
			textReader = new XmlTextReader(filePath);
			// With no resolver, external resources such as DTDs referenced by the file are not
			// fetched.
			textReader.XmlResolver = null;
			cfg = (ServerList) serializer.Deserialize(textReader);
		} catch (Exception ex) {
			Trace.WriteLine (ex.ToString());
		} finally {
			if (textReader != null) textReader.Close();
		}
		return cfg;
	}
	/// <summary>
	/// Failures are only written to Trace, so a caller cannot tell whether the file was written.
	/// </summary>
	public void Save(string filePath) {
		XmlTextWriter textWriter = null;
		try {
			textWriter = new XmlTextWriter (filePath, Encoding.Default);
			textWriter.Formatting = Formatting.Indented;
			serializer.Serialize(textWriter, this);
		} catch (Exception ex) {
			Trace.WriteLine (ex.ToString());
		} finally {
			if (textWriter != null) textWriter.Close();
		}
	}
}
public class ServerPriorityListView : System.Windows.Forms.ListView {
	private System.Windows.Forms.ColumnHeader clmnServerName;
	private System.Windows.Forms.ColumnHeader clmnPriority;
	
	private System.ComponentModel.Container components = null;
	private int _X = 0;
	private int _Y = 0;
	private int subItemSelected = 0;
	/// <summary>
	/// Item under the last mouse-down. It is null when the click missed every row.
	/// </summary>
	private ListViewItem li; 
	private System.Windows.Forms.ComboBox cmbBox = new ComboBox();
	private string subItemText;
	/// <summary>
	/// False while the last mouse-down fell in the Priority column, so that click cannot toggle the
	/// checkbox.
	/// </summary>
	private bool EnableCheckChange = true;
	
	/// <summary>
	/// Style bits read through GetWindowLong to tell whether a scroll bar is showing.
	/// </summary>
	const int WS_HSCROLL=0x00100000;
	const int WS_VSCROLL=0x00200000; 
	const int GWL_STYLE = -16;
	[System.Runtime.InteropServices.DllImport("user32", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	static extern int GetWindowLong(IntPtr hwnd, int nIndex);

	public ServerPriorityListView() {
		InitializeComponent();
		cmbBox.Items.Add("1");
		cmbBox.Items.Add("2");
		cmbBox.Items.Add("3");
		cmbBox.Items.Add("4");
		cmbBox.Items.Add("5");
		cmbBox.Items.Add("6");
		cmbBox.Items.Add("7");
		cmbBox.Items.Add("8");
		cmbBox.Items.Add("9");
		cmbBox.Items.Add("10");
		// The combo box stays zero-sized and hidden until OnDoubleClick sizes it over a cell.
		cmbBox.Size = new System.Drawing.Size(0, 0);
		cmbBox.Location = new System.Drawing.Point(0, 0);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {this.cmbBox});
	
		cmbBox.SelectedIndexChanged += new EventHandler(CmbSelected);
		cmbBox.LostFocus += new EventHandler(CmbFocusOver);
		cmbBox.KeyPress += new KeyPressEventHandler(CmbKeyPress);
		cmbBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		cmbBox.BackColor = System.Drawing.Color.LightSkyBlue;
		cmbBox.DropDownStyle = ComboBoxStyle.DropDownList;
		cmbBox.Hide();
		this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HandlerMouseDown);
	}
	protected override void Dispose( bool disposing ) {
		if( disposing ) {
			if (components != null) components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent() {
		this.clmnServerName = new System.Windows.Forms.ColumnHeader();
		this.clmnPriority = new System.Windows.Forms.ColumnHeader();
		
		this.clmnServerName.Text = "Name";
		this.clmnPriority.Text = "Priority";
		this.clmnPriority.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
		this.CheckBoxes = true;
		this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.clmnServerName, this.clmnPriority});
		this.View = System.Windows.Forms.View.Details;
		this.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ServerPriorityListView_ItemCheck);
		this.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.ServerPriorityListView_ItemChecked);
	}
	/// <summary>
	/// Enter or Escape only hides the box; any choice was already written by CmbSelected.
	/// </summary>
	private void CmbKeyPress(object sender, KeyPressEventArgs e) {
		if (e.KeyChar == '\r' || e.KeyChar == (char)Keys.Escape) {
			cmbBox.Hide();
		}
	}
	/// <summary>
	/// Every selection change is written into the cell at once, without waiting for the box to
	/// close.
	/// </summary>
	private void CmbSelected(object sender, System.EventArgs e) {
		int index = cmbBox.SelectedIndex;
		if (index >= 0) {
			string s = cmbBox.Items[index].ToString();
			li.SubItems[subItemSelected].Text = s;
		}
	}
	private void CmbFocusOver(object sender, System.EventArgs e) {
		cmbBox.Hide();
	}
	/// <summary>
	/// Sums column widths to find the column under the mouse-down x. Example: widths 100 and 60
	/// with x = 130 end at column 1 with lft = 100 and rt = 160. If x matches no column, the
	/// previous subItemSelected is kept.
	/// </summary>
	protected override void OnDoubleClick (EventArgs e) {
		int i;
		int x;
		int lft;
		int rt;
	
		base.OnDoubleClick (e);
		x = _X;
		lft = 0;
		rt = 0;
		for (i = 0; i < this.Columns.Count; ++i) {
			rt = rt + this.Columns[i].Width;
			if (x > lft && x < rt) {
				subItemSelected = i;
				break;
			}
			lft = rt;
		}
		subItemText = li.SubItems[subItemSelected].Text;
		string colName = this.Columns[subItemSelected].Text;
		if (colName == "Priority") {
			cmbBox.Size = new System.Drawing.Size(rt - lft, li.Bounds.Bottom - li.Bounds.Top); 
			cmbBox.Location = new System.Drawing.Point(lft, li.Bounds.Y);
			cmbBox.Show();
			cmbBox.Text = subItemText; 
			cmbBox.SelectAll();
			cmbBox.Focus();
			cmbBox.DroppedDown=true;
		}
	}
	/// <summary>
	/// Runs before the double-click and check events for a click, storing li and _X for them and
	/// resetting EnableCheckChange.
	/// </summary>
	public void HandlerMouseDown(object sender, MouseEventArgs e) {
		li = base.GetItemAt(e.X, e.Y); 
		this._X = e.X;
		this._Y = e.Y;
		
		int x = _X;
		int lft = 0;
		int i;
		int rt = 0;
		EnableCheckChange = true;
		
		for (i=0; i < this.Columns.Count; ++i) {
			rt = rt + this.Columns[i].Width;
			if (x > lft && x < rt) {
				if (this.Columns[i].Text != "Priority") break;
				EnableCheckChange = false;
				return;		// Don't allow check change on priority clicking
			}
			lft = rt;
		}
	}
	protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe) {
		base.OnPaint(pe);
	}
	
	/// <summary>
	/// Setting NewValue back to CurrentValue cancels the toggle.
	/// </summary>
	private void ServerPriorityListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {
		if (!EnableCheckChange) e.NewValue = e.CurrentValue;
	}
	private void ServerPriorityListView_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e) {
		// Mono changes the check even when ItemCheck put back the current value; undo it here.
		if (EnableCheckChange) return;
		// Re-enabling lets the corrective toggle pass ItemCheck and return early from this
		// handler, then the block is restored.
		EnableCheckChange = true;
		e.Item.Checked = !e.Item.Checked;
		EnableCheckChange = false;
	}
	
	static internal bool IsVerticalScrollBarVisible(Control ctrl) {
		// Without a window handle there is no style to read, so it reports no scroll bar.
		if (!ctrl.IsHandleCreated) return false;
		return (GetWindowLong(ctrl.Handle, GWL_STYLE) & WS_VSCROLL) != 0;
	}
	public void SetColumnSize() {
		System.Drawing.Graphics g = this.CreateGraphics();
		System.Drawing.SizeF fs = g.MeasureString(clmnPriority.Text, this.Font);
		g.Dispose();
		// Priority gets 1.2 times its header text width. The name column takes the rest, less the
		// scroll bar width and 5 pixels. Example: control width 300, w = 48 and no scroll bar
		// gives 300 - 48 - 5 = 247.
		int w = (int)(fs.Width * 1.2);
		clmnPriority.Width = w;
		int vScrollBarWidth = (IsVerticalScrollBarVisible(this) ? SystemInformation.VerticalScrollBarWidth+5 : 5);
		clmnServerName.Width = ((this.Width - w) - vScrollBarWidth);
	}
}
}
