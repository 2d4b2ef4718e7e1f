using System.Windows.Forms;

using PlatformCore.Culture;

namespace PlatformCore.UIScreens.Controls
{
	/// <summary>
	/// Enhanced label
	/// This class will provide the direction and alignment for text in a string length based on
	/// whether a right to left culture has been detected.
	/// </summary>
	public class PathLabel : Label
	{
		/// <summary>
		/// constructor
		/// </summary>
		public PathLabel()
		{
		}

		/// <summary>
		/// override the OnPaint method
		/// </summary>
		/// <param name="e">PaintEventArgs</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Covers whatever the base Label drew, so only the DrawText output below remains
			// visible.
			using (System.Drawing.SolidBrush tBrush = new System.Drawing.SolidBrush(BackColor))
				e.Graphics.FillRectangle(tBrush, ClientRectangle);

			if (PlatformCore.Culture.RightToLeft.UseRightToLeftCulture())
			{
				// Each paint in a right-to-left culture also writes a log line from
				// UseRightToLeftCulture.
				TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.Right | TextFormatFlags.RightToLeft | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
			}
			else
			{
				// Left-aligned; WordBreak wraps long text within ClientRectangle.
				TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
			}
		}
	}
}
