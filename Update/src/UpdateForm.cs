/*
 * Checks for an update, shows its notes and size, and on confirmation downloads the pending files
 * into a _upatetmp folder under the working directory before starting XPadUpdater.exe. Main asks
 * Proc for a status and refreshes the list through UpdateUtil when the status is 1. It opens the
 * form only when the status ends up as 3. The download loop reads updatelist.xml and, for each
 * Files row whose flag is 0, tries each WebPath url in order. It stops at the first file that no
 * url can supply.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 在线更新：显示 updatelist.xml 中的更新，下载到 _upatetmp，再由 XPadUpdater 安装
	/// </summary>
	public class UpdateForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtInfo;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Button btnUpdate;
		private System.Windows.Forms.Button btnCancel;
		private Proc proc;

		public UpdateForm(Proc proc)
		{
			InitializeComponent();
			this.proc = proc;
			// Replace turns bare newlines into CRLF so the multiline TextBox breaks the lines.
			txtInfo.Text = proc.UpdateInfo.Replace("\n","\r\n");
			lblSize.Text = "更新大小：" + proc.UpdateSize.ToString() + " 字节";
		}

		private void InitializeComponent()
		{
			this.txtInfo = new System.Windows.Forms.TextBox();
			this.lblSize = new System.Windows.Forms.Label();
			this.btnUpdate = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtInfo
			// 
			this.txtInfo.Location = new System.Drawing.Point(8, 8);
			this.txtInfo.Multiline = true;
			this.txtInfo.ReadOnly = true;
			this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtInfo.Size = new System.Drawing.Size(304, 136);
			this.txtInfo.TabStop = false;
			// 
			// lblSize
			// 
			this.lblSize.Location = new System.Drawing.Point(8, 152);
			this.lblSize.Size = new System.Drawing.Size(304, 16);
			// 
			// btnUpdate
			// 
			this.btnUpdate.Location = new System.Drawing.Point(72, 176);
			this.btnUpdate.Size = new System.Drawing.Size(72, 23);
			this.btnUpdate.TabIndex = 0;
			this.btnUpdate.Text = "更新";
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(176, 176);
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// UpdateForm
			// 
			this.AcceptButton = this.btnUpdate;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(320, 208);
			this.Controls.Add(this.txtInfo);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.btnUpdate);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "UpdateForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "xPad 在线更新";
			this.ResumeLayout(false);
		}

		[STAThread]
		static void Main()
		{
			Proc proc = new Proc();
			int flag = proc.GetStatus();
			if(flag == 1)
			{
				UpdateUtil up = new UpdateUtil();
				if(!up.GetUpInfo())
				{
					MessageBox.Show("无法连接更新网站，请稍后再试","xPad 在线更新",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}
				up.GetUpList(0);
				// The status is read again after GetUpList, so the list just fetched decides
				// whether an update exists.
				flag = proc.GetStatus();
			}
			if(flag != 3)
			{
				MessageBox.Show("当前已是最新版本，没有可用的更新","xPad 在线更新",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			proc.ReadUpDateInfo();
			Application.Run(new UpdateForm(proc));
		}

		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			string path = Directory.GetCurrentDirectory();
			string tmp = path + "\\_upatetmp";
			DataSet ds = new DataSet();
			ds.ReadXml("updatelist.xml");
			Directory.CreateDirectory(tmp);
			UpdateUtil up = new UpdateUtil();
			//逐个下载，取第一个能下载的更新网址
			foreach(DataRow row in ds.Tables["Files"].Select("flag=0"))
			{
				string file = row["file"].ToString();
				bool done = false;
				foreach(DataRow web in ds.Tables["WebPath"].Rows)
				{
					done = up.DownLoadFile(web["url"].ToString() + "/" + file,tmp + "\\" + file);
					if(done) break;
				}
				if(!done)
				{
					MessageBox.Show("文件 " + file + " 下载失败，更新已停止","xPad 在线更新",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}
			}
			// xPad is ended before the updater starts; closing this form then ends
			// Application.Run.
			proc.KillProcess("xPad");
			proc.StartProc(path,"XPadUpdater.exe","");
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
