/*
 * A borderless Windows Forms popup for revising a passage of text: the caller sets the static
 * DBRevision, the public signing fields and ForModifying, then shows the form, and the user types
 * the replacement text, a user name and a password. On the OK label, VisitDBRevision checks the
 * credentials through the data service and writes a SIGNING_TRACKER row. label_Click then builds
 * an HTML fragment and raises RevisionOK with it. Closing is cancelled and the form is only
 * hidden, so one instance is reused across revisions. UHIDCoded, UHIDDecoded and UHIDMatrix are
 * byte transforms that produce uppercase-letter strings; UHIDCoded encodes passwords unless
 * PasswordReadable is "TRUE".
 */
namespace Mordor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Text;
	using Towers;

	/// <summary>
	/// 病历修改窗
	/// </summary>
	public class FormRevision : System.Windows.Forms.Form
	{
		/// <summary>
		/// 属性变量
		/// </summary>
		private const string RevisionType = "3";
		/// <summary>
		/// Original text, mirrored into the read-only textBoxTarget by the ForModifying setter.
		/// </summary>
		private string m_ForModifying;
		/// <summary>
		/// Replacement text; it follows the editor only after the ModifyTo setter or the Validated
		/// handler runs, while label_Click reads the text box directly.
		/// </summary>
		private string m_ModifyTo;

		private System.Windows.Forms.TextBox textBoxModifyTo;
		private System.Windows.Forms.Panel panelIcon;
		private System.Windows.Forms.Label labelClose;
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.Panel paneRevision;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Panel panelMiddle;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelContainer;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelNameAndDate;
		private System.Windows.Forms.TextBox textBoxTarget;
		private System.Windows.Forms.Label labelOK;
		private System.Windows.Forms.ToolTip toolTipPostil;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.TextBox textBoxUserName;

		/// <summary>
		/// Scratch screen point computed on each caption drag move and assigned to Location.
		/// </summary>
		private Point pointInside;
		/// <summary>
		/// Mouse-down offset inside the caption, less the caption's 24,4 position within panelTop;
		/// MouseMove adds the 24 and 4 back.
		/// </summary>
		private int LocalX;
		private int LocalY;

		/// <summary>
		/// 变量定义
		/// </summary>
		private string StrHeader = "<IMG id=\"Revision\" alt=\"";
		/// <summary>
		/// Closes the IMG tag with a src of Revision.gif in the startup folder, so StrHeader + text
		/// + StrTailer gives one image whose alt carries that text.
		/// </summary>
		private string StrTailer = "\" src=\"" + System.Windows.Forms.Application.StartupPath + "\\Revision.gif\">";
		/// <summary>
		/// Last fragment built by label_Click, passed to RevisionOK subscribers as the sender.
		/// </summary>
		private string StrPaste;

		/// <summary>
		/// Static, so every instance shares it; while it is null VisitDBRevision returns false
		/// without a message.
		/// </summary>
		public static DataService DBRevision;
		public string RevisionUHID;
		public string RevisionTitle;
		/// <summary>
		/// An empty string selects the direct MEDIC_BASE query; any other value, null included,
		/// goes through SignatureTest with that value.
		/// </summary>
		public string BasicDoctor;
		public string RevisionSignComputerName;
		public string RevisionSignComputerIP;
		/// <summary>
		/// Only the exact string "TRUE" compares the typed password as is; any other value, null
		/// included, compares its UHIDCoded form.
		/// </summary>
		public static string PasswordReadable;

		public FormRevision()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormRevision));
			this.textBoxModifyTo = new System.Windows.Forms.TextBox();
			this.panelIcon = new System.Windows.Forms.Panel();
			this.labelClose = new System.Windows.Forms.Label();
			this.labelCaption = new System.Windows.Forms.Label();
			this.paneRevision = new System.Windows.Forms.Panel();
			this.panelContainer = new System.Windows.Forms.Panel();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panelMiddle = new System.Windows.Forms.Panel();
			this.textBoxTarget = new System.Windows.Forms.TextBox();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.labelUserName = new System.Windows.Forms.Label();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.labelNameAndDate = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.panelTop = new System.Windows.Forms.Panel();
			this.labelOK = new System.Windows.Forms.Label();
			this.toolTipPostil = new System.Windows.Forms.ToolTip(this.components);
			this.paneRevision.SuspendLayout();
			this.panelContainer.SuspendLayout();
			this.panelMiddle.SuspendLayout();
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
			this.textBoxModifyTo.Size = new System.Drawing.Size(236, 82);
			this.textBoxModifyTo.TabIndex = 5;
			this.textBoxModifyTo.Text = "将要改成的内容";
			this.toolTipPostil.SetToolTip(this.textBoxModifyTo, "将要改成的内容");
			this.textBoxModifyTo.Validated += new System.EventHandler(this.textBoxModifyTo_Validated);
			// 
			// panelIcon
			// 
			this.panelIcon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelIcon.BackgroundImage")));
			this.panelIcon.Location = new System.Drawing.Point(4, 4);
			this.panelIcon.Name = "panelIcon";
			this.panelIcon.Size = new System.Drawing.Size(16, 16);
			this.panelIcon.TabIndex = 0;
			this.toolTipPostil.SetToolTip(this.panelIcon, "修改符号");
			// 
			// labelClose
			// 
			this.labelClose.BackColor = System.Drawing.Color.Teal;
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
			this.labelCaption.BackColor = System.Drawing.Color.Teal;
			this.labelCaption.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCaption.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.labelCaption.Location = new System.Drawing.Point(24, 4);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(176, 16);
			this.labelCaption.TabIndex = 1;
			this.labelCaption.Text = "修改病历";
			this.labelCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipPostil.SetToolTip(this.labelCaption, "修改病历");
			this.labelCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labelCaption_MouseMove);
			this.labelCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelCaption_MouseDown);
			// 
			// paneRevision
			// 
			this.paneRevision.Controls.Add(this.panelContainer);
			this.paneRevision.Controls.Add(this.splitter);
			this.paneRevision.Controls.Add(this.panelMiddle);
			this.paneRevision.Controls.Add(this.panelBottom);
			this.paneRevision.Controls.Add(this.panelTop);
			this.paneRevision.Dock = System.Windows.Forms.DockStyle.Fill;
			this.paneRevision.Location = new System.Drawing.Point(1, 1);
			this.paneRevision.Name = "paneRevision";
			this.paneRevision.Size = new System.Drawing.Size(244, 262);
			this.paneRevision.TabIndex = 7;
			// 
			// panelContainer
			// 
			this.panelContainer.BackColor = System.Drawing.SystemColors.Window;
			this.panelContainer.Controls.Add(this.textBoxModifyTo);
			this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelContainer.DockPadding.All = 4;
			this.panelContainer.Location = new System.Drawing.Point(0, 108);
			this.panelContainer.Name = "panelContainer";
			this.panelContainer.Size = new System.Drawing.Size(244, 90);
			this.panelContainer.TabIndex = 10;
			// 
			// splitter
			// 
			this.splitter.BackColor = System.Drawing.Color.Teal;
			this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter.Location = new System.Drawing.Point(0, 104);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(244, 4);
			this.splitter.TabIndex = 9;
			this.splitter.TabStop = false;
			// 
			// panelMiddle
			// 
			this.panelMiddle.BackColor = System.Drawing.Color.LightBlue;
			this.panelMiddle.Controls.Add(this.textBoxTarget);
			this.panelMiddle.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelMiddle.DockPadding.All = 4;
			this.panelMiddle.Location = new System.Drawing.Point(0, 24);
			this.panelMiddle.Name = "panelMiddle";
			this.panelMiddle.Size = new System.Drawing.Size(244, 80);
			this.panelMiddle.TabIndex = 8;
			// 
			// textBoxTarget
			// 
			this.textBoxTarget.AutoSize = false;
			this.textBoxTarget.BackColor = System.Drawing.Color.LightBlue;
			this.textBoxTarget.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxTarget.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.textBoxTarget.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxTarget.ForeColor = System.Drawing.SystemColors.ControlText;
			this.textBoxTarget.Location = new System.Drawing.Point(4, 4);
			this.textBoxTarget.Multiline = true;
			this.textBoxTarget.Name = "textBoxTarget";
			this.textBoxTarget.ReadOnly = true;
			this.textBoxTarget.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxTarget.Size = new System.Drawing.Size(236, 72);
			this.textBoxTarget.TabIndex = 4;
			this.textBoxTarget.TabStop = false;
			this.textBoxTarget.Text = "待修改的内容";
			this.toolTipPostil.SetToolTip(this.textBoxTarget, "待修改的内容");
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.Color.LightBlue;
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
			this.toolTipPostil.SetToolTip(this.textBoxUserName, "在此输入修改者的用户名");
			// 
			// labelNameAndDate
			// 
			this.labelNameAndDate.Location = new System.Drawing.Point(8, 48);
			this.labelNameAndDate.Name = "labelNameAndDate";
			this.labelNameAndDate.Size = new System.Drawing.Size(232, 16);
			this.labelNameAndDate.TabIndex = 3;
			this.labelNameAndDate.Text = "修改日期";
			this.labelNameAndDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTipPostil.SetToolTip(this.labelNameAndDate, "签名医生和签名日期");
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
			this.toolTipPostil.SetToolTip(this.textBoxPassword, "在此输入修改者的签名密码");
			this.textBoxPassword.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxPassword_Validating);
			// 
			// panelTop
			// 
			this.panelTop.BackColor = System.Drawing.Color.LightBlue;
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
			this.labelOK.BackColor = System.Drawing.Color.Teal;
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
			// FormRevision
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.DarkSlateGray;
			this.ClientSize = new System.Drawing.Size(246, 264);
			this.Controls.Add(this.paneRevision);
			this.DockPadding.All = 1;
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormRevision";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FormPostil";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormRevision_Closing);
			this.paneRevision.ResumeLayout(false);
			this.panelContainer.ResumeLayout(false);
			this.panelMiddle.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Both setters also restamp labelNameAndDate with the current local time, which later ends
		/// up in the HTML fragment.
		/// </summary>
		public string ForModifying 
		{
			get 
			{
				return m_ForModifying;
			}
			set
			{
				m_ForModifying = value;
				textBoxTarget.Text = m_ForModifying;
				labelNameAndDate.Text = "修改日期 " + System.DateTime.Now.ToString();
			}
		}

		public string ModifyTo
		{
			get 
			{
				return m_ModifyTo;
			}
			set
			{
				m_ModifyTo = value;
				textBoxModifyTo.Text = m_ModifyTo;
				labelNameAndDate.Text = "修改日期 " + System.DateTime.Now.ToString();
			}
		}

		/// <summary>
		/// 确定按钮事件 
		/// </summary>
		public event EventHandler RevisionOK;

		/// <summary>
		/// 提示消息 
		/// </summary>
		public event EventHandler UserMessage;

		/// <summary>
		/// Shared click handler for labelOK and labelClose, told apart by comparing sender.
		/// </summary>
		private void label_Click(object sender, System.EventArgs e)
		{
			string DBRealName = "";

			if (sender == labelOK)
			{
				// Whitespace-only replacement text is reported through UserMessage, with the
				// message string as sender, and nothing reaches the database.
				if(textBoxModifyTo.Text.Trim() == "")
				{
					if(UserMessage != null)
						UserMessage("目前没有输入要修改的内容。", null);
					return;
				}
				if (VisitDBRevision(ref DBRealName))
				{
					// Fragment order: image with name and date in its alt, the original in red
					// strike-through (a single space when blank, so the tags are not empty), the
					// new text, then a second image with name and date.
					StrPaste = StrHeader + DBRealName + " " + labelNameAndDate.Text.Trim() + "\r\n" + StrTailer +
						"<STRIKE><FONT color=\"#FF0000\">" + (textBoxTarget.Text.Trim() == "" ? " " : textBoxTarget.Text.Trim()) + "</FONT></STRIKE>" + 
						textBoxModifyTo.Text.Trim() + StrHeader + DBRealName + "\r\n" + labelNameAndDate.Text.Trim() + StrTailer;
					// Subscribers get the HTML string as sender and null EventArgs, so they must
					// cast sender.
					if(RevisionOK != null)
						RevisionOK(StrPaste, null);
					// Clearing every box before Close leaves the hidden, reused instance empty for
					// the next revision.
					textBoxTarget.Text = "";
					textBoxModifyTo.Text = "";
					textBoxUserName.Text = "";
					textBoxPassword.Text = "";
					this.Close();
				}
				else
				{
					// On a failed check the whole password is selected and focused for retyping,
					// and the form stays open.
					textBoxPassword.SelectionStart = 0;
					textBoxPassword.SelectionLength = textBoxPassword.Text.Length;
					textBoxPassword.Focus();
				}
				return;
			}
			if (sender == labelClose)
			{
				// Cancel raises no event; the Closing handler clears only the user name and
				// password, so both text areas keep their contents.
				this.Close();
				return;
			}
		}

		/// <summary>
		/// Dragging the caption moves the form by the mouse travel since mouse-down. For example,
		/// pressing at 30,8 stores 6,4; moving to 40,10 subtracts 30,8, placing the form at
		/// panelTop's screen origin plus 10,2.
		/// </summary>
		private void labelCaption_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Moves with no button or the right button held do not drag.
			if(e.Button == MouseButtons.None)
				return;
			if(e.Button == MouseButtons.Right)
				return;
			pointInside = labelCaption.Parent.PointToScreen(new Point(e.X, e.Y));
			pointInside.X -= LocalX + 24;
			pointInside.Y -= LocalY + 4;
			this.Location = pointInside;
		}

		private void labelCaption_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			LocalX = e.X - 24;
			LocalY = e.Y - 4;
		}

		/// <summary>
		/// Keeps m_ModifyTo in step with user edits once focus leaves the editor.
		/// </summary>
		private void textBoxModifyTo_Validated(object sender, System.EventArgs e)
		{
			m_ModifyTo = textBoxModifyTo.Text;
		}

		/// <summary>
		/// Cancelling the close and hiding keeps the form and its controls alive for reuse;
		/// credentials are wiped on every close, including the cancel label.
		/// </summary>
		private void FormRevision_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			textBoxUserName.Text = "";
			textBoxPassword.Text = "";
			this.Hide();
		}

		/// <summary>
		/// Leaving the password box restamps the time, so the fragment normally carries the moment
		/// of signing.
		/// </summary>
		private void textBoxPassword_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			labelNameAndDate.Text = "修改日期：" + System.DateTime.Now.ToString();
		}

		/// <summary>
		/// SQL字符串中的单引号转义
		/// </summary>
		private static string SqlQuote(string Value)
		{
			// A null value becomes an empty string. Single quotes are doubled so the value stays
			// inside a quoted SQL literal: ab'c becomes ab''c.
			if (Value == null)
				return "";
			return Value.Replace("'", "''");
		}

		/// <summary>
		/// 访问Database
		/// </summary>
		private bool VisitDBRevision(ref string DBRealName)
		{
			if (DBRevision == null)
				return false;

			DataSet dataSetOBJ = new DataSet();
			string SentenceSql = "";
			string DBUMID = "";
			int iReturnValue = 0;
			// Now is only a placeholder; SIGN_TIME uses the data service's date.
			System.DateTime updatetime = System.DateTime.Now;

			if (null != DBRevision)
				updatetime = DBRevision.GetDataServiceDate();

			// Logged title, for example RevisionTitle "T", original "a" and new "b" give "T §§
			// a→b".
			string SignTitle = RevisionTitle + " §§ " + textBoxTarget.Text.Trim() + "→" + textBoxModifyTo.Text.Trim();

			// 验证修改者的密码并且记录日志
			if (BasicDoctor == "")
			{
				// A blank password matches only rows whose PASSWORD is NULL or empty; otherwise it
				// is compared plain or UHIDCoded according to PasswordReadable.
				if(textBoxPassword.Text.Trim() == "")
					SentenceSql = "SELECT MEDIC_NAME, UMID, USERNAME, PASSWORD FROM MEDIC_BASE WHERE USERNAME = '" + SqlQuote(textBoxUserName.Text.Trim()) + "' AND (PASSWORD IS NULL OR PASSWORD = '')";
				else
					SentenceSql = "SELECT MEDIC_NAME, UMID, USERNAME, PASSWORD FROM MEDIC_BASE WHERE USERNAME = '" + SqlQuote(textBoxUserName.Text.Trim()) + "' AND (PASSWORD='" + SqlQuote(PasswordReadable == "TRUE" ? textBoxPassword.Text.Trim() : UHIDCoded(textBoxPassword.Text.Trim())) + "')";
								
				// CommonSql fills dataSetOBJ and returns a code: 0 means success, 3, 6 and 10 get
				// specific warnings, and any other code gets a generic one.
				iReturnValue = DBRevision.CommonSql(SentenceSql, ref dataSetOBJ);
				switch (iReturnValue)
				{
					case 0:
					{
						// Exactly one table with exactly one row is required; zero or several
						// matches leave DBRealName empty, so the method returns false with no
						// message.
						if(dataSetOBJ.Tables.Count == 1 && dataSetOBJ.Tables[0].Rows.Count == 1)
						{
							if(dataSetOBJ.Tables[0].Columns.Contains("MEDIC_NAME"))
								DBRealName = dataSetOBJ.Tables[0].Rows[0]["MEDIC_NAME"].ToString();
							if(dataSetOBJ.Tables[0].Columns.Contains("UMID"))
								DBUMID = dataSetOBJ.Tables[0].Rows[0]["UMID"].ToString();
							// The INSERT variants differ only in SIGN_TIME and key: Oracle takes
							// SN from the SIGNING_TRACKER_SN sequence and uses an invariant-format
							// TO_DATE, DB2 wraps the current-culture time in TIMESTAMP(), and the
							// rest pass the current-culture string.
							if(DBRevision.DatabaseType() == "SQL_SERVER")
								SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', '" + updatetime.ToString() + "', '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
							else if(DBRevision.DatabaseType() == "ORACLE")
								SentenceSql = "INSERT INTO SIGNING_TRACKER (SN, SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES (SIGNING_TRACKER_SN.NEXTVAL, '" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', TO_DATE('" + updatetime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS'), '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
							else if(DBRevision.DatabaseType() == "DM")
								SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', '" + updatetime.ToString() + "', '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
							else if(DBRevision.DatabaseType() == "SYBASE")
								SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', '" + updatetime.ToString() + "', '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
							else if(DBRevision.DatabaseType() == "DB2")
								SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', TIMESTAMP('" + updatetime.ToString() + "'), '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
							// A failed log write only warns; the credentials still count as
							// verified.
							iReturnValue = DBRevision.CommonSql(SentenceSql, ref dataSetOBJ);
							if(iReturnValue != 0)
								MessageBox.Show("修改病历跟踪记录失败，请检查。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						break;
					}
					// A connection failure breaks instead of returning, and the empty DBRealName
					// then yields false.
					case 3:
					{
						MessageBox.Show("数据库连接失败，无法进行修改。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						break;
					}
					case 6:
					{
						MessageBox.Show("本医生无权签名，可能的原因为本医生的职称没有定义，或者本医生的职称低于原医生。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					case 10:
					{
						MessageBox.Show("用户名和密码无法通过签名验证。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					default:
					{
						MessageBox.Show("发生未知错误，无法验证签名内容。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
				}
				if(DBRealName == "")
					return false;
				return true;
			}
			else
			{
				// Encoded exactly as in the query branch, so both paths compare the same form of
				// the password.
				string PasswordCoded = textBoxPassword.Text.Trim();
				if(PasswordReadable != "TRUE")
					PasswordCoded = UHIDCoded(textBoxPassword.Text.Trim());

				// SignatureTest checks the credentials against BasicDoctor and fills DBRealName
				// and DBUMID; its codes 6 and 10 mean what they mean for CommonSql above.
				iReturnValue = DBRevision.SignatureTest(textBoxUserName.Text.Trim(), PasswordCoded, ref DBRealName, ref DBUMID, BasicDoctor, true);
				if(iReturnValue == 0)
				{
					if(DBRevision.DatabaseType() == "SQL_SERVER")
						SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', '" + updatetime.ToString() + "', '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
					else if(DBRevision.DatabaseType() == "ORACLE")
						SentenceSql = "INSERT INTO SIGNING_TRACKER (SN, SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES (SIGNING_TRACKER_SN.NEXTVAL, '" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', TO_DATE('" + updatetime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS'), '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
					else if(DBRevision.DatabaseType() == "DM")
						SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', '" + updatetime.ToString() + "', '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
					else if(DBRevision.DatabaseType() == "SYBASE")
						SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', '" + updatetime.ToString() + "', '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
					else if(DBRevision.DatabaseType() == "DB2")
						SentenceSql = "INSERT INTO SIGNING_TRACKER (SIGN_NAME, SIGN_UMID, SIGN_USERNAME, SIGN_TIME, SIGN_UHID, SIGN_TYPE, SIGN_TITLE, SIGN_COMPUTER, SIGN_IP) VALUES ('" + SqlQuote(DBRealName) + "', '" + DBUMID + "', '" + SqlQuote(textBoxUserName.Text.Trim()) + "', TIMESTAMP('" + updatetime.ToString() + "'), '" + RevisionUHID + "', " + RevisionType + ", '" + SqlQuote(SignTitle) + "', '" + RevisionSignComputerName + "', '" + RevisionSignComputerIP + "')";
					iReturnValue = DBRevision.CommonSql(SentenceSql, ref dataSetOBJ);
					if(iReturnValue != 0)
						MessageBox.Show("修改病历跟踪记录失败，请检查。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					if(iReturnValue == 6)
					{
						MessageBox.Show("本医生无权签名，可能的原因为本医生的职称没有定义，或者本医生的职称低于原医生。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return false;
					}
					if(iReturnValue == 10)
					{
						MessageBox.Show("用户名和密码无法通过签名验证。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return false;
					}
					MessageBox.Show("发生未知错误，无法验证签名内容。", "JalviDex DoqLei", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}
				if(DBRealName == "")
					return false;
				return true;
			}
		}

		/// <summary>
		/// UHID加密算法
		/// </summary>
		public string UHIDCoded(string PrimaryString)
		{
			if(PrimaryString.Trim() == "")
				return "";
			string SecondaryString = "";
			System.Text.UTF8Encoding PrimaryString_UTF8 = new System.Text.UTF8Encoding();
			byte[] BytesOfPrimary = PrimaryString_UTF8.GetBytes(PrimaryString);
			byte[] BytesOfMatrix = new byte[0];
			byte[] BytesForExport = new byte[0];
			int BytesOfLocalLocation = 0;
			int MedQuotientValue = 0;
			int MedRemainderValue = 0;
			int MatchPlace = 0;
			int TobeRetLastValue = 0;
			int SourceSumValue = 0;

			// 计算加密起始值
			if(BytesOfPrimary.Length == 0)
				return "";
			for(int i=0;i<BytesOfPrimary.Length;i++)
			{
				// The reset to 127 happens before adding, so a large input keeps a bounded running
				// sum.
				if(SourceSumValue > 721)
					SourceSumValue = 127;
				SourceSumValue = SourceSumValue + BytesOfPrimary[i] + i % 4;
			}
			SourceSumValue += SourceSumValue % 37;
			TobeRetLastValue = SourceSumValue + SourceSumValue % 21;

			// Folding: %256 leaves 0..255, /3 takes anything above 90 to at most 85, and up to
			// three +26 steps lift 0..64 into 65..90.
			if(SourceSumValue > 255)
				SourceSumValue = SourceSumValue % 256;
			if(SourceSumValue > 90)
				SourceSumValue = SourceSumValue / 3;
			if(SourceSumValue < 65)
			{
				SourceSumValue = SourceSumValue + 26;
				if(SourceSumValue < 65)
					SourceSumValue += 26;
				if(SourceSumValue < 65)
					SourceSumValue += 26;
			}

			if(TobeRetLastValue > 255)
				TobeRetLastValue = TobeRetLastValue % 256;
			if(TobeRetLastValue > 90)
				TobeRetLastValue = TobeRetLastValue / 3;
			if(TobeRetLastValue < 65)
			{
				TobeRetLastValue = TobeRetLastValue + 26;
				if(TobeRetLastValue < 65)
					TobeRetLastValue += 26;
				if(TobeRetLastValue < 65)
					TobeRetLastValue += 26;
			}

			// 调用来自加密起始值的矩陈
			BytesOfMatrix = UHIDMatrix(SourceSumValue, BytesOfPrimary.Length);

			// 按照矩阵插入校验数据
			BytesForExport = new byte[BytesOfPrimary.Length * 2 + BytesOfMatrix.Length + 2];
			BytesForExport[0] = (byte)SourceSumValue;
			BytesOfLocalLocation = 1;
			for(int i=0;i<BytesOfPrimary.Length;i++)
			{
				for(int j=0;j<BytesOfMatrix.Length;j++)
				{
					// When index i appears in the matrix, a marker letter is written first and
					// shifts the rest of the output one place.
					if(i == BytesOfMatrix[j])
					{
						// % binds before +, so the offset is ((j+1)*66)%26: 14 for j=0, 2 for j=1;
						// subtracting 26 keeps the marker within 65..90.
						MatchPlace = SourceSumValue + (j + 1) * 66 % 26;
						if(MatchPlace > 90)
							MatchPlace -= 26;
						BytesForExport[BytesOfLocalLocation + i] = (byte)(MatchPlace);
						BytesOfLocalLocation++;
						break;
					}
				}
				// The byte cast wraps: 200+71+19=290 is stored as 34.
				BytesOfPrimary[i] = (byte)(BytesOfPrimary[i] + TobeRetLastValue + 19);
				MedQuotientValue = BytesOfPrimary[i] / 26;
				MedRemainderValue = BytesOfPrimary[i] % 26;
				// Quotient 0..9 and remainder 0..25 both map to uppercase letters, so every
				// emitted byte lies in 65..90.
				BytesForExport[BytesOfLocalLocation + i] = (byte)(MedQuotientValue + 65);
				BytesForExport[BytesOfLocalLocation + i + 1] = (byte)(MedRemainderValue + 65);
				BytesOfLocalLocation ++;
				if(i == (BytesOfPrimary.Length - 1) && BytesForExport.Length > (BytesOfLocalLocation + i + 1))
					BytesForExport[BytesOfLocalLocation + i + 1] = (byte)(TobeRetLastValue);
			}
			// The array is sized for the whole matrix, so unused slots stay zero and are stripped.
			SecondaryString = PrimaryString_UTF8.GetString(BytesForExport);
			return SecondaryString.Replace("\0", "");
		}

		/// <summary>
		/// UHID解密算法
		/// </summary>
		public string UHIDDecoded(string PrimaryString)
		{
			if(PrimaryString.Trim() == "")
				return "";
			string SecondaryString = "";
			System.Text.UTF8Encoding PrimaryString_UTF8 = new System.Text.UTF8Encoding();
			byte[] BytesOfPrimary = PrimaryString_UTF8.GetBytes(PrimaryString);
			byte[] BytesOfMatrix = new byte[0];
			byte[] BytesOfSecondary = new byte[0];
			bool bMatchMatrix = false;
			int A_B= 0;
			int MatrixStart = 0;
			int NullOfSecondary = 0;
			int TobeRetLastValue = 0;

			// 计算解密起始值
			if(BytesOfPrimary.Length == 0)
				return "";
			MatrixStart = BytesOfPrimary[0];
			TobeRetLastValue = BytesOfPrimary[BytesOfPrimary.Length-1];
			BytesOfMatrix = UHIDMatrix(MatrixStart, BytesOfPrimary.Length);

			// 获得校验数据
			BytesOfSecondary = new byte[BytesOfPrimary.Length];
			// The loop stops before the last two bytes, which never start a pair.
			for(int i=1;i<BytesOfPrimary.Length-2;)
			{
				bMatchMatrix = false;
				for(int j=0;j<BytesOfMatrix.Length;j=j+1)
				{
					A_B = BytesOfMatrix[j] * 2 + j + 1;
					if(i == A_B)
					{
						bMatchMatrix = true;
						break;
					}
				}
				if(bMatchMatrix)
				{
					i = i + 1;
					continue;
				}
				A_B = (BytesOfPrimary[i] - 65) * 26 + (BytesOfPrimary[i+1] - 65);
				A_B = A_B - TobeRetLastValue - 19;
				// The byte cast wraps in the default unchecked context, undoing the wrap in
				// UHIDCoded: 34-71-19=-56 becomes 200.
				BytesOfSecondary[i] = (byte)A_B;
				i = i + 2;
			}

			// Results land only at pair starts, so slot 0 and the skipped slots stay zero; all
			// zero bytes are dropped when compacting, genuine zero bytes included.
			NullOfSecondary = 0;
			for(int i=0;i<BytesOfSecondary.Length;i++)
				if(BytesOfSecondary[i] == 0)
					NullOfSecondary++;
			if(NullOfSecondary != 0)
			{
				BytesOfPrimary = new byte[BytesOfSecondary.Length - NullOfSecondary];
				NullOfSecondary = 0;
				for(int i=0;i<BytesOfSecondary.Length;i++)
					if(BytesOfSecondary[i] == 0)
						NullOfSecondary++;
					else
						BytesOfPrimary[i - NullOfSecondary] = BytesOfSecondary[i];
			}
			
			SecondaryString = PrimaryString_UTF8.GetString(BytesOfPrimary);
			return SecondaryString;
		}

		/// <summary>
		/// UHID加密解密算法中的矩陈
		/// </summary>
		private byte[] UHIDMatrix(int PrimaryInteger, int Capacity)
		{
			byte[] SecondaryBytes = new byte[0];
			byte[] BasicMatrix = new byte[0];

			// One extra block of offsets for every full 13 of Capacity.
			int CapacityOfMatrix = Capacity/13;
			int CapacityOfBasic = 0;
			int LocationOfBasic = 0;

			// The 26 letter codes are split across seven base tables; any other value gives an
			// empty base, and therefore an empty result.
			switch(PrimaryInteger)
			{
				case (int)'A':
				case (int)'J':
				case (int)'O':
				case (int)'R':
				{
					BasicMatrix = new byte[] { 1 };
					break;
				}
				case (int)'C':
				case (int)'I':
				case (int)'M':
				case (int)'T':
				{
					BasicMatrix = new byte[] { 3, 6 };
					break;
				}
				case (int)'D':
				case (int)'H':
				case (int)'L':
				case (int)'U':
				{
					BasicMatrix = new byte[] { 2, 4, 9 };
					break;
				}
				case (int)'B':
				case (int)'E':
				case (int)'Q':
				case (int)'S':
				{
					BasicMatrix = new byte[] { 1, 2, 6, 12 };
					break;
				}
				case (int)'G':
				case (int)'N':
				case (int)'V':
				case (int)'X':
				{
					BasicMatrix = new byte[] { 1, 3, 5, 7, 9 };
					break;
				}
				case (int)'F':
				case (int)'K':
				case (int)'P':
				case (int)'Y':
				{
					BasicMatrix = new byte[] { 3, 5, 7, 8, 9, 10 };
					break;
				}
				case (int)'W':
				case (int)'Z':
				{
					BasicMatrix = new byte[] { 1, 3, 5, 8, 10, 11, 12 };
					break;
				}
			}

			if(CapacityOfMatrix == 0)
				return BasicMatrix;

			//生成矩陈
			SecondaryBytes = new byte[BasicMatrix.Length * (CapacityOfMatrix + 1)];
			// The base is repeated CapacityOfMatrix+1 times, each copy shifted by 13: base {3,6}
			// with Capacity 30 gives {3,6,16,19,29,32}.
			for(int i=0;i<SecondaryBytes.Length;i++)
			{
				CapacityOfBasic = i / BasicMatrix.Length;
				LocationOfBasic = (i + BasicMatrix.Length) % (BasicMatrix.Length);
				SecondaryBytes[i] = (byte)(CapacityOfBasic * 13 + BasicMatrix[LocationOfBasic]);
			}
			
			return SecondaryBytes;
		}
	}
}
