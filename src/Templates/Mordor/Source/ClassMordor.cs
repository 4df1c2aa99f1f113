/*
 * Turns a flattened template of labelled fields into the text or HTML fragment that a named style
 * calls for. GenerateMordors(XmlDocument) rebuilds the shared parallel arrays from the first child
 * of the document element. It reads that child's Arrange attribute as the style name and passes it
 * to GenerateMordors(string). That overload first asks an external converter to apply
 * Mordor/<style>.xslt to the fields; only if that yields nothing does it run the matching private
 * formatter, which reads the arrays by index and builds its result in StringReturn.
 * GenerateLISHTML is static, parses an HTML fragment itself and shares no state.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace Mordor
{
	/// <summary>
	/// ClassMordor 。
	/// 对 数据库界面上的文本 进行定制 的 类
	/// </summary>
	public class ClassMordor
	{
		/// <summary>
		/// 定制样式
		/// </summary>
		public static string[] ModifyStyle=new string[]{"None","Paragraph","Signature","Underline","Sequence",
														   "TableDiagnosis","TableProcedure", "Separate", "Statement","Describe",
														   "TableTitle","HeartScope","ListDiagnosis",
														   "TableProcedureTitle","Ancestor","Identifier",
														   "SequenceVital","Ignore","LabInsertReport",
														   "HorizontalDiagnosis","HeartThreeLines","Separates","TcmListDiagnosis",
														   "TcmListDiagnosisRight","HorizontalChineseDiagnosis","InsertableDiagnosis","NewDiagnosis"};
		/// <summary>
		/// ModifyStyleName gives a display name for the ModifyStyle entry at the same index. Both
		/// arrays have 27 entries, so a style added to one must go into the other at the same
		/// position. The switch in GenerateMordors also accepts names that ModifyStyle does not
		/// list, such as TableTitleJS, TableTitleTumour and BurnArea.
		/// </summary>
		public static string[] ModifyStyleName=new string[]{"无","段落标题样式","医生三级责任签名样式","标题和内容，内容加下划线","并列样式，标题和内容并列出现，当中加空格",
														   "病案首页中的出院诊断表格样式","病案首页中的手术操作表格", "逗号分隔样式，标题不出现，内容用逗号分隔", "主诉样式", "陈述样式，标题不出现，内容用逗号分隔",
														   "入院病历头样式，用于记录病人信息等",
														   "入院病历中的心界叩诊表格","诊断列表，各种诊断向下列举",
														   "手术记录头样式，用于手术记录",
														   "文档名称","文档类型","体格检查并列样式",
														   "流水账样式","外部检验数据插入样式",
														   "平列诊断，各种诊断水平罗列","心叩诊界三线表","新逗号分隔样式，第二层次以下，不用逗号","中医诊断表格",
														   "中医诊断表格_靠右","中医诊断的平列","表诊断","新诊断(院内)"};
		/// <summary>
		/// 最大数量
		/// </summary>
		private const int MaxCount=200;
		/// <summary>
		/// 例值的符号
		/// </summary>
		private const string SampleValue="例值";
		/// <summary>
		/// 设置 控件 的初始值 。
		/// </summary>
		public Label[] labelHeads;
		/// <summary>
		/// labelHeads, labelTitles, textBoxValues and formats are parallel: index i in each
		/// describes one field. labelHeads text marks depth: "" for a top-level element, two spaces
		/// for a child, four spaces for a grandchild. labelTitles holds the element name,
		/// textBoxValues the value, and formats the Relay pattern, in which "@" is replaced by the
		/// value. The first null slot ends the list, and most formatters test labelHeads for it.
		/// </summary>
		public Label[] labelTitles;
		public TextBox[] textBoxValues;
		public string[] formats;
		/// <summary>
		/// Head and Foot name the left and right half of a table row that holds two label/value
		/// pairs.
		/// </summary>
		private enum isHeadOrFoot{Head,Foot};
		/// <summary>
		/// Shared between a TableTitleJS-style formatter and its row builder. The formatter sets it
		/// to Head before its loop. Each row-builder call reads it to pick the half and then flips
		/// it, so consecutive entries pair up into rows.
		/// </summary>
		private isHeadOrFoot strHF;
		/// <summary>
		/// 返回值
		/// </summary>
		private string str="";
		/// <summary>
		/// 返回值
		/// </summary>
		private string StringReturn="";
		/// <summary>
		/// OverturnSignature 是否颠倒医师签名的顺序
		/// </summary>
		public static bool OverturnSignature=false;
		/// <summary>
		/// The constructor leaves the field arrays null. GenerateMordors(XmlDocument) fills them,
		/// or the caller assigns them, before GenerateMordors(string) runs, because
		/// GetMordorFromWeb indexes labelTitles straight away.
		/// </summary>
		public ClassMordor()
		{
		}
		/// <summary>
		/// Builds the output for one style name from the fields already loaded in the arrays. An
		/// XSLT result takes priority; otherwise the switch picks a formatter, and a name that
		/// matches no case returns an empty string.
		/// </summary>
		public string GenerateMordors(string ModifyStyle)
		{
			str="";
			StringReturn="";
			// GetMordorFromWeb leaves its converted text in StringReturn, so on success that field
			// is returned directly and no formatter runs.
			if(GetMordorFromWeb(ModifyStyle))
				return StringReturn;
			//生成 字符串
			switch(ModifyStyle)
			{
				case "None": str=NoneFormat(); break;
				case "Paragraph": str=ParagraphFormat(); break;
				case "Signature": str=SignatureFormat(); break;
				case "Underline": str=UnderlineFormat(); break;
				case "Sequence": str=SequenceFormat(); break;
				case "TableDiagnosis": str=TableDiagnosisFormat(); break;
				case "TableProcedure": str=TableProcedureFormat(); break;
				case "Separate": str=SeparateFormat(); break;
				case "Statement": str=StatementFormat(); break;
				case "Describe": str=DescribeFormat(); break;
				case "TableTitle": str=TableTitleFormat(); break;
				case "TableTitleJS": str=TableTitleJSFormat(); break;
				case "TableTitleJSTcm":str=TableTitleJSTcmFormat();break;
				case "TableTitleTumour": str=TableTitleTumourFormat(); break;
				case "HeartScope": str=HeartScopeFormat(); break;
				case "ListDiagnosis": str=ListDiagnosisFormat(); break;
				case "TcmListDiagnosis" : str=TcmListDiagnosisFormat();break;
				case "TcmListDiagnosisRight":str=TcmListDiagnosisRightFormat();break;
				case "TableProcedureTitle": str=TableProcedureTitleFormat(); break;
				case "Ancestor": str=AncestorFormat(); break;
				case "Identifier" : str=IdentifierFormat(); break;
				case "SequenceVital": str=SequenceVitalFormat(); break;
				case "Ignore": str=IgnoreFormat(); break;
				case "LabInsertReport": str=LabInsertReportFormat(); break;
				case "HorizontalDiagnosis": str=HorizontalDiagnosisFormat(); break;
				case "HorizontalChineseDiagnosis": str=HorizontalChineseDiagnosisFormat();break;
				case "HeartThreeLines": str=HeartThreeLinesFormat();break;
				case "Separates": str=SeparatesFormat();break;
				case "BurnArea": str=BurnAreaFormat();break;
				case "TableTitleJSCY":str=TableTitleJSCYFormat();break;
				case "TableTitleSHET":str=TableTitleSHETFormat();break;
			}
			return str;
		}
		/// <summary>
		/// 从网页里面取得字符串 。
		/// </summary>
		/// <param name="ModifyStyle"></param>
		/// <returns></returns>
		private bool GetMordorFromWeb(string ModifyStyle)
		{
			StringReturn="";
			// The stylesheet path is relative and named after the style; for example, style
			// "Separate" looks for Mordor/Separate.xslt.
			string strXSLTFile="Mordor/"+ModifyStyle+".xslt";
			string strSubItem= string.Empty;
			for(int i=0;i<MaxCount;i++)
			{
				// Collects fields until the first null or blank title, so a field with an empty
				// name ends the list even if more follow it.
				if(labelTitles[i]==null||labelTitles[i].Text.Trim().Equals(string.Empty))
				{
					break;
				}
				// Each field becomes an element named by its trimmed title and holding its trimmed
				// value; for example, title "体温" with value "36.5" gives <体温>36.5</体温>. The title
				// text is used unescaped as the element name.
				strSubItem+="<"+labelTitles[i].Text.Trim()+">"+textBoxValues[i].Text.Trim()+"</"+labelTitles[i].Text.Trim()+">";
			}
			// All field elements are wrapped in one SubItem root; with no fields this yields
			// <SubItem></SubItem>.
			strSubItem="<SubItem>"+strSubItem.Trim()+"</SubItem>";
			//调用函数转换		
			int iConvertValue=FormPostil.DBPostil.ConvertXmlToHTML("<NewDataSet><Result /></NewDataSet>",strSubItem,strXSLTFile,ref StringReturn);
			// A nonzero return code or blank output counts as failure, which sends GenerateMordors
			// on to the built-in formatters.
			if(iConvertValue!=0 ||StringReturn.Trim().Equals(string.Empty))
				return false;
			return true;
		}
		/// <summary>
		/// 根据模版和表内容 生成需要的指定 字符串 。
		/// </summary>
		/// <param name="TestingElementDoc">文档内容</param>
		/// <returns></returns>
		public string GenerateMordors(XmlDocument TestingElementDoc)
		{
			string modifyStyle;	
			// A document element without children has no template to read, so the result is empty
			// before any array is touched.
			if(TestingElementDoc.DocumentElement.ChildNodes.Count==0)
				return "";
			// The arrays are rebuilt before the style is read, so they hold the new template even
			// when the method then returns empty for a missing or blank Arrange attribute.
			if(!InitializeTestingElement(TestingElementDoc))
				return "";
			try
			{
				// GetNamedItem returns null when the first child has no Arrange attribute, and
				// reading .Value then throws. The catch maps that, and a first child with no
				// attribute collection at all, to an empty result.
				modifyStyle = TestingElementDoc.DocumentElement.ChildNodes[0].Attributes.GetNamedItem("Arrange").Value;
			}
			catch
			{
				return "";
			}
			if(modifyStyle=="")
				return "";
			// Delegates with the style name; the arrays set up above are what the chosen formatter
			// reads.
			return GenerateMordors(modifyStyle);
		}
		/// <summary>
		/// 生成LIS的HTML字符串
		/// </summary>
		/// <param name="HTMLFrag"></param>
		/// <returns></returns>
		public static string GenerateLISHTML(string HTMLFrag)
		{
			// Parses an HTML fragment of lab data into key/value slots and lays it out as the same
			// two-sided table that LabInsertReportFormat builds from the arrays. Slots 0 to 2 form
			// the coloured header line. From slot 3 on, each test takes five slots: its name as
			// the key, then at +1 the value, at +2 a flag that paints the value red when
			// non-empty, at +3 a symbol and at +4 a normal range.
			string Result="";
			string[] key=new string[MaxCount];
			string[] value=new string[MaxCount];
			int ChildOffset=0;

			XmlDocument doc=new XmlDocument();
			// A null resolver stops the document from fetching any external resource while the
			// fragment is parsed.
			doc.XmlResolver=null;

			try
			{
				// The fragment is wrapped in an HTML root so several sibling elements form one
				// document; any parse error returns an empty string.
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"GB2312\"?>" + "<HTML>"+HTMLFrag+"</HTML>");
			}
			catch
			{
				return "";
			}
			if(doc==null||doc.DocumentElement==null||doc.DocumentElement.ChildNodes.Count==0)
			{
				return "";
			}
			// Only the first child of the root is read; its children are the items placed into
			// slots.
			XmlNode xn=doc.DocumentElement.FirstChild;
			for(int i=0;i<xn.ChildNodes.Count;i++)
			{
				// An item with more than one child node takes one slot with an empty value, and
				// its children follow in the next slots. Example: items A (text), B with children
				// c1 and c2, then D give keys A, B, c1, c2, D in slots 0 to 4. With B at i=1, c1
				// lands at 1+0+0+1=2, and ChildOffset grows to 2, so D at i=2 lands in slot 4.
				if(xn.ChildNodes[i].ChildNodes.Count>1)
				{
					key[i+ChildOffset]=xn.ChildNodes[i].Name.Trim();
					value[i+ChildOffset]="";
					for(int k=0;k<xn.ChildNodes[i].ChildNodes.Count;k++)
					{
						key[i+k+ChildOffset+1]=xn.ChildNodes[i].ChildNodes[k].Name.Trim();
						value[i+k+ChildOffset+1]=xn.ChildNodes[i].ChildNodes[k].InnerText.Trim();
					}
					ChildOffset+=xn.ChildNodes[i].ChildNodes.Count;
				}
				else
				{
					// An item with zero or one child node takes one slot holding its trimmed text.
					key[i+ChildOffset]=xn.ChildNodes[i].Name.Trim();
					value[i+ChildOffset]=xn.ChildNodes[i].InnerText.Trim();
				}
				
			}
			string strTable="<table style=\"BORDER-COLLAPSE: collapse\" borderColor=lightsteelblue height=108 cellSpacing=0 cellPadding=6 width=100% border=3>";
			
			string strHead="<tr>";
			strHead+="<td align=middle width=100% bgColor=lightsteelblue colSpan=8 height=15>";
			strHead+="<P align=left><STRONG><FONT color=white>";
			// Only non-null slots among the first three are written into the header, each as key
			// then value separated by spaces.
			if(key[0]!=null && value[0]!=null)
				strHead=strHead+key[0]+" "+value[0];
			if(key[1]!=null && value[1]!=null)
				strHead=strHead+" "+key[1]+" "+value[1];
			if(key[2]!=null && value[2]!=null)
				strHead=strHead+" "+key[2]+" "+value[2];

			strHead+="</FONT></STRONG></P>";
			strHead+="</td></tr>";
			strHead+="<TR>";
			strHead+="<TD width=\"6%\" height=15 align=\"center\"><B>符号</B></TD>";
			strHead+="<TD width=\"17%\" height=15 align=\"center\"><B>项目</B></TD>";
			strHead+="<TD align=middle width=\"15%\" height=15><B>检验值</B></TD>";
			strHead+="<TD width=\"12%\" height=15 align=\"center\"><B>正常值</B></TD>";
			strHead+="<TD width=\"6%\" height=15 align=\"center\"><B>符号</B></TD>";
			strHead+="<TD width=\"17%\" height=15 align=\"center\"><B>项目</B></TD>";
			strHead+="<TD align=middle width=\"15%\" height=15><B>检验值</B></TD>";
			strHead+="<TD width=\"12%\" height=15 align=\"center\"><B>正常值</B></TD>";
			strHead+="</TR>";

			string strDetailSJ="<tr>";
			string strDetailM="<td width=6% height=15>";
			string strDetailKS="<td width=17% height=15>";	
			string strDetailJY="<td width=15% height=15 align=middle>";
			string strDetailZC="<td width=12% height=15>";
			string strTDEnd="</td>";
			string strDetailSJend="</tr>";
			string strDetailLabEnd="</table>";
			int ItemDataCount=0;
			int ItemIndex=0;
			int RowCount=0;
			// Counts the filled key slots from slot 3 up to the first null one; this is a count of
			// slots, not of tests.
			for(int i=3;i<MaxCount;i++)
			{
				if(key[i]==null)
				{
					break;
				}
				ItemDataCount++;
			}
			//计算行数
			if((ItemDataCount/5)%2==0)
				RowCount=ItemDataCount/10;
			else
				RowCount=ItemDataCount/10+1;
	
			// Rows come from the slot count. With 25 slots there are 5 tests, an odd number, so
			// RowCount is 25/10+1 = 3; with 20 slots there are 4 tests and RowCount is 20/10 = 2.
			// Each row has a left and a right test of five columns each, and column 4 holds "1"
			// when the value is shown red.
			string[,] FirstTD=new string[RowCount,5];/* 左边 5 个值 */
			string[,] SecondTD=new string[RowCount,5];/* 右边 5 个值 */
			Result=strTable+strHead;
			// The first RowCount tests fill the left side, with test i starting at slot i*5+3; for
			// example, row 1 reads slots 8 to 12. A test whose name slot has a null value leaves
			// that row's left side empty.
			for(int i=0;i<RowCount;i++)
			{
				ItemIndex=i*5+3;
				if(value[ItemIndex]==null)
				{
					continue;
				}
				// Cell order in a row is symbol, name, value, normal range, so slot +3 goes first
				// and slot +4 last.
				FirstTD[i,0]=value[ItemIndex+3];
				FirstTD[i,1]=key[ItemIndex];
				// A non-empty flag at slot +2 only marks the value for red; the value itself comes
				// from slot +1 on both branches.
				if(value[ItemIndex+2]!="")
				{
					FirstTD[i,2]=value[ItemIndex+1];
					FirstTD[i,4]="1";
				}
				else
					FirstTD[i,2]=value[ItemIndex+1];
				FirstTD[i,3]=value[ItemIndex+4];
			}
			// Tests RowCount to 2*RowCount-1 fill the right side. With 5 tests and 3 rows, tests 3
			// and 4 go on rows 0 and 1, and the loop stops at the first null name, leaving row 2's
			// right side empty.
			for(int i=RowCount;i<RowCount*2;i++)
			{
				ItemIndex=i*5+3;
				if(key[ItemIndex]==null)
				{
					break;
				}
				SecondTD[i-RowCount,0]=value[ItemIndex+3];
				SecondTD[i-RowCount,1]=key[ItemIndex];
				if(value[ItemIndex+2]!="")
				{
					SecondTD[i-RowCount,2]=value[ItemIndex+1];
					SecondTD[i-RowCount,4]="1";
				}
				else
					SecondTD[i-RowCount,2]=value[ItemIndex+1];
				SecondTD[i-RowCount,3]=value[ItemIndex+4];
			}
			// FirstTD.Length/5 equals RowCount. Unfilled cells are null and concatenate as empty
			// text.
			for(int i=0;i<FirstTD.Length/5;i++)
			{
				Result+=strDetailSJ;
				Result=Result+strDetailM+FirstTD[i,0]+strTDEnd;
				Result=Result+strDetailKS+"<P align=right>"+FirstTD[i,1]+"</P>"+strTDEnd;
				if(FirstTD[i,4]=="1")
					Result=Result+strDetailJY+"<FONT color=red> "+FirstTD[i,2]+"</FONT>"+strTDEnd;
				else
					Result=Result+strDetailJY+FirstTD[i,2]+strTDEnd;
				Result=Result+strDetailZC+FirstTD[i,3]+strTDEnd;
				Result=Result+strDetailM+SecondTD[i,0]+strTDEnd;
				Result=Result+strDetailKS+"<P align=right>"+SecondTD[i,1]+"</P>"+strTDEnd;
				if(SecondTD[i,4]=="1")
					Result=Result+strDetailJY+"<FONT color=red> "+SecondTD[i,2]+"</FONT>"+strTDEnd;
				else
					Result=Result+strDetailJY+SecondTD[i,2]+strTDEnd;
				Result=Result+strDetailZC+SecondTD[i,3]+strTDEnd;
				Result+=strDetailSJend;
			}
			Result+=strDetailLabEnd;
			// After layout, the placeholder words "比例" and "JiShu" anywhere in the table become
			// "%" and "#".
			Result=Result.Replace("比例","%");
			//标记此报告是否从LIS取过数据
			Result=Result.Replace("JiShu","#");
			if(Result.StartsWith("SDF1Y"))
				Result=Result.Replace("SDF1Y","");
			return Result;
		}
		#region 初始化数据
		/// <summary>
		/// Flattens the first child of the document element into the four parallel arrays, up to
		/// three levels deep. It returns false instead of filling them when an element is malformed
		/// or the tree is too big. Values are not copied from the XML: each text box gets a
		/// placeholder made from SampleValue and the 1-based position, such as "例值-2" for the
		/// second top-level element or "例值-2-1" for its first child.
		/// </summary>
		private bool InitializeTestingElement(XmlDocument TestingDoc)
		{
			// Fresh arrays replace earlier ones, so every slot past the new entries is null and
			// ends the formatter loops.
			labelHeads=new Label[MaxCount];
			labelTitles=new Label[MaxCount];
			textBoxValues=new TextBox[MaxCount];
			formats=new string[MaxCount];

			// The four lists grow in step. Every branch below adds exactly one head, title, value
			// and format per entry, which keeps index i aligned across them.
			ArrayList arrayHeads=new ArrayList();
			ArrayList arrayTitles=new ArrayList();
			ArrayList arrayValues=new ArrayList();
			ArrayList arrayFormats=new ArrayList();

			try
			{
				XmlNode SubItem=TestingDoc.DocumentElement.ChildNodes[0];
				for(int i=0;i<SubItem.ChildNodes.Count;i++)
				{
					// Checked only before each top-level element. Nested entries can still push
					// the count past MaxCount inside one iteration, which the check after the loop
					// catches.
					if(arrayHeads.Count>=MaxCount)
						return false;
					arrayHeads.Add("");
					arrayTitles.Add(SubItem.ChildNodes[i].Name);
					// A missing Relay attribute makes GetNamedItem return null and .Value throw.
					// The catch turns that into a false result, so every element visited needs
					// Relay.
					arrayFormats.Add(SubItem.ChildNodes[i].Attributes.GetNamedItem("Relay").Value);
					// An element holding only text, or nothing, is a leaf and gets a placeholder
					// value. Any other element becomes a group header with an empty value,
					// followed by one entry per child node.
					if(SubItem.ChildNodes[i].ChildNodes.Count==1 && SubItem.ChildNodes[i].ChildNodes[0].NodeType==XmlNodeType.Text)
						arrayValues.Add(SampleValue+"-"+(i+1).ToString());
					else if(SubItem.ChildNodes[i].ChildNodes.Count==0)
						arrayValues.Add(SampleValue+"-"+(i+1).ToString());
					else
					{
						arrayValues.Add("");
						for(int j=0;j<SubItem.ChildNodes[i].ChildNodes.Count;j++)
						{
							// Children get a two-space head, which the formatters read as the
							// second level. Example: <主诉><症状>x</症状><时长/></主诉> as the first element
							// yields the entries ("", 主诉, ""), ("  ", 症状, "例值-1-1") and ("  ", 时长,
							// "例值-1-2").
							arrayHeads.Add("  ");
							arrayTitles.Add(SubItem.ChildNodes[i].ChildNodes[j].Name);
							if(SubItem.ChildNodes[i].ChildNodes[j].ChildNodes.Count==1 && SubItem.ChildNodes[i].ChildNodes[j].ChildNodes[0].NodeType==XmlNodeType.Text)
							{
								arrayValues.Add(SampleValue+"-"+(i+1).ToString()+"-"+(j+1).ToString());
								arrayFormats.Add(SubItem.ChildNodes[i].ChildNodes[j].Attributes.GetNamedItem("Relay").Value);
							}
							else if(SubItem.ChildNodes[i].ChildNodes.Count==0)
							{
								arrayValues.Add(SampleValue+"-"+(i+1).ToString()+"-"+(j+1).ToString());
								arrayFormats.Add(SubItem.ChildNodes[i].ChildNodes[j].Attributes.GetNamedItem("Relay").Value);
							}
							else
							{
								arrayValues.Add(SampleValue+"-"+(i+1).ToString()+"-"+(j+1).ToString());
								arrayFormats.Add(SubItem.ChildNodes[i].ChildNodes[j].Attributes.GetNamedItem("Relay").Value);
								// Only non-text grandchildren become third-level entries, with a
								// four-space head. Their placeholder ends with k, the zero-based
								// position among all child nodes, text nodes included; for
								// example, "例值-1-2-0" is the first node under the second child of
								// the first element.
								for(int k=0;k<SubItem.ChildNodes[i].ChildNodes[j].ChildNodes.Count;k++)
									if(SubItem.ChildNodes[i].ChildNodes[j].ChildNodes[k].NodeType!=XmlNodeType.Text)
									{
										arrayHeads.Add("    ");
										arrayTitles.Add(SubItem.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name);
										arrayValues.Add(SampleValue+"-"+(i+1).ToString()+"-"+(j+1).ToString()+"-"+k);
										arrayFormats.Add(SubItem.ChildNodes[i].ChildNodes[j].ChildNodes[k].Attributes.GetNamedItem("Relay").Value);
									}
							}
						}
					}
				}
			}
			catch
			{
				return false;
			}
			// Final size check: an over-large template leaves the new arrays empty and returns
			// false.
			if(arrayHeads.Count>MaxCount)
				return false;
			// One pair of Labels and one TextBox are created per entry and used as holders for the
			// head, title and value text.
			for(int i=0;i<arrayHeads.Count;i++)
			{
				labelHeads[i]=new Label();
				labelHeads[i].Text=arrayHeads[i].ToString();
				labelTitles[i]=new Label();
				labelTitles[i].Text=arrayTitles[i].ToString();
				textBoxValues[i]=new TextBox();
				textBoxValues[i].Text=arrayValues[i].ToString();
				formats[i]=arrayFormats[i].ToString();
			}
			return true;
		}
		#endregion

		#region 根据各个样式 的处理 。
		/// <summary>
		/// 隔一段空格用值连接起来 。
		/// </summary>
		/// <returns></returns>
		private string NoneFormat()
		{
			// Joins every trimmed value with no separator, stopping at the first null text box
			// rather than the first null head.
			for(int i=0;i<MaxCount;i++)
			{
				if(textBoxValues[i]==null)
				{
					break;
				}
				StringReturn+=textBoxValues[i].Text.Trim();
			}
			return StringReturn.Trim();
		}
		/// <summary>
		/// 段落样式 。	
		/// </summary>
		/// <returns></returns>
		private string ParagraphFormat()
		{
			// Starts at index 1, skipping the first entry, and joins the remaining trimmed values
			// with single spaces before trimming the ends.
			for(int i=1;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}	
				StringReturn=StringReturn+textBoxValues[i].Text.Trim()+" ";
			}
			return StringReturn.Trim();
			
		}
		/// <summary>
		/// 并列样式 。
		/// </summary>
		/// <returns></returns>
		private string SequenceFormat()
		{
			// Writes "title pattern " per entry with "@" replaced by the trimmed value. For
			// example, title "体温", pattern "@℃" and value "36.5" give "体温 36.5℃ ". LineFilter then
			// collapses repeated punctuation and trims.
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				StringReturn+=labelTitles[i].Text+" "+formats[i].Replace("@",textBoxValues[i].Text.Trim())+" ";
			}
			return LineFilter(StringReturn);
		}
		/// <summary>
		/// 下划线样式 。
		/// </summary>
		/// <returns></returns>
		private string UnderlineFormat()
		{
			string strTemp="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				strTemp=textBoxValues[i].Text.Trim();
				
				// Top-level and second-level entries write "title pattern ", and third-level ones
				// write ", title pattern ", so grandchildren read as a comma list after their
				// parent. An empty value is written as "-*-", and the result is not trimmed.
				if(labelHeads[i].Text=="" || labelHeads[i].Text=="  ")
				{
					if(strTemp=="")
						StringReturn+=labelTitles[i].Text+" "+formats[i].Replace("@","-*-")+" ";
					else
						StringReturn+=labelTitles[i].Text+" "+formats[i].Replace("@",strTemp)+" ";
				}
				else if(labelHeads[i].Text=="    ")
				{
					if(strTemp=="")
						StringReturn+=", "+labelTitles[i].Text+" "+formats[i].Replace("@","-*-")+" ";
					else
						StringReturn+=", "+labelTitles[i].Text+" "+formats[i].Replace("@",strTemp)+" ";
				}
			}
			return StringReturn;
		}
	

		/// <summary>
		/// 病案首页中的出院诊断表格样式 。
		/// </summary>
		/// <returns></returns>
		private string TableDiagnosisFormat()
		{
			// Builds the four-column table whose headers are in str1 from second-level entries
			// only. Each such entry becomes one row: a type cell, a value cell, and then any
			// following third-level values.
			string strHead="";
			string str1="<table border=1 cellspacing=1 width=100% id=AutoNumber2 height=155 bordercolorlight=gainsboro align=center>\r\n\t\t\t\t\t\t\t\t\t\t<tr>\r\n\t\t\t\t\t\t\t\t\t\t<td width=19% align=center height=30 bgcolor=gainsboro><b>诊断类型</b></td>\r\n\t\t\t\t\t\t\t\t\t\t<td width=53% align=center height=30 bgcolor=gainsboro><b>出院诊断</b></td>\r\n\t\t\t\t\t\t\t\t\t\t<td width=14% align=center height=30 bgcolor=gainsboro><b>病情转归</b></td>\r\n\t\t\t\t\t\t\t\t\t\t<td width=14% align=center height=30 bgcolor=gainsboro><b>ICD10</b></td></tr>";
			string str2="<tr>";
			string str3="<td width=19% height=18 bgcolor=gainsboro>";
			string str4="<td width=53% height=18 bgcolor=ghostwhite>";
			string str5="<td width=14% height=18 bgcolor=ghostwhite>";
			string str6="</td>";
			string str7="</tr>";
			string str8="</table>";

			StringReturn=str1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(labelHeads[i].Text=="  ")
				{
					// The type cell is left blank when the title shares its first five characters
					// with the last title shown, so a run of related titles shows its type once.
					// For example, "ABCDE1" followed by "ABCDE2" shows "ABCDE1" and then a blank
					// cell. Titles shorter than five characters are always shown.
					if((strHead!="") && labelTitles[i].Text.Length>=5 && strHead.Length>=5 &&strHead.Substring(0,5)==labelTitles[i].Text.Substring(0,5))
					{
						StringReturn+=str2+str3+""+str6;
					}
					else
					{
						StringReturn+=str2+str3+labelTitles[i].Text+str6;
						strHead=labelTitles[i].Text;
					}
					// A value of exactly "-" is shown as an empty cell.
					StringReturn+=str4+((textBoxValues[i].Text.Trim()=="-")?"":textBoxValues[i].Text.Trim())+str6;
					// Entries after a row's second-level entry are added as narrow cells until the
					// next entry is missing, second-level or top-level. In effect, that entry's
					// third-level children fill the remaining columns.
					for(int j=0;j<MaxCount;j++)
						if(labelHeads[(i+j+1)]==null || labelHeads[i+j+1].Text=="  " || labelHeads[i+j+1].Text=="")
							break;
						else
							StringReturn+=str5+textBoxValues[i+j+1].Text+str6;
					StringReturn+=str7;
				}
			}
			return StringReturn+str8;
		}
		/// <summary>
		/// 手术操作表格样式 。
		/// </summary>
		/// <returns></returns>
		private string TableProcedureFormat()
		{
			string str1="<table border=1 cellspacing=1 width=100% id=AutoNumber1 height=123 align=center>\r\n"+
				"\t\t\t\t<tr>\r\n"+
				"\t\t\t\t\t<td width=8% height=46 rowspan=2 align=center bgcolor=steelblue>\r\n"+
				"                    <SPAN IslandID=Global ItemID=5>\r\n"+
				"                    <font color=lavender><b>ICD10</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=13% height=46 rowspan=2 align=center bgcolor=steelblue>\r\n"+
				"                    <SPAN IslandID=Global ItemID=5>\r\n"+
				"                    <font color=lavender><b>手术操作日期</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=20% height=46 rowspan=2 align=center bgcolor=steelblue>\r\n"+
				"                    <SPAN IslandID=Global ItemID=5>\r\n"+
				"                    <font color=lavender><b>手术操作名称</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=30% height=21 colspan=3 align=center bgcolor=steelblue>\r\n"+
				"                    <font color=lavender><b>手术医师</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=13% height=46 rowspan=2 align=center bgcolor=steelblue>\r\n"+
				"                    <font color=lavender><b>麻醉方式</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=8% height=46 rowspan=2 align=center bgcolor=steelblue>\r\n"+
				"                    <font color=lavender><b>切口愈合等级</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=8% height=46 rowspan=2 align=center bgcolor=steelblue>\r\n"+
				"                    <font color=lavender><b>麻醉医师</b></font></td>\r\n"+
				"\t\t\t\t</tr>\r\n"+
				"\t\t\t\t<tr>\r\n"+
				"\t\t\t\t\t<td width=10% height=22 align=center bgcolor=steelblue><font color=lavender><b>主刀</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=10% height=22 align=center bgcolor=steelblue><font color=lavender><b>一助</b></font></td>\r\n"+
				"\t\t\t\t\t<td width=10% height=22 align=center bgcolor=steelblue><font color=lavender><b>二助</b></font></td>\r\n"+
				"\t\t\t\t</tr>";
			string str2="<tr>";
			string str3="<td width=20% height=40 bgcolor=gainsboro>";
			string str4="<td width=8% height=40 bgcolor=gainsboro>";
			string str5="<td width=13% height=40 bgcolor=gainsboro>";
			string str6="</td>";
			string str7="</tr>";
			string str8="</table>";
			StringReturn=str1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				else if(labelHeads[i].Text=="    ")
				{
					// Cell width depends on the entry's absolute index modulo 10; (i+10)%10 equals
					// i%10 for these indexes. With a second-level entry at index 10 and nine
					// children at 11 to 19, the widths come out 8, 13, 20, 8, 8, 8, 13, 8, 8
					// percent, following the header's column order.
					if((i+10)%10==3)	//3,13,23....
						StringReturn+=str3+textBoxValues[i].Text+str6;
					else if((i+10)%10==2 || (i+10)%10==7)	//2,7,12,17...
						StringReturn+=str5+textBoxValues[i].Text+str6;
					else
						StringReturn+=str4+textBoxValues[i].Text+str6;
				}
				else if(labelHeads[i].Text=="  ")
				{
					// Each second-level entry opens a new row and, unless it sits at index 0,
					// first closes the previous one. Top-level entries add nothing.
					if(i!=0)
					{
						StringReturn+=str7;
						StringReturn+=str2;
					}
					else
						StringReturn+=str2;
				}
				
			}
			// A closing </tr> is added before </table> regardless of how many rows were opened.
			return StringReturn+str7+str8;
		}
		/// <summary>
		/// 逗号分隔样式 。
		/// </summary>
		/// <returns></returns>
		private string SeparateFormat()
		{
			// Joins the values into one Chinese sentence with full-width commas. Example: two
			// top-level entries with patterns "咳嗽@" and "发热@天" and values "有" and "3" give "咳嗽",
			// then "咳嗽，发热3天", then "咳嗽，发热3天。".
			StringReturn="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				// Empty and "-" values are skipped, but a disabled text box still contributes a
				// "，".
				if(textBoxValues[i].Text.Trim()=="" || textBoxValues[i].Text.Trim() == "-")
				{
					if(textBoxValues[i]!=null && !textBoxValues[i].Enabled)
						StringReturn+="，";
					continue;
				}
				// Entries below the top level (any head starting with two spaces, so four as well)
				// are appended with no separator. A value of "有" or "是" writes the pattern with
				// "@" removed, so only its fixed text remains.
				if(labelHeads[i].Text.StartsWith("  "))
				{
					if(textBoxValues[i].Text.Trim()=="有" || textBoxValues[i].Text.Trim()=="是")
						StringReturn+=formats[i].Replace("@","");
					else
						StringReturn+=formats[i].Replace("@",textBoxValues[i].Text.Trim());
				}
				else
				{
					// Top-level entries get a leading "，" unless the text so far is blank or
					// already ends with one.
					if(textBoxValues[i].Text.Trim()=="有" || textBoxValues[i].Text.Trim()=="是")
						if(StringReturn.Trim()!="" && !StringReturn.EndsWith("，"))
							StringReturn=StringReturn+"，"+formats[i].Replace("@","");
						else
							StringReturn+=formats[i].Replace("@","");
					else
						if(StringReturn.Trim()!="" && !StringReturn.EndsWith("，"))
							StringReturn=StringReturn+"，"+formats[i].Replace("@",textBoxValues[i].Text.Trim());
						else
							StringReturn+=formats[i].Replace("@",textBoxValues[i].Text.Trim());
				}
			}
			// The trailing comma is dropped only when the text is longer than two characters; the
			// period is then added and every ASCII space removed.
			if(StringReturn.Length>2 && StringReturn.EndsWith("，") )
					StringReturn = StringReturn.Substring(0,StringReturn.Length-1);
			StringReturn+="。";
			StringReturn = StringReturn.Replace(" ","");
			if(StringReturn=="")
				return "";
			else
			{
				// Each pass replaces "，。" with "。" and then "，，" with "，", and the loop repeats
				// until neither pair remains. For example, "A，，，。" becomes "A，。" in one pass and
				// "A。" in the next.
				while(true)
				{
					if(StringReturn.IndexOf("，，")>=0 || StringReturn.IndexOf("，。")>=0)
					{
						StringReturn = StringReturn.Replace("，。","。");
						StringReturn = StringReturn.Replace("，，","，");
					}
					else
						break;
				}
				return StringReturn;
			}

		}
		/// <summary>
		/// 主诉样式 。 
		/// </summary>
		/// <returns></returns> 
		private string StatementFormat()
		{
			// Top-level entries after the first write their filled pattern followed by "，", or
			// just "，" when the value is empty or "-". Deeper entries write their filled pattern
			// with no separator, and nothing when empty. Example: index 1 "咳嗽@天" with "3", then an
			// empty top-level entry, give "咳嗽3天，，", which is cleaned to "咳嗽3天。".
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(labelHeads[i].Text=="")
				{
					if(i==0)
						continue;
					if(textBoxValues[i].Text.Trim()!="" && textBoxValues[i].Text.Trim()!="-")
						StringReturn = StringReturn + formats[i].Replace("@",textBoxValues[i].Text.Trim()) + "，";
					else
						StringReturn+="，";
				}
				else
					if(textBoxValues[i].Text.Trim()!="" && textBoxValues[i].Text.Trim()!="-")
						StringReturn+=formats[i].Replace("@",textBoxValues[i].Text.Trim());
			}
			// Comma cleanup and the final period apply only when the text is longer than two
			// characters; shorter text goes to LineFilter unchanged.
			if(StringReturn.Length>2)			
			{
				while(true)
				{
					if(StringReturn.IndexOf("，，")>=0)
						StringReturn=StringReturn.Replace("，，","，");
					else
						break;
				}
				if(StringReturn.EndsWith("，"))
					StringReturn=StringReturn.Substring(0,StringReturn.Length-1);
				StringReturn+="。";
			}
			return LineFilter(StringReturn);
		}
		/// <summary>
		/// 陈述样式 。
		/// </summary>
		/// <returns></returns>
		private string DescribeFormat()
		{
			// Each non-empty value adds its filled pattern and a "，". A "-" counts as a value, and
			// the trailing comma is kept because no cleanup follows.
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(textBoxValues[i].Text.Trim()!="")
					StringReturn=StringReturn+formats[i].Replace("@",textBoxValues[i].Text.Trim())+"，";
			}
			return StringReturn;
		}

		/// <summary>
		/// 入院病历头样式，用于记录病人信息等
		/// </summary>
		/// <returns></returns>
		private string TableTitleFormat()
		{
			// Lays out a fixed header by position, two label/value pairs per row. The rows hold
			// entries 0-1, 2-3, 4-5, 6 with 10, 11-12 and 13-14. Entry 6 contributes only its
			// label; the trimmed values of entries 7, 8 and 9 are joined into that label's value
			// cell. Entries past 14 are ignored.
			string str1="<TABLE align=center height=72 cellSpacing=0 cellPadding=0 width=100% border=0>";
			string str2="<tr>";
			string str3="<td width=20% height=26>";
			string str4="<td width=30% height=26>";
			string str5="</td>";
			string str6="</tr>";
			string str7="</table>";
			StringReturn=str1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				else if(i==0)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==1)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==2)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==3)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==4)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==5)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==6)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5;
				else if(i==7)
					StringReturn=StringReturn+str4+textBoxValues[i].Text.Trim();
				else if(i==8)
					StringReturn+=textBoxValues[i].Text.Trim();
				else if(i==9)
					StringReturn=StringReturn+textBoxValues[i].Text.Trim()+str5;
				else if(i==10)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==11)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==12)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==13)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==14)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
			}
			return StringReturn+str7;
		}
		/// <summary>
		/// 病情交待见习样式。
		/// </summary>
		/// <returns></returns>
		private string TableTitleJSFormat()
		{
			string str1="<TABLE align=center height=72 cellSpacing=0 cellPadding=0 width=100% border=0>";
			string str7="</table>";
			StringReturn=str1;
			strHF=isHeadOrFoot.Head;
			string strLabel="";
			string strTextBox="";
			// Sends each entry to GetTableTitleJS, which alternates between left and right halves,
			// so entries pair into rows in list order.
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				strLabel=labelTitles[i].Text;
				strTextBox=textBoxValues[i].Text;
				// A title of "出生地" takes its own value plus the trimmed values of the next three
				// entries as one cell, so values "A", "B", "C", "D" become "ABCD". Those three
				// entries are then skipped.
				if(strLabel.Trim()=="出生地")
				{
					strTextBox = strTextBox + textBoxValues[i+1].Text.Trim() + textBoxValues[i+2].Text.Trim() + textBoxValues[i+3].Text.Trim();
					i+=3;
				}
				StringReturn+=GetTableTitleJS(strLabel,strTextBox);
			}
			return StringReturn+str7;

		}
		/// <summary>
		/// 病情交代中医样式
		/// </summary>
		/// <returns></returns>
		private string TableTitleJSTcmFormat()
		{
			string str1="<TABLE align=center height=72 cellSpacing=0 cellPadding=0 width=100% border=0>";
			string str7="</table>";
			StringReturn=str1;
			strHF=isHeadOrFoot.Head;
			string strLabel="";
			string strTextBox="";
			// Same walk as TableTitleJSFormat, but rows are built by GetTableTitleJSTcm.
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				strLabel=labelTitles[i].Text;
				strTextBox=textBoxValues[i].Text;
				if(strLabel.Trim()=="出生地")
				{
					strTextBox = strTextBox + textBoxValues[i+1].Text.Trim() + textBoxValues[i+2].Text.Trim() + textBoxValues[i+3].Text.Trim();
					i+=3;
				}
				StringReturn+=GetTableTitleJSTcm(strLabel,strTextBox);
			}
			return StringReturn+str7;

		}
		/// <summary>
		/// Same walk as TableTitleJSFormat, with rows from GetTableTitleJSCYTcm and a table that is
		/// not centre-aligned.
		/// </summary>
		private string TableTitleJSCYFormat()
		{
			string str1="<TABLE height=72 cellSpacing=0 cellPadding=0 width=100% border=0>";
			string str7="</table>";
			StringReturn=str1;
			strHF=isHeadOrFoot.Head;
			string strLabel="";
			string strTextBox="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				strLabel=labelTitles[i].Text;
				strTextBox=textBoxValues[i].Text;
				if(strLabel.Trim()=="出生地")
				{
					strTextBox = strTextBox + textBoxValues[i+1].Text.Trim() + textBoxValues[i+2].Text.Trim() + textBoxValues[i+3].Text.Trim();
					i+=3;
				}
				StringReturn+=GetTableTitleJSCYTcm(strLabel,strTextBox);
			}
			return StringReturn+str7;
		}
		/// <summary>
		/// Same walk as TableTitleJSCYFormat, with rows from GetTableTitleSHETTcm.
		/// </summary>
		private string TableTitleSHETFormat()
		{
			string str1="<TABLE height=72 cellSpacing=0 cellPadding=0 width=100% border=0>";
			string str7="</table>";
			StringReturn=str1;
			strHF=isHeadOrFoot.Head;
			string strLabel="";
			string strTextBox="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				strLabel=labelTitles[i].Text;
				strTextBox=textBoxValues[i].Text;
				if(strLabel.Trim()=="出生地")
				{
					strTextBox = strTextBox + textBoxValues[i+1].Text.Trim() + textBoxValues[i+2].Text.Trim() + textBoxValues[i+3].Text.Trim();
					i+=3;
				}
				StringReturn+=GetTableTitleSHETTcm(strLabel,strTextBox);
			}
			return StringReturn+str7;
		}
		/// <summary>
		/// 病情交代见习样式
		/// </summary>
		/// <returns></returns>
		private string GetTableTitleJS(string strLabel,string strTextBox)
		{
			// In the Head state the pair opens a row in 18% and 22% cells. In the Foot state it
			// goes into 25% and 35% cells and closes the row, so one full row adds up to 100%.
			string str1="";
		    string str2="<tr>";
			string str3="<td width=18% height=26>";
			string str4="<td width=22% height=26>";
			string str7="<td width=25% height=26>";
			string str8="<td width=35% height=26>";
			string str5="</td>";
			string str6="</tr>";
			switch(strHF)
			{
				case isHeadOrFoot.Head:
					str1+=str2+str3+strLabel+str5;
					str1+=str4+strTextBox+str5;
					break;
				case isHeadOrFoot.Foot:
					str1=str1+str7+strLabel+str5;
					str1+=str8+strTextBox+str5+str6;
					break;
			}
			// The state flips after every call, so the next entry lands in the other half of the
			// row.
			if(strHF==isHeadOrFoot.Head)
				strHF=isHeadOrFoot.Foot;
			else
				strHF=isHeadOrFoot.Head;
			return str1;

		}
		/// <summary>
		/// 病情交代中医样式
		/// </summary>
		/// <param name="strLabel"></param>
		/// <param name="strTextBox"></param>
		/// <returns></returns>
		private string GetTableTitleJSTcm(string strLabel,string strTextBox)
		{
			// Same alternation as GetTableTitleJS, with 20% label and 30% value cells on both
			// halves.
			string str1="";
			string str2="<tr>";
			string str3="<td width=20% height=26>";
			string str4="<td width=30% height=26>";
			string str5="</td>";
			string str6="</tr>";
			switch(strHF)
			{
				case isHeadOrFoot.Head:
					str1+=str2+str3+strLabel+str5;
					str1+=str4+strTextBox+str5;
					break;
				case isHeadOrFoot.Foot:
					str1=str1+str3+strLabel+str5;
					str1+=str4+strTextBox+str5+str6;
					break;
			}
			if(strHF==isHeadOrFoot.Head)
				strHF=isHeadOrFoot.Foot;
			else
				strHF=isHeadOrFoot.Head;
			return str1;
		}
		private string GetTableTitleJSCYTcm(string strLabel,string strTextBox)
		{
			string str1="";
			string strLabelTemp="";
			string str2="<tr>";
			string str3="<td width=15% height=26 align=right>";
			string str4="<td width=22% height=26>";
			string str5="<td width=18% height=26 align=right>";
			string str8="<td width=45% height=26>";
			string str6="</td>";
			string str7="</tr>";
			// Labels get a ":" and are padded with two &nbsp; per missing character: up to three
			// characters on the left half and four on the right. Example: "性别" gets two &nbsp; on
			// the left and four on the right. Labels at or over that length get no padding. Label
			// cells are right-aligned, 15% on the left and 18% on the right.
			strLabelTemp=strLabel+":";
			int iLabelLongHead=3;
			int iLabelLongFoot=4;
			string strSpace="&nbsp;";
			switch(strHF)
			{
				case isHeadOrFoot.Head:
					if(strLabel.Length<iLabelLongHead)
					{
						for(int i=0;i<iLabelLongHead*2-strLabel.Length*2;i++)
							strLabelTemp+=strSpace;
					}
					str1+=str2+str3+strLabelTemp+str6;
					str1+=str4+strTextBox+str6;
					break;
				case isHeadOrFoot.Foot:
					if(strLabel.Length<iLabelLongFoot)
					{
						for(int i=0;i<iLabelLongFoot*2-strLabel.Length*2;i++)
							strLabelTemp+=strSpace;
					}
					str1=str1+str5+strLabelTemp+str6;
					str1+=str8+strTextBox+str6+str7;
					break;
			}
			if(strHF==isHeadOrFoot.Head)
				strHF=isHeadOrFoot.Foot;
			else
				strHF=isHeadOrFoot.Head;
			return str1;
		}
		private string GetTableTitleSHETTcm(string strLabel,string strTextBox)
		{
			string str1="";
			string strLabelTemp="";
			string str2="<tr>";
			// Same padding and alternation as GetTableTitleJSCYTcm; only the label cells differ,
			// at 24% on both halves.
			string str3="<td width=24% height=26 align=right>";
			string str4="<td width=22% height=26>";
			string str5="<td width=24% height=26 align=right>";
			string str8="<td width=45% height=26>";
			string str6="</td>";
			string str7="</tr>";
			strLabelTemp=strLabel+":";
			int iLabelLongHead=3;
			int iLabelLongFoot=4;
			string strSpace="&nbsp;";
			switch(strHF)
			{
				case isHeadOrFoot.Head:
					if(strLabel.Length<iLabelLongHead)
					{
						for(int i=0;i<iLabelLongHead*2-strLabel.Length*2;i++)
							strLabelTemp+=strSpace;
					}
					str1+=str2+str3+strLabelTemp+str6;
					str1+=str4+strTextBox+str6;
					break;
				case isHeadOrFoot.Foot:
					if(strLabel.Length<iLabelLongFoot)
					{
						for(int i=0;i<iLabelLongFoot*2-strLabel.Length*2;i++)
							strLabelTemp+=strSpace;
					}
					str1=str1+str5+strLabelTemp+str6;
					str1+=str8+strTextBox+str6+str7;
					break;
			}
			if(strHF==isHeadOrFoot.Head)
				strHF=isHeadOrFoot.Foot;
			else
				strHF=isHeadOrFoot.Head;
			return str1;
		}
		/// <summary>
		/// 入院病历头样式(肿瘤病人)，用于记录病人信息等
		/// </summary>
		/// <returns></returns>
		private string TableTitleTumourFormat()
		{
			// Same positional layout as TableTitleFormat, under table id Tumour, extended by two
			// rows. Entry 15 adds a fixed row whose text ignores the entry's own title and value.
			// Entries 16 and 17 form one more label/value row.
			string str1="<TABLE id=Tumour align=center height=72 cellSpacing=0 cellPadding=0 width=100% border=0>";
			string str2="<tr>";
			string str3="<td width=20% height=26>";
			string str4="<td width=30% height=26>";
			string str5="</td>";
			string str6="</tr>";
			string str7="</table>";
			StringReturn=str1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				else if(i==0)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==1)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==2)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==3)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==4)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==5)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==6)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5;
				else if(i==7)
					StringReturn=StringReturn+str4+textBoxValues[i].Text.Trim();
				else if(i==8)
					StringReturn+=textBoxValues[i].Text.Trim();
				else if(i==9)
					StringReturn=StringReturn+textBoxValues[i].Text.Trim()+str5;
				else if(i==10)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==11)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==12)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==13)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==14)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
				else if(i==15)
				{
					StringReturn+="<tr><td width=50% colspan=2>48小时内主治医师诊断</td><td width=50% colspan=2></td></tr>";
				}
				else if(i==16)
					StringReturn=StringReturn+str2+str3+labelTitles[i].Text+str5+str4+textBoxValues[i].Text+str5;
				else if(i==17)
				{
					StringReturn=StringReturn+str3+labelTitles[i].Text+str5;
					StringReturn=StringReturn+str4+textBoxValues[i].Text+str5+str6;
				}
			}
			return StringReturn+str7;
		}

		/// <summary>
		/// 入院病历中心界叩诊样式 。
		/// </summary>
		/// <returns></returns>
		private string HeartScopeFormat()
		{
			// Builds a three-column grid: right value, fixed middle label, left value. Entries 0-7
			// pair into four rows, the even entry on the left and the odd one on the right, with
			// the middle cell fixed to Ⅱ, Ⅲ, Ⅳ and Ⅴ in turn. Entry 8 adds a full-width row around
			// its value.
			string str1="<TABLE align=center cellSpacing=1 cellPadding=1 width=80% bgColor=gainsboro border=2 borderColor=black>\r\n"+
				"\t\t\t\t\t\t\t\t\t\t\t<TR>\r\n"+					//第一行 				
				"\t\t\t\t\t\t\t\t\t\t\t\t<TD width=33% align=center>右侧(厘米)</TD>\r\n"+		
				"\t\t\t\t\t\t\t\t\t\t\t\t <TD width=33% align=center>肋间</TD>\r\n"+
				"\t\t\t\t\t\t\t\t\t\t\t\t <TD width=33% align=center>左侧(厘米)</TD>\r\n"+
				"\t\t\t\t\t\t\t\t\t\t\t</TR>";//第一行数据
			string str2="<TR>";									 //第一行
			string str3="<TD width=33% align=center>";
			string str4="</TD>";
			string str5="</TR>";
			string str6="</TABLE>";
			StringReturn=str1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				switch(i)
				{
					case 0:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅱ"+str4;	 //第二行数据
						break;
					case 1:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
				    	break;
					case 2:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅲ"+str4;	 //第二行数据
						break;
					case 3:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
						break;
					case 4:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅳ"+str4;	 //第二行数据
						break;
					case 5:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
						break;
					case 6:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅴ"+str4;	 //第二行数据
						break;
					case 7:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;//第二行
						break;
					case 8://第三行数据
						StringReturn=StringReturn+"<TR><TD width=100% colSpan=3 align=left>左锁骨中线距前正中线"+textBoxValues[i].Text+"厘米</TD></TR>";
						break;
				}
			}
			return StringReturn+str6;
		}
		/// <summary>
		/// 病情交代样式 。
		/// </summary>
		/// <returns></returns>
		private string ListDiagnosisFormat()
		{
			// Entry 0 opens a steelblue FONT with its value, and entry 1 closes it, adding
			// "(value)" first when not blank. Later entries add "<br>" and their value only when
			// they are second level and neither blank nor "-". Example: values "D", "" and a
			// second-level "A" give <FONT color=steelblue>D</FONT><br>A.
			StringReturn="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				switch(i)
				{
					case 0:
						StringReturn+="<FONT color=steelblue>"+textBoxValues[i].Text;
						break;
					case 1:
						if(textBoxValues[i].Text.Trim()!="")
							StringReturn+="("+textBoxValues[i].Text.Trim()+")</FONT>";
						else
							StringReturn+="</FONT>";
						break;
					default:
						if(labelHeads[i].Text=="  " && textBoxValues[i].Text.Trim()!="-" && textBoxValues[i].Text.Trim()!="")
							StringReturn+="<br>"+textBoxValues[i].Text;
						break;
				}
			}
			return StringReturn;
		}
		/// <summary>
		/// 中医诊断表样式
		/// </summary>
		/// <returns></returns>
		private string TcmListDiagnosisFormat()
		{
			// Reads fixed slots instead of walking the list. Slot 0 is the bracketed heading, 3
			// the value under 中医诊断 and 5 its detail; 7/9 and 11/13 are two optional name/detail
			// pairs; 16 is the first value under 西医诊断 and the even slots 18 to 36 hold more. Slots
			// 0 to 16 must hold text boxes.
			StringReturn="";
			StringReturn+="<table border=\"0\" width=\"100%\" height=\"20%\">";
			StringReturn+="<tr>";
			StringReturn=StringReturn+"<td height=\"4\" width=\"24%\"  align=\"center\"><font color=\"steelblue\"> 【"+textBoxValues[0].Text.Trim()+"】</font></td>";
			StringReturn+="<td height=\"4\" width=\"3%\"></td>";
			StringReturn+="<td height=\"4\" width=\"3%\"></td>";
			StringReturn+="<td height=\"4\" width=\"70%\"></td>";
			StringReturn+="</tr>";
			StringReturn+="<tr>";
			StringReturn+="<td height=\"17\" width=\"24%\" align=\"right\" valign=\"top\">中医诊断：</td>";
			StringReturn=StringReturn+"<td height=\"17\" align=\"left\" colspan=\"3\">"+textBoxValues[3].Text.Trim()+"</td>";
			StringReturn+="</tr>";
			// Full-width "。" is changed to "." in the text box itself, so the text stays changed
			// after the call.
			textBoxValues[5].Text=textBoxValues[5].Text.Replace("。",".");
			// A detail with "." after its first character is split there into two rows, the second
			// indented one column further. For example, "A。B" becomes "A.B" and gives rows "A" and
			// "B". With a leading "." or no "." the text stays on one row.
			if(textBoxValues[5].Text.IndexOf(".")>0)
			{
				StringReturn+="<tr>";
				StringReturn+="<td height=\"17\" width=\"24%\"></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\" align=\"left\">"+textBoxValues[5].Text.Substring(0,textBoxValues[5].Text.IndexOf("."))+"</td>";
				StringReturn+="</tr>";
				StringReturn+="<tr>";
				StringReturn+="<td height=\"17\" width=\"24%\"></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn=StringReturn+"<td height=\"17\" width=\"70%\" align=\"left\">"+textBoxValues[5].Text.Substring(textBoxValues[5].Text.IndexOf(".")+1,textBoxValues[5].Text.Length-textBoxValues[5].Text.IndexOf(".")-1)+"</td>";
				StringReturn+="</tr>";
			}
			else
			{
				StringReturn+="<tr>";
				StringReturn+="<td height=\"17\" width=\"24%\"></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\" align=\"left\">"+textBoxValues[5].Text.Trim()+"</td>";
				StringReturn+="</tr>";
			}
			// Each pair is shown only when its name slot (7 or 11) is neither blank nor "-". Its
			// detail in slot 9 or 13 is split at the first "." like slot 5.
			int[] aryOfInt={7,11};
			foreach(int i in aryOfInt)
			{
				string strD1=textBoxValues[i].Text.Trim();
				textBoxValues[i+2].Text=textBoxValues[i+2].Text.Replace("。",".");
				string strD2=textBoxValues[i+2].Text.Trim();
				if(strD1!="" && strD1!="-")
				{
					StringReturn+="<tr>";
					StringReturn+="<td height=\"17\" width=\"24%\"></td>";
					StringReturn=StringReturn+"<td height=\"17\"  align=\"left\"  colspan=\"3\">"+strD1+"</td>";
					StringReturn+="</tr>";
					if(strD2.IndexOf(".")>0)
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"17\" width=\"24%\"></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\" align=\"left\">"+strD2.Substring(0,strD2.IndexOf("."))+"</td>";
						StringReturn+="</tr>";
						StringReturn+="<tr>";
						StringReturn+="<td height=\"17\" width=\"24%\"></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"17\" width=\"70%\" align=\"left\">"+strD2.Substring(strD2.IndexOf(".")+1,strD2.Length-strD2.IndexOf(".")-1)+"</td>";
						StringReturn+="</tr>";
					}
					else
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"17\" width=\"24%\"></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\"  align=\"left\">"+strD2+"</td>";
						StringReturn+="</tr>";
					}
				}
			}
			StringReturn+="<tr>";
			StringReturn+="<td height=\"20\" width=\"24%\"  align=\"right\" valign=\"top\">西医诊断：</td>";
			StringReturn=StringReturn+"<td height=\"20\"  align=\"left\"  colspan=\"3\">"+textBoxValues[16].Text.Trim()+"</td>";
			StringReturn+="</tr>";
 			// Null slots are skipped. A value starting with "." is shown indented with every "."
 			// removed; other values get their own full-width row.
 			int[] arry={18,20,22,24,26,28,30,32,34,36};
			for(int i=0;i<arry.Length;i++)
			{
				if(textBoxValues[arry[i]]==null)
					continue;
				textBoxValues[arry[i]].Text = textBoxValues[arry[i]].Text.Replace("。",".");
				string strTemp=textBoxValues[arry[i]].Text.Trim();
				if(strTemp!="" && strTemp!="-")
					if(!strTemp.StartsWith("."))
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"20\" width=\"24%\"></td>";
						StringReturn=StringReturn+"<td height=\"20\"  align=\"left\"  colspan=\"3\">"+strTemp+"</td>";
						StringReturn+="</tr>";
					}
					else
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"20\" width=\"24%\"></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"20\"  align=\"left\"   colspan=\"2\">"+strTemp.Replace(".","")+"</td>";
						StringReturn+="</tr>";
					}
			}
			StringReturn+="</table>";

			return StringReturn;
		}
		/// <summary>
		/// 中医诊断表样式
		/// </summary>
		/// <returns></returns>
		private string TcmListDiagnosisRightFormat()
		{
			// Same slots and rules as TcmListDiagnosisFormat, with a right-aligned heading and
			// numbered entries under 西医诊断. The first-column width stays as the @width placeholder
			// until the end.
			StringReturn="";
			StringReturn+="<table border=\"0\" width=\"100%\" height=\"20%\">";
			StringReturn+="<tr>";
			StringReturn=StringReturn+"<td height=\"4\" width=@width  align=\"right\"><font color=\"steelblue\"> 【"+textBoxValues[0].Text+"】&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</font></td>";
			StringReturn+="<td height=\"4\" width=\"3%\"></td>";
			StringReturn+="<td height=\"4\" width=\"3%\"></td>";
			StringReturn+="<td height=\"4\"></td>";
			StringReturn+="</tr>";
			StringReturn+="<tr>";
			StringReturn+="<td height=\"17\" width=@width align=\"right\" valign=\"top\">中医诊断：</td>";
			StringReturn=StringReturn+"<td height=\"17\" align=\"left\" colspan=\"3\">"+textBoxValues[3].Text.Trim()+"</td>";
			StringReturn+="</tr>";
			textBoxValues[5].Text=textBoxValues[5].Text.Replace("。",".");
			if(textBoxValues[5].Text.IndexOf(".")>0)
			{
				StringReturn+="<tr>";
				StringReturn+="<td height=\"17\" width=@width></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\" align=\"left\">"+textBoxValues[5].Text.Substring(0,textBoxValues[5].Text.IndexOf("."))+"</td>";
				StringReturn+="</tr>";
				StringReturn+="<tr>";
				StringReturn+="<td height=\"17\" width=@width></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn=StringReturn+"<td height=\"17\" align=\"left\">"+textBoxValues[5].Text.Substring(textBoxValues[5].Text.IndexOf(".")+1,textBoxValues[5].Text.Length-textBoxValues[5].Text.IndexOf(".")-1)+"</td>";
				StringReturn+="</tr>";
			}
			else
			{
				StringReturn+="<tr>";
				StringReturn+="<td height=\"17\" width=@width></td>";
				StringReturn+="<td height=\"4\" width=\"3%\"></td>";
				StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\" align=\"left\">"+textBoxValues[5].Text.Trim()+"</td>";
				StringReturn+="</tr>";
			}
			int[] aryOfInt={7,11};
			foreach(int i in aryOfInt)
			{
				string strD1=textBoxValues[i].Text.Trim();
				textBoxValues[i+2].Text=textBoxValues[i+2].Text.Replace("。",".");
				string strD2=textBoxValues[i+2].Text.Trim();
				if(strD1!="" && strD1!="-")
				{
					StringReturn+="<tr>";
					StringReturn+="<td height=\"17\" width=@width></td>";
					StringReturn=StringReturn+"<td height=\"17\"  align=\"left\"  colspan=\"3\">"+strD1+"</td>";
					StringReturn+="</tr>";
					if(strD2.IndexOf(".")>0)
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"17\" width=@width></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\" align=\"left\">"+strD2.Substring(0,strD2.IndexOf("."))+"</td>";
						StringReturn+="</tr>";
						StringReturn+="<tr>";
						StringReturn+="<td height=\"17\" width=@width></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"17\" align=\"left\">"+strD2.Substring(strD2.IndexOf(".")+1,strD2.Length-strD2.IndexOf(".")-1)+"</td>";
						StringReturn+="</tr>";
					}
					else
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"17\" width=@width></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"17\" colspan=\"2\"  align=\"left\">"+strD2+"</td>";
						StringReturn+="</tr>";
					}
				}
			}
			// Numbering starts at 1 for slot 16 and increases only for rows that do not start with
			// ".". For example, slots 16 "X", 18 "Y" and 20 ".Z" give "1.X", "2.Y" and an indented
			// "Z".
			int iNumber=1;
			
			StringReturn+="<tr>";
			StringReturn+="<td height=\"20\" width=@width  align=\"right\" valign=\"top\">西医诊断：</td>";
			StringReturn+="<td height=\"20\"  align=\"left\"  colspan=\"3\">"+iNumber+"."+textBoxValues[16].Text.Trim()+"</td>";
			StringReturn+="</tr>";
			int[] arry={18,20,22,24,26,28,30,32,34,36};
			for(int i=0;i<arry.Length;i++)
			{
				if(textBoxValues[arry[i]]==null)
					continue;
				textBoxValues[arry[i]].Text = textBoxValues[arry[i]].Text.Replace("。",".");
				string strTemp=textBoxValues[arry[i]].Text.Trim();
				if(strTemp!="" && strTemp!="-")
					if(!strTemp.StartsWith("."))
					{
						iNumber=iNumber+1;
						StringReturn+="<tr>";
						StringReturn+="<td height=\"20\" width=@width></td>";
						StringReturn+="<td height=\"20\"  align=\"left\"  colspan=\"3\">"+iNumber+"."+strTemp+"</td>";
						StringReturn+="</tr>";
					}
					else
					{
						StringReturn+="<tr>";
						StringReturn+="<td height=\"20\" width=@width></td>";
						StringReturn+="<td height=\"4\" width=\"3%\"></td>";
						StringReturn=StringReturn+"<td height=\"20\"  align=\"left\"   colspan=\"2\">"+strTemp.Replace(".","")+"</td>";
						StringReturn+="</tr>";
					}
			}
			StringReturn+="</table>";
			// Every @width placeholder is replaced by the quoted width from FormatAutoPercent, and
			// a computed "0%" falls back to "60%".
			string strWidth=this.FormatAutoPercent();
			if(strWidth.Equals("0%"))
			{
				strWidth="60%";
			}
			StringReturn=StringReturn.Replace("@width","\""+strWidth+"\"");
			return StringReturn;
		}
		/// <summary>
		/// 根据中医诊断的长度来调节右边空行的长度 。
		/// </summary>
		/// <returns></returns>
		private string FormatAutoPercent()
		{
			// Takes the length L of the longest trimmed non-blank value in the whole array and
			// computes (1 - L/37) * 100. A negative result becomes 10, and results from 30 up are
			// rounded down to a multiple of 5, capped at 70.
			float iLength=0;
			for(int i=0;i<textBoxValues.Length;i++)
			{
				if(textBoxValues[i]==null || textBoxValues[i].Text.Trim().Equals(string.Empty))
				{
					continue;
				}
				float iValue=textBoxValues[i].Text.Trim().Length;
				if(iLength<iValue)
					iLength=iValue;
			}
			// Examples: L = 20 gives about 45.9, which becomes "45%"; L = 5 gives 86.5, capped to
			// "70%"; L = 37 gives "0%". L = 30 gives about 18.9, which falls below every band and
			// keeps its fraction in the returned text.
			float iPercent=(1-iLength/37)*100;
			if(iPercent<0) iPercent=10;
			if(iPercent>=30&&iPercent<35)
				iPercent=30;
			if(iPercent>=35&&iPercent<40)
				iPercent=35;
			if(iPercent>=40&&iPercent<45)
				iPercent=40;
			if(iPercent>=45&&iPercent<50)
				iPercent=45;
			if(iPercent>=50&&iPercent<55)
				iPercent=50;
			if(iPercent>=55&&iPercent<60)
				iPercent=55;
			if(iPercent>=60&&iPercent<65)
				iPercent=60;
			if(iPercent>=65&&iPercent<70)
				iPercent=65;
			if(iPercent>=70)
				iPercent=70;
			
			return iPercent.ToString()+"%";

		}
		/// <summary>
		/// 病情交代医生三级责任签名样式
		/// </summary>
		/// <returns></returns>
		private string SignatureFormat()
		{
			// Entry 1, when second level and non-blank, starts the text. Each later second-level
			// entry at index 5, 9, 13 and so on is put in front with a "/". Example: "A", "B" and
			// "C" at indexes 1, 5 and 9 give "C/B/A".
			StringReturn="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(i==1 && labelHeads[i].Text=="  " && textBoxValues[i].Text.Trim()!="")
					StringReturn+=textBoxValues[i].Text.Trim();
				else if(i%4==1 && labelHeads[i].Text=="  " && textBoxValues[i].Text.Trim()!="")
					StringReturn=textBoxValues[i].Text.Trim()+"/"+StringReturn;
			}
			// With OverturnSignature set, the parts between "/" are put back in reverse order, so
			// "C/B/A" becomes "A/B/C"; text without a "/" is returned as is. The flag is static
			// and applies to every instance.
			if(OverturnSignature)
			{
				string[] cutStr=StringReturn.Split(new char[]{'/','/'});
				if(cutStr.Length>1)
				{
					StringReturn="";
					for(int i=cutStr.Length-1;i>=0;i--)
						if(i==cutStr.Length-1)
							StringReturn+=cutStr[i];
						else
							StringReturn=StringReturn+"/"+cutStr[i];
				}
			}
			return StringReturn;
		}
		/// <summary>
		/// 病案首页手术操作表格
		/// </summary>
		/// <returns></returns>
		private string TableProcedureTitleFormat()
		{
			// Writes one row per top-level entry, with the title in a grey 30% cell and the
			// trimmed value in a 70% cell; deeper entries are left out.
			StringReturn="";
			string strTable="<table border=2 cellspacing=1 width=70%>";
			//第一行
			string strFirstTR="<tr>";
			string strFirstTD="<td width=30% bgcolor=gainsboro>";
			string strSecondTD="<td width=70%>";
			string strTDEnd="</td>";
			string strTREnd="</tr>";
			string strTableEnd="</table>";
			StringReturn=strTable;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				else if(labelHeads[i].Text=="")
				{
					StringReturn+=strFirstTR+strFirstTD+labelTitles[i].Text+strTDEnd+strSecondTD+textBoxValues[i].Text.Trim()+strTDEnd+strTREnd;
				}
			}
			return StringReturn+strTableEnd;
		}
		/// <summary>
		/// 手术记录头样式     
		/// </summary>
		/// <returns></returns>
		private string AncestorFormat()
		{
			// Returns the raw value of entry 4 alone, or an empty string when that slot is null.
			StringReturn="";
			if(textBoxValues[4]!=null)
				StringReturn=textBoxValues[4].Text;
			return StringReturn;
		}
		/// <summary>
		/// 文档名称
		/// </summary>
		/// <returns></returns>
		private string IdentifierFormat()
		{
			// Same as AncestorFormat, but for entry 5.
			StringReturn="";
			if(textBoxValues[5]!=null)
				StringReturn=textBoxValues[5].Text;
			return StringReturn;
		}

		/// <summary>
		/// 三流水帐医嘱样式 。
		/// </summary>
		/// <returns></returns>
		private string SequenceVitalFormat()
		{
			// Like SequenceFormat, but blank and "-" values are left out and a "，" is added after
			// LineFilter, so a list with nothing to show yields just "，".
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(textBoxValues[i].Text.Trim()!="" && textBoxValues[i].Text.Trim()!="-")
					StringReturn+=labelTitles[i].Text+" "+formats[i].Replace("@",textBoxValues[i].Text.Trim())+" ";
			}

			return LineFilter(StringReturn)+"，";
		}
		/// <summary>
		/// 忽略样式 。
		/// </summary>
		/// <returns></returns>
		private string IgnoreFormat()
		{
			// Concatenates the non-blank trimmed values with no separator; "-" is kept.
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(textBoxValues[i].Text.Trim()!="")
					StringReturn+=textBoxValues[i].Text.Trim();
			}
			return StringReturn;
		}
		/// <summary>
		/// 处理LIS
		/// </summary>
		/// <returns></returns>
		private string LabInsertReportFormat()
		{
			// Builds the same lab table as GenerateLISHTML, but reads from the arrays. Entries 0
			// to 2 feed the header. From entry 3 each test spans five entries: the name is the
			// title at +0, and value, flag, symbol and normal range come from the text boxes at +1
			// to +4.
			StringReturn="";
			string strTable="<table style=\"BORDER-COLLAPSE: collapse\" borderColor=lightsteelblue height=108 cellSpacing=0 cellPadding=6 width=100% border=3>";
			string strHead="<tr>";
			strHead+="<td align=middle width=100% bgColor=lightsteelblue colSpan=8 height=15>";
			strHead+="<P align=left><STRONG><FONT color=white>";
			if(labelTitles[0]!=null && textBoxValues[0].Text!=null)
				strHead=strHead+labelTitles[0].Text+" "+textBoxValues[0].Text;
			if(labelTitles[1]!=null && textBoxValues[1].Text!=null)
				strHead=strHead+" "+labelTitles[1].Text+" "+textBoxValues[1].Text;
			if(labelTitles[2]!=null && textBoxValues[2].Text!=null)
				strHead=strHead+" "+labelTitles[2].Text+" "+textBoxValues[2].Text;

			strHead+="</FONT></STRONG></P>";
			strHead+="</td></tr>";
			strHead+="<TR>";
			strHead+="<TD width=\"6%\" height=15 align=\"center\"><B>符号</B></TD>";
			strHead+="<TD width=\"17%\" height=15 align=\"center\"><B>项目</B></TD>";
			strHead+="<TD align=middle width=\"15%\" height=15><B>检验值</B></TD>";
			strHead+="<TD width=\"12%\" height=15 align=\"center\"><B>正常值</B></TD>";
			strHead+="<TD width=\"6%\" height=15 align=\"center\"><B>符号</B></TD>";
			strHead+="<TD width=\"17%\" height=15 align=\"center\"><B>项目</B></TD>";
			strHead+="<TD align=middle width=\"15%\" height=15><B>检验值</B></TD>";
			strHead+="<TD width=\"12%\" height=15 align=\"center\"><B>正常值</B></TD>";
			strHead+="</TR>";

			string strDetailSJ="<tr>";
			string strDetailM="<td width=6% height=15>";
			string strDetailKS="<td width=17% height=15>";	
			string strDetailJY="<td width=15% height=15 align=middle>";
			string strDetailZC="<td width=12% height=15>";
			string strTDEnd="</td>";
			string strDetailSJend="</tr>";
			string strDetailLabEnd="</table>";
			int ItemDataCount=0;
			int ItemIndex=0;
			int RowCount=0;
			// The count runs up to the first null head, and rows follow from it as in
			// GenerateLISHTML: 25 entries from index 3 on give 5 tests and 3 rows.
			for(int i=3;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					break;
				}
				ItemDataCount++;
			}
			//计算行数
			if((ItemDataCount/5)%2==0)
				RowCount=ItemDataCount/10;
			else
				RowCount=ItemDataCount/10+1;
	
			string[,] FirstTD=new string[RowCount,5];/* 左边 5 个值 */
			string[,] SecondTD=new string[RowCount,5];/* 右边 5 个值 */
StringReturn=strTable+strHead;
// Left side: tests 0 to RowCount-1; a row is skipped when the name entry's text box slot is null.
for(int i=0;i<RowCount;i++)
{
	ItemIndex=i*5+3;
	if(textBoxValues[ItemIndex]==null)
	{
		continue;
	}
	FirstTD[i,0]=textBoxValues[ItemIndex+3].Text;
	FirstTD[i,1]=labelTitles[ItemIndex].Text;
	if(textBoxValues[ItemIndex+2].Text.Trim()!="")
	{
		FirstTD[i,2]=textBoxValues[ItemIndex+1].Text;
		FirstTD[i,4]="1";
	}
	else
		FirstTD[i,2]=textBoxValues[ItemIndex+1].Text;
	FirstTD[i,3]=textBoxValues[ItemIndex+4].Text;
}
// Right side: tests RowCount onward, ending at the first null title.
for(int i=RowCount;i<RowCount*2;i++)
{
	ItemIndex=i*5+3;
	if(labelTitles[ItemIndex]==null)
	{
		break;
	}
	SecondTD[i-RowCount,0]=textBoxValues[ItemIndex+3].Text;
	SecondTD[i-RowCount,1]=labelTitles[ItemIndex].Text;
	if(textBoxValues[ItemIndex+2].Text.Trim()!="")
	{
		SecondTD[i-RowCount,2]=textBoxValues[ItemIndex+1].Text;
		SecondTD[i-RowCount,4]="1";
	}
	else
		SecondTD[i-RowCount,2]=textBoxValues[ItemIndex+1].Text;
	SecondTD[i-RowCount,3]=textBoxValues[ItemIndex+4].Text;
}
for(int i=0;i<FirstTD.Length/5;i++)
{
	StringReturn+=strDetailSJ;
	StringReturn=StringReturn+strDetailM+FirstTD[i,0]+strTDEnd;
	StringReturn=StringReturn+strDetailKS+"<P align=right>"+FirstTD[i,1]+"</P>"+strTDEnd;
	if(FirstTD[i,4]=="1")
		StringReturn=StringReturn+strDetailJY+"<FONT color=red> "+FirstTD[i,2]+"</FONT>"+strTDEnd;
	else
		StringReturn=StringReturn+strDetailJY+FirstTD[i,2]+strTDEnd;
	StringReturn=StringReturn+strDetailZC+FirstTD[i,3]+strTDEnd;
	StringReturn=StringReturn+strDetailM+SecondTD[i,0]+strTDEnd;
	StringReturn=StringReturn+strDetailKS+"<P align=right>"+SecondTD[i,1]+"</P>"+strTDEnd;
	if(SecondTD[i,4]=="1")
		StringReturn=StringReturn+strDetailJY+"<FONT color=red> "+SecondTD[i,2]+"</FONT>"+strTDEnd;
	else
		StringReturn=StringReturn+strDetailJY+SecondTD[i,2]+strTDEnd;
	StringReturn=StringReturn+strDetailZC+SecondTD[i,3]+strTDEnd;
	StringReturn+=strDetailSJend;
}
StringReturn+=strDetailLabEnd;
StringReturn=StringReturn.Replace("比例","%");
//标记此报告是否从LIS取过数据
StringReturn=StringReturn.Replace("JiShu","#");
if (StringReturn.StartsWith("SDF1Y"))
    StringReturn = StringReturn.Replace("SDF1Y", "");
			return StringReturn;
		}
		/// <summary>
		/// 平列诊断样式 。
		/// </summary>
		/// <returns></returns>
		private string HorizontalDiagnosisFormat()
		{
			// Numbers the second-level entries whose value is neither blank nor "-", e.g. "1. A 2.
			// B ", and skips third-level entries. The counter k advances only on written items.
			StringReturn="";
			int k=1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(labelHeads[i].Text.StartsWith("    "))
					continue;
				if(labelHeads[i].Text.StartsWith("  ") && textBoxValues[i].Text.Trim()!="" && textBoxValues[i].Text.Trim() !="-")
				{
					StringReturn+=k.ToString()+". "+textBoxValues[i].Text.Trim()+" ";
					k++;
				}	
			}
			// Entry 1's trimmed value is appended in parentheses when it begins with "20".
			if(textBoxValues[1]!=null)
				if(textBoxValues[1].Text.Trim()!="" || textBoxValues[1].Text.Trim()!="-")
					if(textBoxValues[1].Text.Trim().StartsWith("20"))
						StringReturn+="("+textBoxValues[1].Text.Trim()+")";

			return StringReturn;
		}
		/// <summary>
		/// 平列诊断样式
		/// </summary>
		/// <returns></returns>
		private string HorizontalChineseDiagnosisFormat()
		{
			// Same selection as HorizontalDiagnosisFormat, without numbers. A value whose title
			// contains "病" after its first character is written bare, and any other is written as
			// "(value) ". Example: titles "中医病名" and "证型" with values "A" and "B" give "A(B) ".
			StringReturn="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(labelHeads[i].Text.StartsWith("    "))
					continue;
				if(labelHeads[i].Text.StartsWith("  ") && textBoxValues[i].Text.Trim()!="" && textBoxValues[i].Text.Trim() !="-")
				{
					if(labelTitles[i].Text.IndexOf("病")>0)
						StringReturn+=textBoxValues[i].Text.Trim();
					else
						StringReturn+="("+textBoxValues[i].Text.Trim()+") ";
				}
			}
			if(textBoxValues[1]!=null)
				if(textBoxValues[1].Text.Trim()!="" || textBoxValues[1].Text.Trim()!="-")
					if(textBoxValues[1].Text.Trim().StartsWith("20"))
						StringReturn+="("+textBoxValues[1].Text.Trim()+")";
			return StringReturn;
		}
		/// <summary>
		/// 心界叩诊样式
		/// </summary>
		/// <returns></returns>
		private string HeartThreeLinesFormat()
		{
			// Same four rows as HeartScopeFormat, but without the header row, without entry 8 and
			// without borders.
			string str1="<TABLE align=center cellSpacing=0 cellPadding=0 width=80% border=0>";
			string str2="<TR>";									 //第一行
			string str3="<TD width=33% align=center>";
			string str4="</TD>";
			string str5="</TR>";
			string str6="</TABLE>";
			StringReturn=str1;
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
				{
					// If the first missing entry is at any index other than 8, the text built so
					// far is replaced by "??" and only "</TABLE>" follows.
					if(i!=8)
						StringReturn="??";
					break;
				}
				switch(i)
				{
					case 0:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅱ"+str4;	 //第二行数据
						break;
					case 1:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
						break;
					case 2:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅲ"+str4;	 //第二行数据
						break;
					case 3:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
						break;
					case 4:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅳ"+str4;	 //第二行数据
						break;
					case 5:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
						break;
					case 6:
						StringReturn=StringReturn+str2+str3+textBoxValues[i].Text+str4;
						StringReturn=StringReturn+str3+"Ⅴ"+str4;	 //第二行数据
						break;
					case 7:
						StringReturn=StringReturn+str3+textBoxValues[i].Text+str4;
						StringReturn+=str5;						//第二行
						break;
				}
			}
			return StringReturn+str6;
		}
		/// <summary>
		/// 隔一段空格用值连接起来 。
		/// </summary>
		/// <returns></returns>
		private string SeparatesFormat()
		{
			// Same steps and output as SeparateFormat.
			StringReturn="";
			for(int i=0;i<MaxCount;i++)
			{
				if(labelHeads[i]==null)
					break;
				if(textBoxValues[i].Text.Trim()=="" || textBoxValues[i].Text.Trim() == "-")
				{
					if(textBoxValues[i]!=null && !textBoxValues[i].Enabled)
						StringReturn+="，";
					continue;
				}
				if(labelHeads[i].Text.StartsWith("  "))
				{
					if(textBoxValues[i].Text.Trim()=="有" || textBoxValues[i].Text.Trim()=="是")
						StringReturn+=formats[i].Replace("@","");
					else
						StringReturn+=formats[i].Replace("@",textBoxValues[i].Text.Trim());
				}
				else
				{
					if(textBoxValues[i].Text.Trim()=="有" || textBoxValues[i].Text.Trim()=="是")
						if(StringReturn.Trim()!="" && !StringReturn.EndsWith("，"))
							StringReturn=StringReturn+"，"+formats[i].Replace("@","");
						else
							StringReturn+=formats[i].Replace("@","");
					else
						if(StringReturn.Trim()!="" && !StringReturn.EndsWith("，"))
							StringReturn=StringReturn+"，"+formats[i].Replace("@",textBoxValues[i].Text.Trim());
						else
							StringReturn+=formats[i].Replace("@",textBoxValues[i].Text.Trim());
				}
			}
			if(StringReturn.Length>2 && StringReturn.EndsWith("，"))
				StringReturn = StringReturn.Substring(0,StringReturn.Length-1);
			StringReturn+="。";
			StringReturn = StringReturn.Replace(" ","");
			if(StringReturn=="")
				return "";
			else
			{
				while(true)
				{
					if(StringReturn.IndexOf("，，")>=0 || StringReturn.IndexOf("，。")>=0)
					{
						StringReturn = StringReturn.Replace("，。","。");
						StringReturn = StringReturn.Replace("，，","，");
					}
					else
						break;
				}
				return StringReturn;
			}


		}

		/// <summary>
		/// Returns a fixed four-row table and reads none of the entries.
		/// </summary>
		private string BurnAreaFormat()
		{
			StringReturn="<TABLE align=\"center\" cellSpacing=\"0\" cellPadding=\"0\" width=\"80%\" border=\"1\"><TR><TD width=\"33%\">2.5</TD></TR><TR><TD width=\"33%\">2.5</TD></TR><TR><TD width=\"33%\">3</TD></TR><TR><TD width=\"33%\">-</TD></TR></TABLE>";
			return StringReturn;
		}
		#endregion

		#region 转换的公共方法
		/// <summary>
		/// Cleans punctuation in stages. Repeated "，" collapse to one, "，。" becomes "。", repeated
		/// "。" collapse, and one leading "，" is dropped. The same collapse-and-strip is then done
		/// for "," and "、", and the result is trimmed. Example: "，，咳嗽，，发热，。" becomes "，咳嗽，发热，。",
		/// then "，咳嗽，发热。", then "咳嗽，发热。".
		/// </summary>
		private string LineFilter(string StrLine)
		{
			if(StrLine==null ||StrLine.Trim()=="")
				return "";
			while(true)
			{
				if(StrLine.IndexOf("，，")==-1)
					break;
				StrLine=StrLine.Replace("，，","，");
			}
			while(true)
			{
				if(StrLine.IndexOf("，。")==-1)
					break;
				StrLine=StrLine.Replace("，。","。");
			}
			while(true)
			{
				if(StrLine.IndexOf("。。")==-1)
					break;
				StrLine=StrLine.Replace("。。","。");
			}
			// Text that is only a separator after collapsing returns empty, and the length checks
			// keep Substring from running on an empty string.
			if(StrLine=="，")
				return "";
			if(StrLine.Length>1 && StrLine.Substring(0,1)=="，")
				StrLine=StrLine.Substring(1,StrLine.Length-1);
			if(StrLine.Length==0)
				return "";
			while(true)
			{
				if(StrLine.IndexOf(",,")==-1)
					break;
				StrLine=StrLine.Replace(",,",",");
			}
			if(StrLine==",")
				return "";
			if(StrLine.Length>1 && StrLine.Substring(0,1)==",")
				StrLine=StrLine.Substring(1,StrLine.Length-1);
			if(StrLine.Length==0)
				return "";
			while(true)
			{
				if(StrLine.IndexOf("、、")==-1)
					break;
				StrLine=StrLine.Replace("、、","、");
			}
			if(StrLine=="、")
				return "";
			if(StrLine.Length>1 && StrLine.Substring(0,1)=="、")
				StrLine=StrLine.Substring(1,StrLine.Length-1);
			return StrLine.Trim();
		}
		#endregion
	}
}
