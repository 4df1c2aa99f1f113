/*
 * Round-trip test of UHIDCoded and UHIDDecoded for an ASCII string and a Chinese string. Coding
 * must change the text and decoding must restore it. FormPostil and FormRevision must code alike,
 * so a value coded by one decodes in the other.
 */
using Xunit;

namespace Mordor.Tests
{
	public class UHIDTests
	{
		[Fact]
		public void DecodingGivesTheTextBackAndBothFormsCodeAlike()
		{
			FormPostil Postil = new FormPostil();
			FormRevision Revision = new FormRevision();
			foreach (string Text in new string[] { "secret123", "张三的住院号20261210" })
			{
				string Coded = Postil.UHIDCoded(Text);
				Assert.NotEqual(Text, Coded);
				Assert.Equal(Text, Postil.UHIDDecoded(Coded));
				Assert.Equal(Coded, Revision.UHIDCoded(Text));
				Assert.Equal(Text, Revision.UHIDDecoded(Coded));
			}
		}
	}
}
