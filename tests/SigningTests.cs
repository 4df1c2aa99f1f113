/*
 * End-to-end signing tests for FormPostil and FormRevision against the test database. Each test
 * adds doctors to MEDIC_BASE, fills a form's properties and submits credentials through
 * TestDatabase.Sign. It then checks the HTML from the OK event, the UserMessage text and the rows
 * in SIGNING_TRACKER. The constructor resets the shared static data service and clears
 * PasswordReadable, so a setting made by one test does not reach the next. Html and Message stay
 * null unless an event fires.
 */
using System;
using System.Data;
using Xunit;

namespace Mordor.Tests
{
	public class SigningTests
	{
		private string Html;
		private string Message;

		public SigningTests()
		{
			FormPostil.DBPostil = TestDatabase.Open();
			FormRevision.DBRevision = FormPostil.DBPostil;
			FormPostil.PasswordReadable = null;
			FormRevision.PasswordReadable = null;
		}

		private void KeepHtml(object sender, EventArgs e)
		{
			Html = (string)sender;
		}

		private void KeepMessage(object sender, EventArgs e)
		{
			Message = (string)sender;
		}

		private FormPostil NewPostil(string UHID, string Text, string BasicDoctor)
		{
			FormPostil Postil = new FormPostil();
			Postil.PostilUHID = UHID;
			Postil.PostilTitle = "入院记录";
			Postil.BasicDoctor = BasicDoctor;
			Postil.PostilSignComputerName = "WARD-1";
			Postil.PostilSignComputerIP = "127.0.0.1";
			Postil.ModifyTo = Text;
			Postil.PostilOK += new EventHandler(KeepHtml);
			Postil.UserMessage += new EventHandler(KeepMessage);
			return Postil;
		}

		private FormRevision NewRevision(string UHID, string Old, string New, string BasicDoctor)
		{
			FormRevision Revision = new FormRevision();
			Revision.RevisionUHID = UHID;
			Revision.RevisionTitle = "病程记录";
			Revision.BasicDoctor = BasicDoctor;
			Revision.RevisionSignComputerName = "WARD-1";
			Revision.RevisionSignComputerIP = "127.0.0.1";
			Revision.ForModifying = Old;
			Revision.ModifyTo = New;
			Revision.RevisionOK += new EventHandler(KeepHtml);
			Revision.UserMessage += new EventHandler(KeepMessage);
			return Revision;
		}

		[Fact]
		public void SignsAnAnnotation()
		{
			// The stored password is UHIDCoded("pw1") while "pw1" is typed, so the test expects
			// the form to code the typed password before checking it.
			TestDatabase.AddDoctor("postil1", "王医生", new FormPostil().UHIDCoded("pw1"), "2");

			TestDatabase.Sign(NewPostil("P-1", "请复查血常规", ""), "postil1", "pw1");

			Assert.StartsWith("<IMG id=\"Revision\" alt=\"王医生", Html);
			Assert.Contains("请复查血常规", Html);
			DataTable Rows = TestDatabase.Signed("P-1");
			Assert.Equal(1, Rows.Rows.Count);
			// An annotation is recorded with SIGN_TYPE 3 and the form title as SIGN_TITLE.
			Assert.Equal(3, (int)Rows.Rows[0]["SIGN_TYPE"]);
			Assert.Equal("入院记录", Rows.Rows[0]["SIGN_TITLE"]);

			// Here BasicDoctor is the signer himself, so the ranks are equal. The text's < and
			// quotes must come out as &lt; and &quot; inside the image's alt attribute.
			TestDatabase.Sign(NewPostil("P-2", "WBC<4.0 \"急\"", "postil1"), "postil1", "pw1");
			Assert.Contains(" WBC&lt;4.0 &quot;急&quot;\" src=", Html);
			Assert.Equal(1, TestDatabase.Signed("P-2").Rows.Count);
		}

		[Fact]
		public void SignsARevision()
		{
			TestDatabase.AddDoctor("revision1", "陈医生", new FormRevision().UHIDCoded("pw2"), "2");

			FormRevision Revision = NewRevision("R-1", "发热38.5℃", "体温正常", "");
			// The wrong password is tried first on the same form. The later correct attempt still
			// leaves exactly one row, so the failed attempt writes nothing.
			TestDatabase.Sign(Revision, "revision1", "wrong");
			TestDatabase.Sign(Revision, "revision1", "pw2");

			Assert.StartsWith("<IMG id=\"Revision\" alt=\"陈医生", Html);
			Assert.Contains("<STRIKE><FONT color=\"#FF0000\">发热38.5℃</FONT></STRIKE>体温正常<IMG", Html);
			DataTable Rows = TestDatabase.Signed("R-1");
			Assert.Equal(1, Rows.Rows.Count);
			// A revision's SIGN_TITLE is the title, " §§ ", then old→new.
			Assert.Equal("病程记录 §§ 发热38.5℃→体温正常", Rows.Rows[0]["SIGN_TITLE"]);
		}

		[Fact]
		public void EmptyTextRaisesUserMessageAndSignsNothing()
		{
			TestDatabase.AddDoctor("empty1", "刘医生", "pw5", "2");

			// Two spaces count as empty text, and a revision with empty new text is refused with
			// its own message.
			TestDatabase.Sign(NewPostil("E-1", "  ", ""), "empty1", "pw5");
			Assert.Equal("没有填写将标注的内容。", Message);

			TestDatabase.Sign(NewRevision("E-1", "发热", "", ""), "empty1", "pw5");
			Assert.Equal("目前没有输入要修改的内容。", Message);

			// Neither refused attempt raised the OK event.
			Assert.Null(Html);
			Assert.Equal(0, TestDatabase.Signed("E-1").Rows.Count);
		}

		[Fact]
		public void WrongPasswordSignsNothing()
		{
			TestDatabase.AddDoctor("wrong1", "吴医生", "right", "2");

			TestDatabase.Sign(NewPostil("W-1", "请复查", ""), "wrong1", "wrong");
			TestDatabase.Sign(NewRevision("W-1", "发热", "体温正常", ""), "wrong1", "wrong");

			Assert.Null(Html);
			Assert.Equal(0, TestDatabase.Signed("W-1").Rows.Count);
		}

		[Fact]
		public void WithBasicDoctorRevisionCodesThePasswordUnlessReadable()
		{
			TestDatabase.AddDoctor("basic1", "原医生", "x", "2");
			// The signers have rank 3 against basic1's rank 2, so the title check passes. Only the
			// password form differs: coded for coded1, plain for plain1.
			TestDatabase.AddDoctor("coded1", "孙医生", new FormRevision().UHIDCoded("pw3"), "3");
			TestDatabase.AddDoctor("plain1", "周医生", "pw4", "3");

			TestDatabase.Sign(NewRevision("B-1", "发热", "体温正常", "basic1"), "coded1", "pw3");
			Assert.StartsWith("<IMG id=\"Revision\" alt=\"孙医生", Html);

			// Only FormRevision's setting changes, and the constructor resets it before the next
			// test.
			FormRevision.PasswordReadable = "TRUE";
			TestDatabase.Sign(NewRevision("B-2", "发热", "体温正常", "basic1"), "plain1", "pw4");
			Assert.StartsWith("<IMG id=\"Revision\" alt=\"周医生", Html);

			Assert.Equal(1, TestDatabase.Signed("B-1").Rows.Count);
			Assert.Equal(1, TestDatabase.Signed("B-2").Rows.Count);
		}
	}
}
