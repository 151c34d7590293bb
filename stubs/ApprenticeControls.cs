// Stand-in for the progress tree and progress panel controls of an outside control library; not the original.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ApprenticeControls
{
	/// <summary>
	/// A TreeView whose ProgressTreeNode items draw a bar of their percent behind their text.
	/// </summary>
	public class ProgressTreeView : TreeView
	{
		int _maxDepth = 1, _nodeHeight = 20, _barHeight = 16, _itemWidth = 100;

		public ProgressTreeView(IContainer container)
		{
			if (container != null)
				container.Add(this);
			DrawMode = TreeViewDrawMode.OwnerDrawText;
		}

		/// <summary>Nodes deeper than this draw no bar.</summary>
		public int MaxDepth { get { return _maxDepth; } set { _maxDepth = value; Invalidate(); } }
		public int NodeHeight { get { return _nodeHeight; } set { _nodeHeight = value; } }
		public int ProgressBarHeight { get { return _barHeight; } set { _barHeight = value; Invalidate(); } }
		/// <summary>Least width of a bar.</summary>
		public int ItemWidth { get { return _itemWidth; } set { _itemWidth = value; Invalidate(); } }
		public bool AutoResize { get; set; }
		public bool EqualNodes { get; set; }

		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			ProgressTreeNode node = e.Node as ProgressTreeNode;
			if (node == null || e.Node.Level >= _maxDepth || e.Bounds.IsEmpty)
			{
				e.DrawDefault = true;
				base.OnDrawNode(e);
				return;
			}
			Font font = e.Node.NodeFont != null ? e.Node.NodeFont : Font;
			int width = System.Math.Max(_itemWidth, TextRenderer.MeasureText(e.Node.Text, font).Width + 4);
			int height = System.Math.Min(_barHeight, e.Bounds.Height);
			Rectangle bar = new Rectangle(e.Bounds.X, e.Bounds.Y + (e.Bounds.Height - height) / 2, width, height);
			using (Brush back = new SolidBrush(node.BackgroundColor))
				e.Graphics.FillRectangle(back, bar);
			using (Brush fore = new SolidBrush(node.ForegroundColor))
				e.Graphics.FillRectangle(fore, bar.X, bar.Y, bar.Width * node.percent / 100, bar.Height);
			e.Graphics.DrawRectangle((e.State & TreeNodeStates.Selected) != 0 ? SystemPens.Highlight : SystemPens.ControlDark, bar.X, bar.Y, bar.Width - 1, bar.Height - 1);
			TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bar, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}

	/// <summary>
	/// A tree node with a percent (0-100) and the colours of its bar.
	/// </summary>
	public class ProgressTreeNode : TreeNode
	{
		int _percent;
		Color _foreground = Color.SkyBlue, _background = SystemColors.Window;
		int _updating;

		public int percent { get { return _percent; } set { _percent = System.Math.Max(0, System.Math.Min(100, value)); Repaint(); } }
		public Color ForegroundColor { get { return _foreground; } set { _foreground = value; Repaint(); } }
		public Color BackgroundColor { get { return _background; } set { _background = value; Repaint(); } }

		/// <summary>Holds repaints until EndUpdate.</summary>
		public void BeginUpdate() { _updating++; }
		public void EndUpdate() { if (_updating > 0) _updating--; Repaint(); }

		void Repaint()
		{
			if (_updating == 0 && TreeView != null && TreeView.IsHandleCreated)
				TreeView.Invalidate();
		}
	}

	/// <summary>
	/// A panel with a label and a progress bar beside it.
	/// </summary>
	public class ProgressBarPanel : UserControl
	{
		Label _label = new Label();
		ProgressBar _bar = new ProgressBar();

		public ProgressBarPanel()
		{
			_label.Dock = DockStyle.Left;
			_label.Width = 48;
			_label.TextAlign = ContentAlignment.MiddleRight;
			_bar.Dock = DockStyle.Fill;
			Controls.Add(_bar);
			Controls.Add(_label);
		}

		public int Value { get { return _bar.Value; } set { _bar.Value = System.Math.Max(0, System.Math.Min(100, value)); } }
		public override string Text { get { return _label.Text; } set { _label.Text = value; } }

		public void Show(string text, int value)
		{
			Text = text;
			Value = value;
		}
	}
}
