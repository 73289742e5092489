/*
 * Rewrites the lines of a note's RichTextBox. It can trim spaces, tabs and ideographic spaces from
 * each end and drop lines made only of them. A read-only box is left unchanged.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 格式化便签文本
	/// </summary>
	public class format : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkEmpty;
		private System.Windows.Forms.CheckBox chkTrim;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private RichTextBox txt;

		public format(RichTextBox txt)
		{
			InitializeComponent();
			this.txt = txt;
		}

		private void InitializeComponent()
		{
			this.chkEmpty = new System.Windows.Forms.CheckBox();
			this.chkTrim = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkEmpty
			// 
			this.chkEmpty.Checked = true;
			this.chkEmpty.Location = new System.Drawing.Point(16, 12);
			this.chkEmpty.Size = new System.Drawing.Size(160, 20);
			this.chkEmpty.TabIndex = 0;
			this.chkEmpty.Text = "删除空行";
			// 
			// chkTrim
			// 
			this.chkTrim.Checked = true;
			this.chkTrim.Location = new System.Drawing.Point(16, 38);
			this.chkTrim.Size = new System.Drawing.Size(160, 20);
			this.chkTrim.TabIndex = 1;
			this.chkTrim.Text = "去掉行首尾空格";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(24, 70);
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(112, 70);
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// format
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(208, 104);
			this.Controls.Add(this.chkEmpty);
			this.Controls.Add(this.chkTrim);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "format";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "格式化";
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(!txt.ReadOnly)
			{
				//半角、全角空格和制表符
				char[] spaces = new char[]{' ','\t','\u3000'};
				ArrayList lines = new ArrayList();
				foreach(string line in txt.Lines)
				{
					string s = chkTrim.Checked ? line.Trim(spaces) : line;
					// The empty-line test trims again, so a blank line is dropped even when
					// trimming is unchecked.
					if(chkEmpty.Checked && s.Trim(spaces)=="") continue;
					lines.Add(s);
				}
				txt.Lines = (string[])lines.ToArray(typeof(string));
			}
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
