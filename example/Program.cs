/*
 * Command-line harness that runs the record-editor forms and ClassMordor without the editor. Main
 * checks the argument count for each command. It then gives FormPostil and FormRevision one shared
 * DataService and the same PasswordReadable setting from the app config, and only after that
 * dispatches, so every command sees one database setup. The signing commands show modal dialogs
 * whose OK and UserMessage events print their sender. The tooltip command runs its own message
 * loop until the tip hides.
 */
namespace Mordor.Example
{
	using System;
	using System.Configuration;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using Towers;

	/// <summary>
	/// 示例: 像病历编辑器那样创建窗体, 交给它们数据服务, 监听事件, 调用ClassMordor.
	/// </summary>
	public class Program
	{
		public static int Main(string[] args)
		{
			Console.OutputEncoding = new UTF8Encoding(false);
			// Two arguments are the minimum. postil also needs TITLE (3) and revision also needs
			// TEXT (4), so "revision R-1 title" with 3 arguments prints usage and returns 1.
			if (args.Length < 2 || (args[0] == "postil" && args.Length < 3) || (args[0] == "revision" && args.Length < 4))
			{
				Console.WriteLine("用法: postil UHID TITLE [BASICDOCTOR] | revision UHID TITLE TEXT [BASICDOCTOR] | mordor FILE [VALUE ...] | lis FILE | tooltip TEXT | uhid TEXT");
				return 1;
			}
			// The static data service and setting are assigned before any form is created, and
			// FormRevision reuses the same instance.
			FormPostil.DBPostil = new DataService(ConfigurationManager.AppSettings["ConnectionString"], ConfigurationManager.AppSettings["DatabaseType"]);
			FormRevision.DBRevision = FormPostil.DBPostil;
			FormPostil.PasswordReadable = ConfigurationManager.AppSettings["PasswordReadable"];
			FormRevision.PasswordReadable = FormPostil.PasswordReadable;

			switch (args[0])
			{
				case "postil":		Postil(args); break;
				case "revision":	Revision(args); break;
				case "mordor":		GenerateMordors(args); break;
				case "lis":			Console.WriteLine(ClassMordor.GenerateLISHTML(File.ReadAllText(args[1]))); break;
				// A literal backslash-n typed on the command line becomes a real newline, so a
				// multi-line tip fits in one argument.
				case "tooltip":		ToolTip(args[1].Replace("\\n", "\n")); break;
				case "uhid":
					FormPostil Coder = new FormPostil();
					// The second printed line decodes the first, so it should repeat the input
					// when coding round-trips.
					string Coded = Coder.UHIDCoded(args[1]);
					Console.WriteLine(Coded);
					Console.WriteLine(Coder.UHIDDecoded(Coded));
					break;
				// An unknown command re-enters Main with no arguments, which fails the length
				// check, prints usage and returns 1.
				default:			return Main(new string[0]);
			}
			return 0;
		}

		/// <summary>
		/// The forms raise their events with the result text as sender, so printing sender shows
		/// the HTML or the message.
		/// </summary>
		private static void Print(object sender, EventArgs e)
		{
			Console.WriteLine(sender);
		}

		private static string LocalIP()
		{
			// Takes the first IPv4 address of this host; with none, the empty string below is
			// used.
			foreach (IPAddress Address in Dns.GetHostAddresses(Dns.GetHostName()))
				if (Address.AddressFamily == AddressFamily.InterNetwork)
					return Address.ToString();
			return "";
		}

		private static void Postil(string[] args)
		{
			FormPostil Postil = new FormPostil();
			Postil.PostilUHID = args[1];
			Postil.PostilTitle = args[2];
			// BASICDOCTOR is optional, and an empty string means there is no original doctor to
			// compare against.
			Postil.BasicDoctor = args.Length > 3 ? args[3] : "";
			Postil.PostilSignComputerName = Environment.MachineName;
			Postil.PostilSignComputerIP = LocalIP();
			Postil.ModifyTo = "";
			Postil.PostilOK += new EventHandler(Print);
			Postil.UserMessage += new EventHandler(Print);
			Postil.ShowDialog();
		}

		private static void Revision(string[] args)
		{
			FormRevision Revision = new FormRevision();
			Revision.RevisionUHID = args[1];
			Revision.RevisionTitle = args[2];
			// Old and new text both start as TEXT.
			Revision.ForModifying = args[3];
			Revision.ModifyTo = args[3];
			Revision.BasicDoctor = args.Length > 4 ? args[4] : "";
			Revision.RevisionSignComputerName = Environment.MachineName;
			Revision.RevisionSignComputerIP = LocalIP();
			Revision.RevisionOK += new EventHandler(Print);
			Revision.UserMessage += new EventHandler(Print);
			Revision.ShowDialog();
		}

		/// <summary>
		/// 模板元素的预览(例值); 给出值时按顺序填入后用元素的样式生成.
		/// </summary>
		private static void GenerateMordors(string[] args)
		{
			XmlDocument Element = new XmlDocument();
			Element.Load(args[1]);
			ClassMordor Mordor = new ClassMordor();
			string Preview = Mordor.GenerateMordors(Element);
			if (args.Length == 2)
			{
				Console.WriteLine(Preview);
				return;
			}
			// Extra arguments fill textBoxValues in order, with args[2] going to slot 0. The loop
			// stops when arguments run out or at the first null slot; "有 37.2" fills slots 0 and
			// 1.
			for (int i = 2; i < args.Length && Mordor.textBoxValues[i - 2] != null; i++)
				Mordor.textBoxValues[i - 2].Text = args[i];
			// Renders again with the Arrange style of the root's first child, and the string
			// overload uses the values now in the text boxes.
			Console.WriteLine(Mordor.GenerateMordors(Element.DocumentElement.ChildNodes[0].Attributes["Arrange"].Value));
		}

		private static void ToolTip(string Text)
		{
			FormToolTip Tip = new FormToolTip();
			// The context has no main form, so the loop keeps running until ExitThread. The
			// handler calls it once the tip becomes hidden, which ends Main.
			ApplicationContext Context = new ApplicationContext();
			Tip.SetToolTip(Text);
			Tip.VisibleChanged += delegate(object sender, EventArgs e) { if (!Tip.Visible) Context.ExitThread(); };
			Tip.Show();
			Application.Run(Context);
		}
	}
}
