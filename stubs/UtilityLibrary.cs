// Stand-in for the ProgressBarEx control of an outside control library; not the original.
using System.Drawing;
using System.Windows.Forms;

namespace UtilityLibrary.WinControls
{
	/// <summary>
	/// A progress bar that paints Value (0-100) in its own colours, with an optional text.
	/// </summary>
	public class ProgressBarEx : Control
	{
		int _value;
		bool _showText, _smooth, _border3D;
		Border3DStyle _borderStyle = Border3DStyle.Sunken;
		Color _border = SystemColors.ControlDark, _background = SystemColors.Control, _foreground = Color.LightBlue;
		string _text = "";

		public ProgressBarEx()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public int Value { get { return _value; } set { _value = System.Math.Max(0, System.Math.Min(100, value)); Invalidate(); } }
		public bool ShowProgressText { get { return _showText; } set { _showText = value; Invalidate(); } }
		public bool Smooth { get { return _smooth; } set { _smooth = value; Invalidate(); } }
		public bool Enable3DBorder { get { return _border3D; } set { _border3D = value; Invalidate(); } }
		public Border3DStyle Border3D { get { return _borderStyle; } set { _borderStyle = value; Invalidate(); } }
		public Color BorderColor { get { return _border; } set { _border = value; Invalidate(); } }
		public Color BackgroundColor { get { return _background; } set { _background = value; Invalidate(); } }
		public Color ForegroundColor { get { return _foreground; } set { _foreground = value; Invalidate(); } }
		public string ProgressText { get { return _text; } set { _text = value; Invalidate(); } }

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			using (Brush back = new SolidBrush(_background))
				e.Graphics.FillRectangle(back, r);
			Rectangle inner = Rectangle.Inflate(r, -2, -2);
			int width = inner.Width * _value / 100;
			using (Brush fore = new SolidBrush(_foreground))
			{
				if (_smooth)
					e.Graphics.FillRectangle(fore, inner.X, inner.Y, width, inner.Height);
				else // blocks of 8 pixels with a 2 pixel gap
					for (int x = 0; x + 8 <= width; x += 10)
						e.Graphics.FillRectangle(fore, inner.X + x, inner.Y, 8, inner.Height);
			}
			if (_border3D)
				ControlPaint.DrawBorder3D(e.Graphics, r, _borderStyle);
			else
				using (Pen pen = new Pen(_border))
					e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
			if (_showText && _text != null)
				TextRenderer.DrawText(e.Graphics, _text, Font, r, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}
