using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mordor
{
	/// <summary>
	/// Borderless window that shows a tooltip text.
	/// </summary>
	public class FormToolTip : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxToolTip;
		private System.Windows.Forms.Panel panelBack;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormToolTip()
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
			this.textBoxToolTip = new System.Windows.Forms.TextBox();
			this.panelBack = new System.Windows.Forms.Panel();
			this.panelBack.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxToolTip
			// 
			this.textBoxToolTip.AutoSize = false;
			this.textBoxToolTip.BackColor = System.Drawing.SystemColors.Info;
			this.textBoxToolTip.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxToolTip.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.textBoxToolTip.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxToolTip.ForeColor = System.Drawing.SystemColors.ControlText;
			this.textBoxToolTip.Location = new System.Drawing.Point(4, 4);
			this.textBoxToolTip.Multiline = true;
			this.textBoxToolTip.Name = "textBoxToolTip";
			this.textBoxToolTip.ReadOnly = true;
			this.textBoxToolTip.Size = new System.Drawing.Size(198, 158);
			this.textBoxToolTip.TabIndex = 0;
			this.textBoxToolTip.TabStop = false;
			this.textBoxToolTip.Text = "";
			this.textBoxToolTip.WordWrap = false;
			this.textBoxToolTip.MouseMove += new System.Windows.Forms.MouseEventHandler(this.textBoxToolTip_MouseMove);
			// 
			// panelBack
			// 
			this.panelBack.BackColor = System.Drawing.SystemColors.Info;
			this.panelBack.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.textBoxToolTip});
			this.panelBack.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBack.DockPadding.All = 4;
			this.panelBack.Location = new System.Drawing.Point(1, 1);
			this.panelBack.Name = "panelBack";
			this.panelBack.Size = new System.Drawing.Size(206, 166);
			this.panelBack.TabIndex = 1;
			// 
			// FormToolTip
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(208, 168);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelBack});
			this.DockPadding.All = 1;
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormToolTip";
			this.ShowInTaskbar = false;
			this.Text = "FormToolTip";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormToolTip_Closing);
			this.panelBack.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//
		// Function : SetToolTip()
		// Arguments: StrTip - The tooltip text.
		// Returns  : -
		//
		// This function sets the tooltip and adjust the size of the form so that the
		// tooltip will fit in one row.
		public void SetToolTip(string StrTip)
		{
			// Split the string by the NewLine character.
			string[] StrTokens = StrTip.Split(new char[] {'\n', '\n'});
			SizeF Text			= new SizeF(0, 0);
			SizeF TextSize		= new SizeF(0, 0);
			Font TipFont		= new Font("Verdana", 8.25F, FontStyle.Regular);
			// Graphics and font are created on every call and released after measuring.
			Graphics Canvas		= this.CreateGraphics();
			int I = 0;
			// Get the font measurments for each token and save the maximum.
			for (I = 0; I < StrTokens.Length; I++)
			{
				// Get the char width of every token
				TextSize = Canvas.MeasureString(StrTokens[I], TipFont);
				// If it more than the needed width, record it.
				if (TextSize.Width > Text.Width)
					Text = TextSize;
			}
			Canvas.Dispose();
			TipFont.Dispose();
			// Modify the height and width of the form
			this.Height =  (int)(StrTokens.Length * Text.Height) + this.Height - textBoxToolTip.Height;
			// Width is the widest line plus the same 10-pixel frame (208 - 198).
			this.Width  =  (int)Text.Width + this.Width - textBoxToolTip.Width;
			// Set the tooltip text (allowing multiline tooltips).
			textBoxToolTip.Text = StrTip;
		}

		private void FormToolTip_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close keeps the form alive, so it can be shown again after being
			// hidden.
			e.Cancel = true;
			this.Hide();
		}

		private void textBoxToolTip_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Any mouse movement over the tip dismisses it.
			this.Hide();
		}
	}
}
