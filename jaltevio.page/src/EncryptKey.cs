/*
 * Collects a key, plus an input and output path for file work, and passes them back to the owning
 * padmain through its Encrypt* properties. The constructor clears owner.EncryptStatus first, so
 * the owner sees true only when OK passes validation; closing any other way leaves it false. In
 * text mode the path rows are hidden and the buttons and window shrink to a key-only layout.
 */
using System;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 输入密钥（文本或文件的加密、解密）
	/// </summary>
	public class EncryptKey : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtIn;
		private System.Windows.Forms.Button btnIn;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtOut;
		private System.Windows.Forms.Button btnOut;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private padmain owner;
		private string type;

		/// <param name="type">"str" 文本 或 "file" 文件</param>
		/// <param name="action">"Encrypt" 或 "Decrypt"</param>
		public EncryptKey(padmain owner,string type,string action)
		{
			InitializeComponent();
			this.owner = owner;
			this.type = type;
			owner.EncryptStatus = false;
			// For example, type "file" with action "Decrypt" gives 文件解密. Any type other than
			// "file" is treated as text, and any action other than "Encrypt" as decryption.
			this.Text = (type=="file" ? "文件" : "文本") + (action=="Encrypt" ? "加密" : "解密");
			if(type!="file")
			{
				//文本只需要密钥
				label2.Visible = txtIn.Visible = btnIn.Visible = false;
				label3.Visible = txtOut.Visible = btnOut.Visible = false;
				btnOK.Top = btnCancel.Top = 40;
				this.ClientSize = new System.Drawing.Size(this.ClientSize.Width,72);
			}
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtIn = new System.Windows.Forms.TextBox();
			this.btnIn = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.txtOut = new System.Windows.Forms.TextBox();
			this.btnOut = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "密钥:";
			// 
			// txtKey
			// 
			this.txtKey.Location = new System.Drawing.Point(76, 9);
			this.txtKey.PasswordChar = '*';
			this.txtKey.Size = new System.Drawing.Size(200, 21);
			this.txtKey.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "输入文件:";
			// 
			// txtIn
			// 
			this.txtIn.Location = new System.Drawing.Point(76, 37);
			this.txtIn.Size = new System.Drawing.Size(200, 21);
			this.txtIn.TabIndex = 1;
			// 
			// btnIn
			// 
			this.btnIn.Location = new System.Drawing.Point(284, 36);
			this.btnIn.Size = new System.Drawing.Size(48, 23);
			this.btnIn.TabIndex = 2;
			this.btnIn.Text = "浏览";
			this.btnIn.Click += new System.EventHandler(this.btnIn_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 68);
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.Text = "输出文件:";
			// 
			// txtOut
			// 
			this.txtOut.Location = new System.Drawing.Point(76, 65);
			this.txtOut.Size = new System.Drawing.Size(200, 21);
			this.txtOut.TabIndex = 3;
			// 
			// btnOut
			// 
			this.btnOut.Location = new System.Drawing.Point(284, 64);
			this.btnOut.Size = new System.Drawing.Size(48, 23);
			this.btnOut.TabIndex = 4;
			this.btnOut.Text = "浏览";
			this.btnOut.Click += new System.EventHandler(this.btnOut_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(88, 96);
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(176, 96);
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "取消";
			// 
			// EncryptKey
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(340, 128);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtIn);
			this.Controls.Add(this.btnIn);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtOut);
			this.Controls.Add(this.btnOut);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EncryptKey";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		private void btnIn_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = "输入文件";
			if(dlg.ShowDialog()==DialogResult.OK)
				txtIn.Text = dlg.FileName;
		}

		private void btnOut_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "输出文件";
			if(dlg.ShowDialog()==DialogResult.OK)
				txtOut.Text = dlg.FileName;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string missing = null;
			// Checks stop at the first gap, in order: key, then input, then output. The path
			// checks apply only in file mode.
			if(txtKey.Text=="")
				missing = "请输入密钥";
			else if(type=="file" && txtIn.Text=="")
				missing = "请选择输入文件";
			else if(type=="file" && txtOut.Text=="")
				missing = "请选择输出文件";
			if(missing!=null)
			{
				MessageBox.Show(missing,this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			owner.EncryptKey = txtKey.Text;
			owner.EncryptInFile = txtIn.Text;
			owner.EncryptOutFile = txtOut.Text;
			owner.EncryptStatus = true;
			// Setting DialogResult closes the modal dialog. In text mode the empty path boxes are
			// still copied to the owner.
			this.DialogResult = DialogResult.OK;
		}
	}
}
