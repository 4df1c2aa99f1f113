/*
 * A borderless popup that takes annotation text and a signer's user name and password, checks the
 * signer against the database, logs the signing in SIGNING_TRACKER and returns an HTML IMG
 * fragment through the PostilOK event. Before OK is clicked, the caller sets the static DBPostil
 * and PasswordReadable, plus PostilUHID, PostilTitle, BasicDoctor and the computer name and IP,
 * and subscribes to PostilOK and UserMessage, since both are raised without a null check. OK runs
 * label_Click, which calls VisitDBPostil. That method either queries MEDIC_BASE directly or calls
 * SignatureTest, then inserts a tracker row in the dialect DBPostil reports. Unless
 * PasswordReadable is "TRUE", passwords first go through UHIDCoded, which UHIDDecoded reverses
 * using the same UHIDMatrix position table. Closing only hides the form, so one instance can be
 * shown again.
 */
namespace Mordor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Text;

	/// <summary>
	/// Summary description for FormPostil.
	/// </summary>
	public class FormPostil : System.Windows.Forms.Form
	{
		/// <summary>
		/// Written unquoted into SIGN_TYPE, so it reaches the database as a numeric literal.
		/// </summary>
		private const string PostilType = "3"; // 在Medic_Base中设有标注标识.

		/// <summary>
		/// Static, so it is shared by every instance; while it is null, VisitDBPostil returns false
		/// without showing any message.
		/// </summary>
		public static Towers.DataService DBPostil;
		/// <summary>
		/// Copied unquoted between single quotes into SIGN_UHID.
		/// </summary>
		public string PostilUHID;
		public string PostilTitle;
		/// <summary>
		/// Exactly "" selects the direct MEDIC_BASE query. Any other value, null included, goes to
		/// SignatureTest.
		/// </summary>
		public string BasicDoctor;

		/// <summary>
		/// Both computer values are copied verbatim into each tracker insert.
		/// </summary>
		public string PostilSignComputerName;
		public string PostilSignComputerIP;

		/// <summary>
		/// Compared case-sensitively with "TRUE". Any other value, null included, makes the
		/// password pass through UHIDCoded before it is compared or sent.
		/// </summary>
		public static string PasswordReadable;//医生名档是否以明文方式存储.

		private TextBox textBoxModifyTo;

		/// <summary>
		/// Backing value for ModifyTo. The Validated handler keeps it in step with edits in the
		/// text box.
		/// </summary>
		private string m_ModifyTo;

		private Panel panelIcon;
		private System.Windows.Forms.Label labelClose;
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelContainer;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelNameAndDate;
		private System.Windows.Forms.Label labelOK;
		private System.Windows.Forms.ToolTip toolTipPostil;
		private System.Windows.Forms.TextBox textBoxPassword;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.Panel panelPostil;
		/// <summary>
		/// Drag state: LocalX and LocalY are set on caption MouseDown and read on MouseMove.
		/// </summary>
		private System.Drawing.Point pointInside;
		private int LocalX;
		private int LocalY;

		/// <summary>
		/// StrHeader and StrTailer wrap the annotation in an IMG tag. Its alt attribute holds the
		/// signer, the date and the text, and its src points to Postil.gif in the startup folder,
		/// fixed when the field is initialised.
		/// </summary>
		private string StrHeader = @"<IMG id=""Revision"" alt=""";
		private string StrTailer = @""" src=""" + Application.StartupPath + @"\Postil.gif"">";
		private string StrPaste;

		/// <summary>
		/// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
		/// O'Neil becomes O''Neil. Null becomes "".
		/// </summary>
		private static string SqlQuote(string Value)
		{
			if (Value == null)	return "";
			return Value.Replace("'", "''");
		}

		/// <summary>
		/// Returns true only when a non-empty real name is obtained, which comes back through
		/// DBRealName. A failed tracker insert only shows a warning and still returns true.
		/// </summary>
		private bool VisitDBPostil(ref string DBRealName)
		{
			if (DBPostil == null)	return false;

			// The same DataSet receives the SELECT result and is then passed to the insert.
			DataSet DS = new DataSet();
			string SqlString = "";
			string DBUserID = "";
			int ReturnValue = 0;
			// Local time is the fallback. When DBPostil is set, the server's clock is used, so
			// SIGN_TIME follows the database server.
			DateTime ChkDate = DateTime.Now;

			if (DBPostil != null)
				ChkDate = DBPostil.GetDataServiceDate();

			// Direct path: the signer is looked up by user name and password in MEDIC_BASE.
			if (BasicDoctor == "")	// 无须病历签名的情况
			{
				// An empty password matches only accounts whose PASSWORD is NULL or empty.
				if (this.textBoxPassword.Text.Trim() == "")
					SqlString = "SELECT MEDIC_NAME, UMID, USERNAME, PASSWORD FROM MEDIC_BASE " +
						"WHERE USERNAME = '" + SqlQuote(this.textBoxUserName.Text.Trim()) + "' AND (PASSWORD IS NULL OR PASSWORD = '')";
				else
					SqlString = "SELECT MEDIC_NAME, UMID, USERNAME, PASSWORD FROM MEDIC_BASE " +
						"WHERE USERNAME = '" + SqlQuote(this.textBoxUserName.Text.Trim()) + "' AND (PASSWORD='" +
						SqlQuote(PasswordReadable == "TRUE" ? this.textBoxPassword.Text.Trim() : UHIDCoded(this.textBoxPassword.Text.Trim())) + "')";

				// CommonSql returning 0 is treated as success. Every other code counts as a
				// connection failure.
				ReturnValue = DBPostil.CommonSql(SqlString, ref DS);
				switch(ReturnValue)
				{
				case 0:
					// Exactly one table with one row is required. Zero or several matching
					// accounts leave DBRealName as passed in, so the check after the switch
					// returns false with no message.
					if (DS.Tables.Count == 1 && DS.Tables[0].Rows.Count == 1)
					{
						if (DS.Tables[0].Columns.Contains("MEDIC_NAME"))
							DBRealName = DS.Tables[0].Rows[0]["MEDIC_NAME"].ToString();

						if (DS.Tables[0].Columns.Contains("UMID"))
							DBUserID = DS.Tables[0].Rows[0]["UMID"].ToString();
					
						// SQL_SERVER, DM and SYBASE quote ChkDate's default ToString, which
						// follows the current culture. ORACLE adds SN from sequence
						// SIGNING_TRACKER_SN and uses TO_DATE with an invariant format. DB2 wraps
						// the value in TIMESTAMP(). For any other type SqlString still holds the
						// SELECT, so the next CommonSql call reruns that query.
						if (DBPostil.DatabaseType() == "SQL_SERVER")
							SqlString = "INSERT INTO SIGNING_TRACKER (" +
								"SIGN_NAME, " +
								"SIGN_UMID, " +
								"SIGN_USERNAME, " +
								"SIGN_TIME, " +
								"SIGN_UHID, " +
								"SIGN_TYPE, " +
								"SIGN_TITLE, " +
								"SIGN_COMPUTER, " +
								"SIGN_IP" +
								") VALUES ('" +
								SqlQuote(DBRealName) + "', '" +
								DBUserID + "', '" +
								SqlQuote(this.textBoxUserName.Text.Trim()) + "', '" +
								ChkDate + "', '" +
								this.PostilUHID + "', " + PostilType + ", '" +
								SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
								PostilSignComputerIP + "'" +
								")";
						else if (DBPostil.DatabaseType() == "ORACLE")
							SqlString = "INSERT INTO SIGNING_TRACKER (" +
								"SN, " +                                 // 新增加的对应Oracle的SN字段
								"SIGN_NAME, " +
								"SIGN_UMID, " +
								"SIGN_USERNAME, " +
								"SIGN_TIME, " +
								"SIGN_UHID, " +
								"SIGN_TYPE, " +
								"SIGN_TITLE, " +
								"SIGN_COMPUTER, " +
								"SIGN_IP" +
								") VALUES (" +
								"SIGNING_TRACKER_SN.NEXTVAL, '" +      // 建立新的SN序号
								SqlQuote(DBRealName) + "', '" +
								DBUserID + "', '" +
								SqlQuote(this.textBoxUserName.Text.Trim()) + "', " +
								"TO_DATE('" + ChkDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS'), '" +
								this.PostilUHID + "', " + PostilType + ", '" +
								SqlQuote(this.PostilTitle) + "', '" + this.PostilSignComputerName + "', '" +
								this.PostilSignComputerIP + "'" +
								")";
						else if (DBPostil.DatabaseType() == "DM")
							SqlString = "INSERT INTO SIGNING_TRACKER (" +
								"SIGN_NAME, " +
								"SIGN_UMID, " +
								"SIGN_USERNAME, " +
								"SIGN_TIME, " +
								"SIGN_UHID, " +
								"SIGN_TYPE, " +
								"SIGN_TITLE, " +
								"SIGN_COMPUTER, " +
								"SIGN_IP" +
								") VALUES ('" +
								SqlQuote(DBRealName) + "', '" +
								DBUserID + "', '" +
								SqlQuote(this.textBoxUserName.Text.Trim()) + "', '" +
								ChkDate + "', '" +
								this.PostilUHID + "', " + PostilType + ", '" +
								SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
								PostilSignComputerIP + "'" +
								")";
						else if (DBPostil.DatabaseType() == "SYBASE")
							SqlString = "INSERT INTO SIGNING_TRACKER (" +
								"SIGN_NAME, " +
								"SIGN_UMID, " +
								"SIGN_USERNAME, " +
								"SIGN_TIME, " +
								"SIGN_UHID, " +
								"SIGN_TYPE, " +
								"SIGN_TITLE, " +
								"SIGN_COMPUTER, " +
								"SIGN_IP" +
								") VALUES ('" +
								SqlQuote(DBRealName) + "', '" +
								DBUserID + "', '" +
								SqlQuote(this.textBoxUserName.Text.Trim()) + "', '" +
								ChkDate + "', '" +
								this.PostilUHID + "', " + PostilType + ", '" +
								SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
								PostilSignComputerIP + "'" +
								")";
						else if	(DBPostil.DatabaseType() == "DB2")
							SqlString = "INSERT INTO SIGNING_TRACKER (" +
								"SIGN_NAME, " +
								"SIGN_UMID, " +
								"SIGN_USERNAME, " +
								"SIGN_TIME, " +
								"SIGN_UHID, " +
								"SIGN_TYPE, " +
								"SIGN_TITLE, " +
								"SIGN_COMPUTER, " +
								"SIGN_IP" +
								") VALUES ('" +
								SqlQuote(DBRealName) + "', '" +
								DBUserID + "', '" +
								SqlQuote(this.textBoxUserName.Text.Trim()) + "', " +
								"TIMESTAMP('" + ChkDate + "'), '" +
								this.PostilUHID + "', " + PostilType + ", '" +
								SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
								PostilSignComputerIP + "'" +
								")";
						// A failed insert only warns; DBRealName is already set, so the method
						// still succeeds.
						ReturnValue = DBPostil.CommonSql(SqlString, ref DS);
						if (ReturnValue != 0)
							MessageBox.Show("修改病历跟踪记录失败，请检查。", "JalviDex CalnoRo",
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					break;
				// Any nonzero code from the lookup query ends up here.
				default:
					MessageBox.Show("数据库连接失败，无法进行标注。", "JalviDex CalnoRo",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
				}
				// An empty name means the lookup did not identify exactly one signer.
				if (DBRealName == "")	return false;
			}
			else
			{
				//用新的存储过程验证签名医生身份.				
				ReturnValue = DBPostil.SignatureTest(
					this.textBoxUserName.Text.Trim(),
					PasswordReadable == "TRUE" ? this.textBoxPassword.Text.Trim() : UHIDCoded(this.textBoxPassword.Text.Trim()),
					ref DBRealName,
					ref DBUserID,
					BasicDoctor,
					true);

				// SignatureTest receives the name, the password (encoded unless readable),
				// BasicDoctor and true, and fills DBRealName and DBUserID. Result 0 leads to the
				// same dialect-specific tracker insert as the direct path.
				if (ReturnValue == 0)
				{
					if (DBPostil.DatabaseType() == "SQL_SERVER")
						SqlString = "INSERT INTO SIGNING_TRACKER (" +
							"SIGN_NAME, " +
							"SIGN_UMID, " +
							"SIGN_USERNAME, " +
							"SIGN_TIME, " +
							"SIGN_UHID, " +
							"SIGN_TYPE, " +
							"SIGN_TITLE, " +
							"SIGN_COMPUTER, " +
							"SIGN_IP" +
							") VALUES ('" +
							SqlQuote(DBRealName) + "', '" +
							DBUserID + "', '" +
							SqlQuote(this.textBoxUserName.Text.Trim()) + "', '" +
							ChkDate + "', '" +
							this.PostilUHID + "', " + PostilType + ", '" +
							SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
							PostilSignComputerIP + "'" +
							")";
					else if (DBPostil.DatabaseType() == "ORACLE")
						SqlString = "INSERT INTO SIGNING_TRACKER (" +
							"SN, " +
							"SIGN_NAME, " +
							"SIGN_UMID, " +
							"SIGN_USERNAME, " +
							"SIGN_TIME, " +
							"SIGN_UHID, " +
							"SIGN_TYPE, " +
							"SIGN_TITLE, " +
							"SIGN_COMPUTER, " +
							"SIGN_IP" +
							") VALUES (" +
							"SIGNING_TRACKER_SN.NEXTVAL, '" +
							SqlQuote(DBRealName) + "', '" +
							DBUserID + "', '" +
							SqlQuote(this.textBoxUserName.Text.Trim()) + "', " +
							"TO_DATE('" + ChkDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS'), '" +
							this.PostilUHID + "', " + PostilType + ", '" +
							SqlQuote(this.PostilTitle) + "', '" + this.PostilSignComputerName + "', '" +
							this.PostilSignComputerIP + "'" +
							")";
					else if (DBPostil.DatabaseType() == "DM")
						SqlString = "INSERT INTO SIGNING_TRACKER (" +
							"SIGN_NAME, " +
							"SIGN_UMID, " +
							"SIGN_USERNAME, " +
							"SIGN_TIME, " +
							"SIGN_UHID, " +
							"SIGN_TYPE, " +
							"SIGN_TITLE, " +
							"SIGN_COMPUTER, " +
							"SIGN_IP" +
							") VALUES ('" +
							SqlQuote(DBRealName) + "', '" +
							DBUserID + "', '" +
							SqlQuote(this.textBoxUserName.Text.Trim()) + "', '" +
							ChkDate + "', '" +
							this.PostilUHID + "', " + PostilType + ", '" +
							SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
							PostilSignComputerIP + "'" +
							")";
					else if (DBPostil.DatabaseType() == "SYBASE")
						SqlString = "INSERT INTO SIGNING_TRACKER (" +
							"SIGN_NAME, " +
							"SIGN_UMID, " +
							"SIGN_USERNAME, " +
							"SIGN_TIME, " +
							"SIGN_UHID, " +
							"SIGN_TYPE, " +
							"SIGN_TITLE, " +
							"SIGN_COMPUTER, " +
							"SIGN_IP" +
							") VALUES ('" +
							SqlQuote(DBRealName) + "', '" +
							DBUserID + "', '" +
							SqlQuote(this.textBoxUserName.Text.Trim()) + "', '" +
							ChkDate + "', '" +
							this.PostilUHID + "', " + PostilType + ", '" +
							SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
							PostilSignComputerIP + "'" +
							")";
					else if	(DBPostil.DatabaseType() == "DB2")
						SqlString = "INSERT INTO SIGNING_TRACKER (" +
							"SIGN_NAME, " +
							"SIGN_UMID, " +
							"SIGN_USERNAME, " +
							"SIGN_TIME, " +
							"SIGN_UHID, " +
							"SIGN_TYPE, " +
							"SIGN_TITLE, " +
							"SIGN_COMPUTER, " +
							"SIGN_IP" +
							") VALUES ('" +
							SqlQuote(DBRealName) + "', '" +
							DBUserID + "', '" +
							SqlQuote(this.textBoxUserName.Text.Trim()) + "', " +
							"TIMESTAMP('" + ChkDate + "'), '" +
							this.PostilUHID + "', " + PostilType + ", '" +
							SqlQuote(PostilTitle) + "', '" + PostilSignComputerName + "', '" +
							PostilSignComputerIP + "'" +
							")";
					ReturnValue = DBPostil.CommonSql(SqlString, ref DS);
					if (ReturnValue != 0)
						MessageBox.Show("修改病历跟踪记录失败，请检查。", "JalviDex CalnoRo",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					// By their messages, code 6 means the signer's title is undefined or ranks
					// below the original doctor's, and 10 means the credentials failed. Every
					// other nonzero code gets a generic message.
					if (ReturnValue == 6)
					{
						MessageBox.Show("本医生无权签名，可能的原因为本医生的职称没有定义，或者本医生的职称低于原医生。",
							"JalviDex CalnoRo", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return false;
					}
					else if (ReturnValue == 10)
					{
						MessageBox.Show("用户名和密码无法通过签名验证。", "JalviDex CalnoRo", MessageBoxButtons.OK,
							MessageBoxIcon.Information);
						return false;
					}
					else
					{
						MessageBox.Show("发生未知错误，无法验证签名内容。", "JalviDex CalnoRo", MessageBoxButtons.OK,
							MessageBoxIcon.Information);
						return false;
					}
				}
				// Even after result 0, an empty returned name counts as failure.
				if (DBRealName == "")	return false;
			}
			return true;
		}
		
		/// <summary>
		/// 把PrimaryString编码,返回编码后的字符串;
		/// 编码过程为：
		/// 1、把PrimaryString的各个字符用标准的UTF-8格式转换成字节达到各字符数组.
		/// 2、按一定算法得到两个byte整数；
		/// 3、按第二个byte为节点把字符进行矩阵转换；
		/// 4、加上第1步得到的字节之和后转换成两字节的字母；
		/// 5、按第一个得到的数字进行字符转换；
		/// 6、追加上第二个得到的数字；
		/// </summary>
		/// <param name="PrimaryString">需编码的字符串;</param>
		/// <returns>编码后的字符串;</returns>
		public string UHIDCoded(string PrimaryString)
		{
			// Output always consists of the letters A to Z. The first letter is the folded byte
			// sum, followed by two letters per input byte, with extra letters inserted at
			// UHIDMatrix positions, and the last letter is the folded tail value. Changing any
			// step changes the value compared with stored MEDIC_BASE passwords.
			if (PrimaryString.Trim() == "")
				return "";

			string TobeRetValue = "";
			UTF8Encoding TranToByteArray = new UTF8Encoding();
			byte[] SourceByte = TranToByteArray.GetBytes(PrimaryString);
			byte[] MatchByte = new byte[0];
			byte[] TobeRetByte = new byte[0];
			int MatchPlace			= 0;	// 用于计算匹配位置
			int SourceSumValue		= 0;
			int TobeRetFirstValue	= 0;	// (要保存并返回的第一个值).
			int TobeRetLastValue	= 0;	// (要保存并返回的最后的值).
			int MedQuotientValue	= 0;
			int MedRemainderValue	= 0;

			if (SourceByte.Length == 0)	return "";
			else
			{
				for(int i = 0;i < SourceByte.Length; ++i)
				{
					// Before each byte is added, a running total above 721 is reset to 127, which
					// keeps the total bounded for long inputs.
					if (SourceSumValue > 721)	// 当超过一个数值的大小时,清空SourceSumValue;
						SourceSumValue = 127;	// 随便赋值这个数.
					SourceSumValue += SourceByte[i] + i % 4;
				}
				// Worked example for "A" (byte 65): the sum is 65, plus 65%37=28 gives 93, and the
				// tail value is 93+93%21=102.
				SourceSumValue += SourceSumValue % 37;

				TobeRetLastValue = SourceSumValue + SourceSumValue % 21;

				// Folding: modulo 256, then divide by 3 above 90, then add 26 up to three times
				// below 65. Every result lands in 65 to 90. Example: 93 becomes 31, then 57, then
				// 83 ('S').
				if (SourceSumValue > 255 )		// 按A-Z字符的Ascii码进行求余数.
					SourceSumValue %= 256;
				if(SourceSumValue > 90)// 大于Z的字母都转成小于Z的(只有由26个)大写字母.
					SourceSumValue = SourceSumValue / 3;
				if(SourceSumValue < 65)// 小于A的字母都转成大于A的(只有由26个)大写字母.
				{
					SourceSumValue += 26 ;
					if (SourceSumValue < 65)	SourceSumValue += 26;
					if (SourceSumValue < 65)	SourceSumValue += 26;
				}

				// The same folding for the tail value: 102 becomes 34, then 60, then 86 ('V').
				if(TobeRetLastValue > 255 )		// 按A-Z字符的Ascii码进行求余数.
					TobeRetLastValue %= 256;
				if(TobeRetLastValue > 90)// 大于Z的字母都转成小于Z的(只有由26个)大写字母.
					TobeRetLastValue = TobeRetLastValue / 3;
				if(TobeRetLastValue < 65)// 小于A的字母都转成大于A的(只有由26个)大写字母.
				{
					TobeRetLastValue += 26 ;
					if (TobeRetLastValue < 65)	TobeRetLastValue += 26;
					if (TobeRetLastValue < 65)	TobeRetLastValue += 26;
				}

				// The folded sum is always a letter, so UHIDMatrix always finds a table. For "A",
				// 'S' gives {1,2,6,12}, which does not include 0.
				MatchByte = UHIDMatrix(SourceSumValue, SourceByte.Length);
				// The buffer is oversized. Unwritten slots stay zero and are stripped by the final
				// Replace.
				TobeRetByte = new byte[SourceByte.Length * 2  + MatchByte.Length + 2];

				TobeRetFirstValue = 0;
				TobeRetByte[TobeRetFirstValue] = (byte)SourceSumValue;
				TobeRetFirstValue = 1;

				for(int i = 0;i < SourceByte.Length; ++i)
				{
					for(int j = 0;j<MatchByte.Length;++j)
					{
						// When i is a matrix entry, one filler letter is inserted and later pairs
						// shift right by one. (j+1)*66%26 is evaluated before it is added, and the
						// result stays in 65 to 89.
						if(i == MatchByte[j])
						{
							MatchPlace = SourceSumValue +
								(j + 1) * 66 % 26;
							if(MatchPlace > 90)	MatchPlace -= 26;
							TobeRetByte[TobeRetFirstValue + i] = (byte)MatchPlace;
							TobeRetFirstValue ++;
							break;
						}
					}
					// The byte cast wraps modulo 256. For "A": 65+86+19=170, 170/26=6 gives 'G',
					// 170%26=14 gives 'O'.
					SourceByte[i] = (byte)(SourceByte[i] + TobeRetLastValue + 19);
					MedQuotientValue  = SourceByte[i] / 26;
					MedRemainderValue = SourceByte[i] % 26;
					TobeRetByte[TobeRetFirstValue + i]		= (byte)(MedQuotientValue + 65);
					TobeRetByte[TobeRetFirstValue + i + 1]  = (byte)(MedRemainderValue + 65);
					TobeRetFirstValue ++;
					// After the last pair, the tail letter is written when room remains. "A"
					// yields S,G,O,V followed by zeros, giving "SGOV".
					if(i == SourceByte.Length - 1 && TobeRetByte.Length > TobeRetFirstValue + i + 1)
						TobeRetByte[TobeRetFirstValue + i + 1]  = (byte)(TobeRetLastValue);
				}
				TobeRetValue = TranToByteArray.GetString(TobeRetByte);
				return  TobeRetValue.Replace("\0","");
			}
		}

		/// <summary>
		/// 把PrimaryString解码,返回码后的字符串;
		/// 解码过程为：
		/// 1、得到首末的二个字母；
		/// 2、按一定算法得到两个byte整数；
		/// 3、按第二个byte为节点把字符进行矩阵转换；
		/// 4、加上第1步得到的字节之和后转换成两字节的字母；
		/// 5、按第一个得到的数字进行字符转换；
		/// 7、得到字节之和后转换成1字节的UTF-8格式的字符串；
		/// </summary>
		/// <param name="PrimaryString">需解码的字符串;</param>
		/// <returns>解码后的字符串;</returns>
		public string UHIDDecoded(string PrimaryString)
		{
			// The first byte picks the matrix and the last byte is the offset. Pairs are decoded
			// with (hi-65)*26+(lo-65)-last-19 and cast to byte, so out-of-range letters wrap.
			if (PrimaryString.Trim() == "")
				return "";

			string TobeRetValue = "";
			UTF8Encoding TranToByteArray = new UTF8Encoding();
			byte[] SourceByte = TranToByteArray.GetBytes(PrimaryString);
			byte[] MatchByte = new byte[0];
			byte[] TobeRetByte = new byte[0];
			bool   EqualMatrix = false;
			int MatchPlace		 = 0;	//占位值,用于计算匹配个数
			int TobeRetFirstValue = 0;	// (需要保存的第一个值).
			int TobeRetLastValue = 0;	// (需要保存的最后的值).
			int MedValue = 0;

			if (SourceByte.Length == 0) return "";
			else
			{
				TobeRetFirstValue	= SourceByte[0];
				TobeRetLastValue	= SourceByte[SourceByte.Length - 1];
				// The table is chosen from the input's first byte. A first character outside A to
				// Z yields an empty table, so no positions are skipped.
				MatchByte = UHIDMatrix(TobeRetFirstValue, SourceByte.Length);
				TobeRetByte = new byte[SourceByte.Length];
				// Tracing "SGOV": first=83, last=86, and the skipped positions are 3, 6, 15 and
				// 28. i=1 gives (6*26+14)-86-19=65, which is 'A'. The inner i++ steps over the
				// pair's second letter.
				for(int i = 1;i < SourceByte.Length - 2;i++)
				{
					EqualMatrix = false;
					for(int j = 0;j<MatchByte.Length;++j)
					{
						// The filler positions mirror the encoder: entry j sits at twice its value
						// plus the j+1 fillers before and including it.
						MatchPlace = MatchByte[j] * 2 + j + 1;
						if(i == MatchPlace)
						{
							EqualMatrix = true;
							break;
						}
					}
					if(EqualMatrix)	continue;
					MedValue = (SourceByte[i] - 65) * 26 + (SourceByte[i + 1] - 65);
					MedValue = MedValue - TobeRetLastValue - 19;
					TobeRetByte[i] = (byte)MedValue;
					i++;
				}
				// Index 0 is never written, so at least one zero is always counted, and the zero
				// bytes are packed out. Decoded bytes that come out as 0 are also dropped.
				MatchPlace = 0;
				for(int i = 0;i < TobeRetByte.Length;++i)
					if (TobeRetByte[i] == 0)	MatchPlace ++;
				if (MatchPlace != 0)
				{
					MatchByte = new byte[TobeRetByte.Length - MatchPlace];
					MatchPlace = 0;
					for(int i = 0;i < TobeRetByte.Length;++i)
					{
						if (TobeRetByte[i] == 0)	MatchPlace ++;
						else		MatchByte[i - MatchPlace] = TobeRetByte[i];
					}
				}
				TobeRetValue = TranToByteArray.GetString(MatchByte);
				return TobeRetValue;
			}
		}

		/// <summary>
		/// 把PrimaryInteger转换成byte数组;
		/// </summary>
		/// <param name="PrimaryInteger">需转换的整数;</param>
		/// <param name="Capacity">长度;</param>
		/// <returns>转换后的byte数组;</returns>
		private byte[] UHIDMatrix(int PrimaryInteger,int Capacity)
		{
			// Returns the base table for the letter, repeated once per full block of 13 in
			// Capacity, with each repeat shifted by 13.
			byte[] TobeRetArray = new byte[0];
			byte[] GroundArray = new byte[0];
			int MatrixLong		= Capacity / 13;
			int ForCol          = 0;
			int ForRow			= 0;
			int ForIndex		= 0;

			// Each of the 26 letters A to Z has a case. Any other value leaves GroundArray empty,
			// and the result is then an empty array.
			switch(PrimaryInteger)
			{
				case (int)'A':	// 65;
				case (int)'J':	// 74;
				case (int)'O':	// 79;
				case (int)'R':	// 82;
					GroundArray = new byte[1]{1};
					break;
				case (int)'C':	// 67;
				case (int)'I':	// 73;
				case (int)'M':	// 77;
				case (int)'T':	// 84;
					GroundArray = new byte[2]{3,6};
					break;
				case (int)'D':	// 68;
				case (int)'H':	// 72;
				case (int)'L':	// 76;
				case (int)'U':	// 85;
					GroundArray = new byte[3]{2,4,9};
					break;
				case (int)'B':	// 66;
				case (int)'E':	// 69;
				case (int)'Q':	// 81;
				case (int)'S':	// 83;
					GroundArray = new byte[4] {1,2,6,12};
					break;
				case (int)'G':	// 71;
				case (int)'N':	// 78;
				case (int)'V':	// 86;
				case (int)'X':	// 88;
					GroundArray = new byte[5] {1,3,5,7,9};
					break;
				case (int)'F':	// 70;
				case (int)'K':	// 75;
				case (int)'P':	// 80;
				case (int)'Y':	// 89;
					GroundArray = new byte[6]{3,5,7,8,9,10};
					break;
				case (int)'W':	// 87;
				case (int)'Z':	// 90;
					GroundArray = new byte[7]{1,3,5,8,10,11,12};
					break;
			}

			if(MatrixLong == 0) return GroundArray;
			else
			{
				// Example: 'C' with Capacity 30 gives MatrixLong 2, so {3,6} becomes
				// [3,6,16,19,29,32]. (ForCol+Length)%Length equals ForCol%Length.
				TobeRetArray = new byte[GroundArray.Length * (MatrixLong + 1)];
				for(ForCol = 0;ForCol < TobeRetArray.Length;++ForCol)
				{
					ForRow = ForCol / GroundArray.Length;
					ForIndex = (ForCol + GroundArray.Length) % GroundArray.Length;
					TobeRetArray[ForCol] = (byte)(ForRow * 13 + GroundArray[ForIndex]);
				}
				return TobeRetArray;
			}
		}

		/// <summary>
		/// Builds the controls and wires the click, drag, validation and closing handlers.
		/// </summary>
		public FormPostil()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only disposes the designer container, which owns the tooltip.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormPostil));
			this.textBoxModifyTo = new System.Windows.Forms.TextBox();
			this.panelIcon = new System.Windows.Forms.Panel();
			this.labelClose = new System.Windows.Forms.Label();
			this.labelCaption = new System.Windows.Forms.Label();
			this.panelPostil = new System.Windows.Forms.Panel();
			this.panelContainer = new System.Windows.Forms.Panel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.labelUserName = new System.Windows.Forms.Label();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.labelNameAndDate = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.panelTop = new System.Windows.Forms.Panel();
			this.labelOK = new System.Windows.Forms.Label();
			this.toolTipPostil = new System.Windows.Forms.ToolTip(this.components);
			this.panelPostil.SuspendLayout();
			this.panelContainer.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.panelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxModifyTo
			// 
			this.textBoxModifyTo.AutoSize = false;
			this.textBoxModifyTo.BackColor = System.Drawing.SystemColors.Info;
			this.textBoxModifyTo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxModifyTo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxModifyTo.Location = new System.Drawing.Point(4, 4);
			this.textBoxModifyTo.Multiline = true;
			this.textBoxModifyTo.Name = "textBoxModifyTo";
			this.textBoxModifyTo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxModifyTo.Size = new System.Drawing.Size(236, 166);
			this.textBoxModifyTo.TabIndex = 5;
			this.textBoxModifyTo.Text = "将标注的内容";
			this.toolTipPostil.SetToolTip(this.textBoxModifyTo, "将标注的内容");
			this.textBoxModifyTo.WordWrap = false;
			this.textBoxModifyTo.Validated += new System.EventHandler(this.textBoxModifyTo_Validated);
			// 
			// panelIcon
			// 
			this.panelIcon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelIcon.BackgroundImage")));
			this.panelIcon.Location = new System.Drawing.Point(4, 4);
			this.panelIcon.Name = "panelIcon";
			this.panelIcon.Size = new System.Drawing.Size(16, 16);
			this.panelIcon.TabIndex = 0;
			this.toolTipPostil.SetToolTip(this.panelIcon, "标注符号");
			// 
			// labelClose
			// 
			this.labelClose.BackColor = System.Drawing.Color.Peru;
			this.labelClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.labelClose.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelClose.ForeColor = System.Drawing.SystemColors.Window;
			this.labelClose.Location = new System.Drawing.Point(224, 4);
			this.labelClose.Name = "labelClose";
			this.labelClose.Size = new System.Drawing.Size(16, 16);
			this.labelClose.TabIndex = 2;
			this.labelClose.Text = "X";
			this.labelClose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.toolTipPostil.SetToolTip(this.labelClose, "取消");
			this.labelClose.Click += new System.EventHandler(this.label_Click);
			// 
			// labelCaption
			// 
			this.labelCaption.BackColor = System.Drawing.Color.Peru;
			this.labelCaption.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCaption.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.labelCaption.Location = new System.Drawing.Point(24, 4);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(176, 16);
			this.labelCaption.TabIndex = 1;
			this.labelCaption.Text = "标注病历";
			this.labelCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipPostil.SetToolTip(this.labelCaption, "标注病历");
			this.labelCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labelCaption_MouseMove);
			this.labelCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelCaption_MouseDown);
			// 
			// panelPostil
			// 
			this.panelPostil.BackColor = System.Drawing.Color.Moccasin;
			this.panelPostil.Controls.Add(this.panelContainer);
			this.panelPostil.Controls.Add(this.panelBottom);
			this.panelPostil.Controls.Add(this.panelTop);
			this.panelPostil.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPostil.Location = new System.Drawing.Point(1, 1);
			this.panelPostil.Name = "panelPostil";
			this.panelPostil.Size = new System.Drawing.Size(244, 262);
			this.panelPostil.TabIndex = 7;
			// 
			// panelContainer
			// 
			this.panelContainer.BackColor = System.Drawing.SystemColors.Window;
			this.panelContainer.Controls.Add(this.textBoxModifyTo);
			this.panelContainer.DockPadding.All = 4;
			this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelContainer.Location = new System.Drawing.Point(0, 24);
			this.panelContainer.Name = "panelContainer";
			this.panelContainer.Size = new System.Drawing.Size(244, 174);
			this.panelContainer.TabIndex = 10;
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.Color.Moccasin;
			this.panelBottom.Controls.Add(this.labelUserName);
			this.panelBottom.Controls.Add(this.textBoxUserName);
			this.panelBottom.Controls.Add(this.labelNameAndDate);
			this.panelBottom.Controls.Add(this.labelPassword);
			this.panelBottom.Controls.Add(this.textBoxPassword);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 198);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(244, 64);
			this.panelBottom.TabIndex = 11;
			// 
			// labelUserName
			// 
			this.labelUserName.Location = new System.Drawing.Point(8, 3);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(88, 16);
			this.labelUserName.TabIndex = 5;
			this.labelUserName.Text = "用户名(&U)";
			this.labelUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.AutoSize = false;
			this.textBoxUserName.BackColor = System.Drawing.SystemColors.Info;
			this.textBoxUserName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxUserName.Location = new System.Drawing.Point(104, 4);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(136, 18);
			this.textBoxUserName.TabIndex = 4;
			this.textBoxUserName.Text = "";
			this.toolTipPostil.SetToolTip(this.textBoxUserName, "在此输入标注者的用户名");
			// 
			// labelNameAndDate
			// 
			this.labelNameAndDate.Location = new System.Drawing.Point(8, 48);
			this.labelNameAndDate.Name = "labelNameAndDate";
			this.labelNameAndDate.Size = new System.Drawing.Size(232, 16);
			this.labelNameAndDate.TabIndex = 3;
			this.labelNameAndDate.Text = "标注日期";
			this.labelNameAndDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipPostil.SetToolTip(this.labelNameAndDate, "标注医生和标注日期");
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(8, 24);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(88, 16);
			this.labelPassword.TabIndex = 1;
			this.labelPassword.Text = "密码(&P)";
			this.labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.AutoSize = false;
			this.textBoxPassword.BackColor = System.Drawing.SystemColors.Info;
			this.textBoxPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxPassword.Location = new System.Drawing.Point(104, 25);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(136, 18);
			this.textBoxPassword.TabIndex = 0;
			this.textBoxPassword.Text = "";
			this.toolTipPostil.SetToolTip(this.textBoxPassword, "在此输入标注者的签名密码");
			this.textBoxPassword.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxPassword_Validating);
			// 
			// panelTop
			// 
			this.panelTop.BackColor = System.Drawing.Color.Moccasin;
			this.panelTop.Controls.Add(this.labelOK);
			this.panelTop.Controls.Add(this.panelIcon);
			this.panelTop.Controls.Add(this.labelCaption);
			this.panelTop.Controls.Add(this.labelClose);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(244, 24);
			this.panelTop.TabIndex = 7;
			// 
			// labelOK
			// 
			this.labelOK.BackColor = System.Drawing.Color.Peru;
			this.labelOK.Cursor = System.Windows.Forms.Cursors.Hand;
			this.labelOK.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelOK.ForeColor = System.Drawing.SystemColors.Window;
			this.labelOK.Location = new System.Drawing.Point(204, 4);
			this.labelOK.Name = "labelOK";
			this.labelOK.Size = new System.Drawing.Size(16, 16);
			this.labelOK.TabIndex = 3;
			this.labelOK.Text = "O";
			this.labelOK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.toolTipPostil.SetToolTip(this.labelOK, "确定");
			this.labelOK.Click += new System.EventHandler(this.label_Click);
			// 
			// FormPostil
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.Olive;
			this.ClientSize = new System.Drawing.Size(246, 264);
			this.Controls.Add(this.panelPostil);
			this.DockPadding.All = 1;
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormPostil";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FormPostil";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormPostil_Closing);
			this.panelPostil.ResumeLayout(false);
			this.panelContainer.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The setter fills the text box and stamps the date label with "标注日期 " and the current
		/// local time. The getter returns the last set or validated text, which may lag the box
		/// until it validates.
		/// </summary>
		public string ModifyTo
		{
			get{ return m_ModifyTo; }
			set
			{	
				m_ModifyTo = value;
				textBoxModifyTo.Text = m_ModifyTo; 
				labelNameAndDate.Text = "标注日期 " + DateTime.Now.ToString();
			}
		}

		/// <summary>
		/// Raised with the finished HTML string in the sender slot and null event args.
		/// </summary>
		public event System.EventHandler PostilOK;

		/// <summary>
		/// Raised with the message text in the sender slot and null event args.
		/// </summary>
		public event System.EventHandler UserMessage;

		/// <summary>
		/// Shared by labelOK and labelClose, told apart by reference comparison with sender.
		/// </summary>
		private void label_Click(object sender, System.EventArgs e)
		{
			string DBUserName = "";

			if(sender == labelOK)
			{
				// Blank annotation text is reported through UserMessage and no database work is
				// done.
				if (this.textBoxModifyTo.Text.Trim() == "")
				{
					UserMessage(@"没有填写将标注的内容。",null);
					textBoxModifyTo.Focus();
				}
				else if (VisitDBPostil(ref DBUserName))	//无医生名档或无签名医生权限;
				{
					// The alt value is the signer name, CRLF, the date label, a space and the
					// annotation. Only the annotation goes through HtmlAttributeEncode, which
					// escapes quotes, ampersands and angle brackets.
					this.StrPaste = this.StrHeader + DBUserName + "\r\n" + 
						labelNameAndDate.Text.Trim() + " " + 
						System.Web.HttpUtility.HtmlAttributeEncode(textBoxModifyTo.Text.Trim()) + this.StrTailer;
					PostilOK(this.StrPaste,null);
					// The fields are cleared before Close, which the Closing handler turns into
					// Hide.
					this.textBoxModifyTo.Text = "";
					this.textBoxUserName.Text = "";
					this.textBoxPassword.Text = "";
					this.Close();
				}
				else
				{
					// After a failed check, the whole password is selected so the user can retype
					// it.
					this.textBoxPassword.SelectionStart = 0;
					this.textBoxPassword.SelectionLength = this.textBoxPassword.Text.Length;
					this.textBoxPassword.Focus();
				}
			}
			else if (sender == this.labelClose)
			{
				this.Close();
			}
		}

		/// <summary>
		/// Moves the borderless form while the left or middle button is held on the caption.
		/// </summary>
		private void labelCaption_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.None)	return;
			if(e.Button == System.Windows.Forms.MouseButtons.Right)	return;

			// The new Location is the caption parent's screen origin plus the pointer's movement
			// since the press. The 24 and 4 subtracted on MouseDown are added back here and cancel
			// out.
			pointInside =
				this.labelCaption.Parent.PointToScreen(new System.Drawing.Point(e.X,e.Y));
			pointInside.X = pointInside.X - (this.LocalX + 24);
			pointInside.Y = pointInside.Y - (this.LocalY + 4);
			this.Location = pointInside;
		}

		/// <summary>
		/// Records the press point minus the caption's (24,4) position inside panelTop.
		/// </summary>
		private void labelCaption_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.LocalX = e.X - 24;
			this.LocalY = e.Y - 4;
		}

		/// <summary>
		/// Copies edits back so ModifyTo's getter reflects typed text.
		/// </summary>
		private void textBoxModifyTo_Validated(object sender, System.EventArgs e)
		{
			m_ModifyTo = textBoxModifyTo.Text;
		}

		/// <summary>
		/// Cancelling keeps the instance alive for reuse. Only the credentials are cleared here;
		/// annotation text is cleared only after a successful OK.
		/// </summary>
		private void FormPostil_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			this.textBoxUserName.Text = "";
			this.textBoxPassword.Text = "";
			this.Hide();
		}

		/// <summary>
		/// When the password box loses focus, the date label is stamped again, with a full-width
		/// colon, so the date embedded in the result follows credential entry.
		/// </summary>
		private void textBoxPassword_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.labelNameAndDate.Text = "标注日期：" + DateTime.Now.ToString();
		}
	}
}
