/*
 * Find dialog that searches a note's RichTextBox forward from the end of the current selection and
 * selects each match. replace extends it and reuses its protected controls, FindOptions and
 * FindNext.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 查找窗口
	/// </summary>
	public class find : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.TextBox txtFind;
		protected System.Windows.Forms.CheckBox chkCase;
		protected System.Windows.Forms.Button btnFind;
		protected System.Windows.Forms.Button btnCancel;
		protected RichTextBox txt;

		public find(RichTextBox txt,Rectangle bounds)
		{
			InitializeComponent();
			this.txt = txt;
			//在便签窗口右侧打开
			this.Location = new Point(bounds.Right,bounds.Top);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtFind = new System.Windows.Forms.TextBox();
			this.chkCase = new System.Windows.Forms.CheckBox();
			this.btnFind = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "查找内容:";
			// 
			// txtFind
			// 
			this.txtFind.Location = new System.Drawing.Point(76, 9);
			this.txtFind.Size = new System.Drawing.Size(180, 21);
			this.txtFind.TabIndex = 0;
			// 
			// chkCase
			// 
			this.chkCase.Location = new System.Drawing.Point(8, 68);
			this.chkCase.Size = new System.Drawing.Size(100, 20);
			this.chkCase.TabIndex = 2;
			this.chkCase.Text = "区分大小写";
			// 
			// btnFind
			// 
			this.btnFind.Location = new System.Drawing.Point(264, 8);
			this.btnFind.Size = new System.Drawing.Size(88, 23);
			this.btnFind.TabIndex = 3;
			this.btnFind.Text = "查找下一个";
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 96);
			this.btnCancel.Size = new System.Drawing.Size(88, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// find
			// 
			this.AcceptButton = this.btnFind;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(360, 128);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFind);
			this.Controls.Add(this.chkCase);
			this.Controls.Add(this.btnFind);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "find";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "查找";
			this.ResumeLayout(false);
		}

		protected RichTextBoxFinds FindOptions
		{
			get{ return chkCase.Checked ? RichTextBoxFinds.MatchCase : RichTextBoxFinds.None; }
		}

		//从当前选择之后查找下一个，找到则选中（Mono 的 Find 不选中）
		protected bool FindNext()
		{
			if(txtFind.Text=="") return false;
			int start = txt.SelectionStart + txt.SelectionLength;
			// Starting at or past the end means no search is made. A message is then shown and
			// false returned, without wrapping to the top.
			int at = start<txt.TextLength ? txt.Find(txtFind.Text,start,FindOptions) : -1;
			if(at==-1)
			{
				MessageBox.Show("找不到\""+txtFind.Text+"\"",this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			// Selecting the hit moves the start of the next search past it.
			txt.Select(at,txtFind.Text.Length);
			return true;
		}

		private void btnFind_Click(object sender, System.EventArgs e)
		{
			FindNext();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
