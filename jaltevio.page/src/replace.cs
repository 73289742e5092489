/*
 * Adds replace fields to find, building its extra controls after the base constructor so both sets
 * share one form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 替换窗口
	/// </summary>
	public class replace : find
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtReplace;
		private System.Windows.Forms.Button btnReplace;
		private System.Windows.Forms.Button btnReplaceAll;

		public replace(RichTextBox txt,Rectangle bounds) : base(txt,bounds)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.txtReplace = new System.Windows.Forms.TextBox();
			this.btnReplace = new System.Windows.Forms.Button();
			this.btnReplaceAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "替换为:";
			// 
			// txtReplace
			// 
			this.txtReplace.Location = new System.Drawing.Point(76, 37);
			this.txtReplace.Size = new System.Drawing.Size(180, 21);
			this.txtReplace.TabIndex = 1;
			// 
			// btnReplace
			// 
			this.btnReplace.Location = new System.Drawing.Point(264, 36);
			this.btnReplace.Size = new System.Drawing.Size(88, 23);
			this.btnReplace.TabIndex = 4;
			this.btnReplace.Text = "替换";
			this.btnReplace.Click += new System.EventHandler(this.btnReplace_Click);
			// 
			// btnReplaceAll
			// 
			this.btnReplaceAll.Location = new System.Drawing.Point(264, 64);
			this.btnReplaceAll.Size = new System.Drawing.Size(88, 23);
			this.btnReplaceAll.TabIndex = 5;
			this.btnReplaceAll.Text = "全部替换";
			this.btnReplaceAll.Click += new System.EventHandler(this.btnReplaceAll_Click);
			// 
			// replace
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtReplace);
			this.Controls.Add(this.btnReplace);
			this.Controls.Add(this.btnReplaceAll);
			this.Name = "replace";
			this.Text = "替换";
			this.ResumeLayout(false);
		}

		//替换选中的查找结果，再查找下一个
		private void btnReplace_Click(object sender, System.EventArgs e)
		{
			if(txtFind.Text=="" || txt.ReadOnly) return;
			// Replaces only when the selection equals the search text, ignoring case unless case
			// is checked, so the first click only finds.
			if(string.Compare(txt.SelectedText,txtFind.Text,!chkCase.Checked)==0)
				txt.SelectedText = txtReplace.Text;
			FindNext();
		}

		private void btnReplaceAll_Click(object sender, System.EventArgs e)
		{
			if(txtFind.Text=="" || txt.ReadOnly) return;
			int n = 0;
			int start = 0;
			int at;
			while(start<txt.TextLength && (at = txt.Find(txtFind.Text,start,FindOptions))!=-1)
			{
				txt.Select(at,txtFind.Text.Length);
				txt.SelectedText = txtReplace.Text;
				// Continue after the inserted text so a replacement that contains the search text
				// is not matched again.
				start = at + txtReplace.Text.Length;
				n++;
			}
			MessageBox.Show("共替换 "+n.ToString()+" 处",this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
		}
	}
}
