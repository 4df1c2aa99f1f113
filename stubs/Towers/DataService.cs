// 替代品：Towers.DataService 是厂商另一程序集中的数据服务类，这里没有它。
// 本类只含 Mordor 调用的成员，把 SQL 交给 PostgreSQL（代替医院的数据库服务器）执行，
// 签名验证的存储过程在这里用 C# 实现。
namespace Towers
{
	using System;
	using System.Data;
	using System.IO;
	using System.Xml;
	using System.Xml.Xsl;
	using Npgsql;

	public class DataService
	{
		private string m_ConnectionString;
		private string m_DatabaseType;

		/// <summary>
		/// 连接串和数据库类型均由调用者的设置给出.
		/// </summary>
		public DataService(string ConnectionString, string DatabaseType)
		{
			m_ConnectionString = ConnectionString;
			m_DatabaseType = DatabaseType;
		}

		public string DatabaseType()
		{
			return m_DatabaseType;
		}

		/// <summary>
		/// 数据库服务器的本地时间; 无法连接时用本机时间.
		/// </summary>
		public DateTime GetDataServiceDate()
		{
			try
			{
				using (NpgsqlConnection Connection = new NpgsqlConnection(m_ConnectionString))
				{
					Connection.Open();
					return (DateTime)new NpgsqlCommand("SELECT LOCALTIMESTAMP", Connection).ExecuteScalar();
				}
			}
			catch (Exception)
			{
				return DateTime.Now;
			}
		}

		/// <summary>
		/// 执行SQL语句, 查询结果放在新的DataSet中由DS返回.
		/// 返回: 0 成功; 3 无法连接数据库; 1 语句执行失败.
		/// </summary>
		public int CommonSql(string SqlString, ref DataSet DS)
		{
			using (NpgsqlConnection Connection = new NpgsqlConnection(m_ConnectionString))
			{
				try
				{
					Connection.Open();
				}
				catch (Exception)
				{
					return 3;
				}
				try
				{
					DataSet Result = new DataSet();
					new NpgsqlDataAdapter(SqlString, Connection).Fill(Result);
					DS = Result;
					return 0;
				}
				catch (Exception)
				{
					return 1;
				}
			}
		}

		/// <summary>
		/// 验证签名医生身份: 10 用户名或密码不对; 6 职称没有定义或低于原医生(BasicDoctor); 3 无法连接数据库; 0 通过.
		/// </summary>
		public int SignatureTest(string UserName, string Password, ref string RealName, ref string UMID, string BasicDoctor, bool CheckTitle)
		{
			DataSet DS = new DataSet();
			string SqlString = "SELECT S.MEDIC_NAME, S.UMID, S.TITLE_RANK, B.TITLE_RANK AS BASIC_RANK FROM MEDIC_BASE S " +
				"LEFT JOIN MEDIC_BASE B ON B.USERNAME = '" + SqlQuote(BasicDoctor) + "' " +
				"WHERE S.USERNAME = '" + SqlQuote(UserName) + "' AND COALESCE(S.PASSWORD, '') = '" + SqlQuote(Password) + "'";
			int ReturnValue = CommonSql(SqlString, ref DS);
			if (ReturnValue != 0)
				return ReturnValue;
			if (DS.Tables[0].Rows.Count == 0)
				return 10;

			DataRow Signer = DS.Tables[0].Rows[0];
			if (CheckTitle && (Signer["TITLE_RANK"] == DBNull.Value ||
				(Signer["BASIC_RANK"] != DBNull.Value && (int)Signer["TITLE_RANK"] < (int)Signer["BASIC_RANK"])))
				return 6;

			RealName = Signer["MEDIC_NAME"].ToString();
			UMID = Signer["UMID"].ToString();
			return 0;
		}

		/// <summary>
		/// 把XmlSubItem放入XmlData的Result元素中, 用程序目录下的XsltFile转换成HTML.
		/// 返回: 0 成功; 1 样式文件不存在; 2 XML或样式出错.
		/// </summary>
		public int ConvertXmlToHTML(string XmlData, string XmlSubItem, string XsltFile, ref string HTML)
		{
			string XsltPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, XsltFile);
			if (!File.Exists(XsltPath))
				return 1;
			try
			{
				XmlDocument Data = new XmlDocument();
				Data.LoadXml(XmlData);
				XmlDocumentFragment SubItem = Data.CreateDocumentFragment();
				SubItem.InnerXml = XmlSubItem;
				Data.SelectSingleNode("//Result").AppendChild(SubItem);

				XslCompiledTransform Transform = new XslCompiledTransform();
				Transform.Load(XsltPath);
				StringWriter Writer = new StringWriter();
				Transform.Transform(Data, null, Writer);
				HTML = Writer.ToString();
				return 0;
			}
			catch (Exception)
			{
				return 2;
			}
		}

		private static string SqlQuote(string Value)
		{
			if (Value == null)	return "";
			return Value.Replace("'", "''");
		}
	}
}
