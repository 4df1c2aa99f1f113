using System.Windows.Forms;
using Xunit;

namespace Mordor.Tests
{
	public class FormToolTipTests
	{
		[Fact]
		public void TakesTheTextAndGrowsWithItsLines()
		{
			FormToolTip Tip = new FormToolTip();
			Tip.SetToolTip("体温正常");
			int OneLine = Tip.Height;

			Tip.SetToolTip("体温正常\n脉搏80次/分\n血压120/80");

			Assert.Equal("体温正常\n脉搏80次/分\n血压120/80", ((TextBox)TestDatabase.Member(Tip, "textBoxToolTip")).Text);
			Assert.True(Tip.Height > 2 * OneLine);
		}
	}
}
