/*
 * Helpers shared by the tests. They open a DataService on the connection string in
 * Mordor_ConnectionString, run SQL and return the first table, seed doctors, read signing rows,
 * and drive a form's private controls by reflection. Test parallelism is disabled because the
 * forms' static fields and the one database are shared.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Towers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Mordor.Tests
{
	/// <summary>
	/// 测试库(stubs/postgres.sh 启动, 连接串在环境变量 Mordor_ConnectionString 中)和窗体操作.
	/// </summary>
	internal static class TestDatabase
	{
		public static DataService Open()
		{
			return new DataService(Environment.GetEnvironmentVariable("Mordor_ConnectionString"), "SQL_SERVER");
		}

		public static DataTable Query(string SqlString)
		{
			DataSet DS = new DataSet();
			if (Open().CommonSql(SqlString, ref DS) != 0)
				throw new InvalidOperationException(SqlString);
			// Throws with the SQL as its message on any non-zero code. Gives null when the
			// statement returns no table, as an INSERT does.
			return DS.Tables.Count == 0 ? null : DS.Tables[0];
		}

		public static void AddDoctor(string UserName, string RealName, string Password, string TitleRank)
		{
			// UserName doubles as UMID, and TitleRank goes in unquoted, so it must be a numeric
			// literal such as "2".
			Query("INSERT INTO MEDIC_BASE (UMID, MEDIC_NAME, USERNAME, PASSWORD, TITLE_RANK) VALUES ('" +
				UserName + "', '" + RealName + "', '" + UserName + "', '" + Password + "', " + TitleRank + ")");
		}

		public static DataTable Signed(string UHID)
		{
			return Query("SELECT * FROM SIGNING_TRACKER WHERE SIGN_UHID = '" + UHID + "'");
		}

		/// <summary>
		/// 在窗体的用户名和密码框中输入, 再按"确定".
		/// </summary>
		public static void Sign(Form Target, string UserName, string Password)
		{
			((TextBox)Member(Target, "textBoxUserName")).Text = UserName;
			((TextBox)Member(Target, "textBoxPassword")).Text = Password;
			// Invokes the private label_Click with labelOK as sender, as a click on that label
			// would.
			Target.GetType().GetMethod("label_Click", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Target, new object[] { Member(Target, "labelOK"), EventArgs.Empty });
		}

		public static object Member(Form Target, string Name)
		{
			// A field name that does not exist makes GetField return null, so GetValue then throws
			// NullReferenceException.
			return Target.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Target);
		}
	}
}
