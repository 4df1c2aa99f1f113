using System.Data;
using Xunit;

namespace Mordor.Tests
{
	public class FormPostilTests
	{
		private string Html;
		private string Message;

		private FormPostil NewPostil(string UHID, string Text)
		{
			FormPostil.DBPostil = TestDatabase.Open();
			FormPostil Postil = new FormPostil();
			Postil.PostilUHID = UHID;
			Postil.PostilTitle = "入院记录";
			Postil.BasicDoctor = "";
			Postil.PostilSignComputerName = "WARD-1";
			Postil.PostilSignComputerIP = "127.0.0.1";
			Postil.ModifyTo = Text;
			Postil.PostilOK += delegate(object sender, System.EventArgs e) { Html = (string)sender; };
			Postil.UserMessage += delegate(object sender, System.EventArgs e) { Message = (string)sender; };
			return Postil;
		}

		[Fact]
		public void SignsAnAnnotation()
		{
			TestDatabase.AddDoctor("postil1", "王医生", "pw1", "2");
			FormPostil Postil = NewPostil("P-1", "请复查血常规");

			TestDatabase.Sign(Postil, "postil1", "pw1");

			Assert.StartsWith("<IMG id=\"Revision\" alt=\"王医生", Html);
			Assert.Contains("请复查血常规", Html);
			DataTable Rows = TestDatabase.Signed("P-1");
			Assert.Equal(1, Rows.Rows.Count);
			Assert.Equal(3, (int)Rows.Rows[0]["SIGN_TYPE"]);
			Assert.Equal("入院记录", Rows.Rows[0]["SIGN_TITLE"]);
		}
	}
}
