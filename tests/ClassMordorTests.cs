/*
 * xUnit tests of ClassMordor's template preview and of GenerateLISHTML. Each test instance points
 * FormPostil.DBPostil at the test database. Elements hold a SubItem with an Arrange style and
 * children with Relay attributes. The tests check the sample-value text, the use of
 * Mordor/<style>.xslt when that file exists, empty output for bad or oversized elements, and table
 * markup.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace Mordor.Tests
{
	public class ClassMordorTests
	{
		/// <summary>
		/// Per the expected output, the Relay part before @ precedes the value and the part after
		/// follows it: 体温@℃ with sample 例值-1 gives 体温例值-1℃.
		/// </summary>
		private const string Element = "<Element><SubItem Arrange=\"Separate\"><体温 Relay=\"体温@℃\" /><脉搏 Relay=\"脉搏@次/分\" /></SubItem></Element>";

		public ClassMordorTests()
		{
			FormPostil.DBPostil = TestDatabase.Open();
		}

		private static string Generate(string Xml)
		{
			XmlDocument Doc = new XmlDocument();
			Doc.LoadXml(Xml);
			return new ClassMordor().GenerateMordors(Doc);
		}

		[Fact]
		public void PreviewsAnElementInItsStyle()
		{
			Assert.Equal("体温例值-1℃，脉搏例值-2次/分。", Generate(Element));

			XmlDocument Doc = new XmlDocument();
			Doc.LoadXml("<Element><SubItem Arrange=\"Separate\"><咳嗽 Relay=\"咳嗽\" /><体温 Relay=\"体温@℃\" /></SubItem></Element>");
			ClassMordor Mordor = new ClassMordor();
			// The document call creates textBoxValues, and the later string calls render from
			// whatever the boxes hold. 咳嗽 has no @, so only its label appears and "有" is not
			// printed.
			Mordor.GenerateMordors(Doc);
			Mordor.textBoxValues[0].Text = "有";
			Mordor.textBoxValues[1].Text = "37.2";
			Assert.Equal("咳嗽，体温37.2℃。", Mordor.GenerateMordors("Separate"));
			// The test expects "Separates" to give the same output as "Separate".
			Assert.Equal("咳嗽，体温37.2℃。", Mordor.GenerateMordors("Separates"));
		}

		[Fact]
		public void UsesTheStylesheetOfTheStyleWhenThereIsOne()
		{
			// The stylesheet sits in BaseDirectory/Mordor under the style's name. When present, it
			// replaces the built-in style and receives the items with their sample values as text.
			// The finally block deletes it so the other tests keep the built-in output.
			string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mordor");
			Directory.CreateDirectory(Folder);
			File.WriteAllText(Path.Combine(Folder, "Separate.xslt"),
				"<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\" />" +
				"<xsl:template match=\"/\"><xsl:for-each select=\"//SubItem/*\"><xsl:value-of select=\"name()\" />=<xsl:value-of select=\".\" />;</xsl:for-each></xsl:template></xsl:stylesheet>");
			try
			{
				Assert.Equal("体温=例值-1;脉搏=例值-2;", Generate(Element));
			}
			finally
			{
				Directory.Delete(Folder, true);
			}
		}

		[Fact]
		public void ElementWithoutRelayOrArrangeOrWithTooManyItemsGivesNothing()
		{
			// One child lacking Relay, or a SubItem lacking Arrange, gives an empty string.
			Assert.Equal("", Generate("<Element><SubItem Arrange=\"Separate\"><体温 Relay=\"体温@℃\" /><脉搏 /></SubItem></Element>"));
			Assert.Equal("", Generate("<Element><SubItem><体温 Relay=\"体温@℃\" /></SubItem></Element>"));

			string Items = "";
			// 34 items with five sub-items each make 204 Relay nodes, which the test expects to
			// yield an empty string.
			for (int i = 0; i < 34; i++)
				Items += "<项" + i + " Relay=\"@\"><甲 Relay=\"@\" /><乙 Relay=\"@\" /><丙 Relay=\"@\" /><丁 Relay=\"@\" /><戊 Relay=\"@\" /></项" + i + ">";
			Assert.Equal("", Generate("<Element><SubItem Arrange=\"Separate\">" + Items + "</SubItem></Element>"));
		}

		[Fact]
		public void TableStylesCloseEachCellAndTheTableOnce()
		{
			// A single-row table style must produce exactly this markup, with each cell and the
			// table closed once.
			Assert.Equal("<table border=2 cellspacing=1 width=70%><tr><td width=30% bgcolor=gainsboro>手术名称</td><td width=70%>例值-1</td></tr></table>",
				Generate("<Element><SubItem Arrange=\"TableProcedureTitle\"><手术名称 Relay=\"@\" /></SubItem></Element>"));
			Assert.EndsWith("</tr></table>", Generate("<Element><SubItem Arrange=\"LabInsertReport\"><姓名 Relay=\"@\" /><科室 Relay=\"@\" /><日期 Relay=\"@\" />" +
				"<血红蛋白 Relay=\"@\"><检验值 Relay=\"@\" /><异常 Relay=\"@\" /><符号 Relay=\"@\" /><正常值 Relay=\"@\" /></血红蛋白></SubItem></Element>"));
		}

		[Fact]
		public void LabFragmentBecomesATable()
		{
			// The header cell joins name, department and date. 血红蛋白 has ↓ in 异常, so its value is
			// red and prefixed with a space (" 98"). 白细胞 has an empty 异常, so 6.5 stays plain.
			string Html = ClassMordor.GenerateLISHTML("<Report><姓名>张三</姓名><科室>内科</科室><日期>2026-12-10</日期>" +
				"<血红蛋白><检验值>98</检验值><异常>↓</异常><符号>HGB</符号><正常值>110-160</正常值></血红蛋白>" +
				"<白细胞><检验值>6.5</检验值><异常></异常><符号>WBC</符号><正常值>4-10</正常值></白细胞></Report>");

			Assert.StartsWith("<table", Html);
			Assert.EndsWith("</tr></table>", Html);
			Assert.Contains("<FONT color=white>姓名 张三 科室 内科 日期 2026-12-10</FONT>", Html);
			Assert.Contains("<td width=6% height=15>HGB</td><td width=17% height=15><P align=right>血红蛋白</P></td><td width=15% height=15 align=middle><FONT color=red> 98</FONT></td><td width=12% height=15>110-160</td>", Html);
			Assert.Contains("<td width=15% height=15 align=middle>6.5</td>", Html);
		}
	}
}
