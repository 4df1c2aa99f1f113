/*
 * Checks that FormToolTip.SetToolTip stores the text in its private textBoxToolTip and sizes the
 * box to hold every line. The test measures each line in Verdana 8.25 itself and requires a height
 * of at least line count times the widest line's height, and a width of at least the widest width.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Mordor.Tests
{
	public class FormToolTipTests
	{
		[Fact]
		public void TakesTheTextAndGrowsSoThatEveryLineFits()
		{
			FormToolTip Tip = new FormToolTip();
			string[] Lines = { "体温 37.2℃", "脉搏 80次/分", "血压 120/80 mmHg" };

			Tip.SetToolTip(string.Join("\n", Lines));

			TextBox Box = (TextBox)TestDatabase.Member(Tip, "textBoxToolTip");
			Assert.Equal(string.Join("\n", Lines), Box.Text);
			// 与 SetToolTip 同样量出最宽的一行, 文本框须放得下所有行.
			SizeF Widest = new SizeF(0, 0);
			using (Graphics Canvas = Tip.CreateGraphics())
				foreach (string Line in Lines)
				{
					SizeF Size = Canvas.MeasureString(Line, new Font("Verdana", (float)8.25, FontStyle.Regular));
					if (Size.Width > Widest.Width)
						Widest = Size;
				}
			Assert.True(Box.Height >= (int)(Lines.Length * Widest.Height), Box.Height + " < " + Lines.Length * Widest.Height);
			Assert.True(Box.Width >= (int)Widest.Width, Box.Width + " < " + Widest.Width);
		}
	}
}
