// Stand-in for the TextUtil helper of an outside library; not the original.
using System.Drawing;

namespace ApprenticeLibrary.General
{
	public class TextUtil
	{
		public static Size GetTextSize(Graphics graphics, string text, Font font)
		{
			return Size.Ceiling(graphics.MeasureString(text, font));
		}
	}
}
