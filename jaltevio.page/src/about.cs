/*
 * Shows the product name and version and plays two CharMovie text animations, each in its own
 * background thread, started on Load and aborted on Close. Both boxes are MovieBox, which moves
 * Text writes from those threads onto the UI thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 关于
	/// </summary>
	public class about : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.TextBox txtDance;
		private System.Windows.Forms.TextBox txtTennis;
		private System.Windows.Forms.Button btnOK;
		private Thread danceThread;
		private Thread tennisThread;

		public about()
		{
			InitializeComponent();
			lblVersion.Text = "版本 " + Application.ProductVersion;
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.txtDance = new MovieBox();
			this.txtTennis = new MovieBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(8, 8);
			this.lblTitle.Size = new System.Drawing.Size(240, 20);
			this.lblTitle.Text = "xPad 便签记事本";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 30);
			this.lblVersion.Size = new System.Drawing.Size(240, 20);
			// 
			// txtDance
			// 
			this.txtDance.Location = new System.Drawing.Point(8, 56);
			this.txtDance.Multiline = true;
			this.txtDance.ReadOnly = true;
			this.txtDance.Size = new System.Drawing.Size(40, 56);
			this.txtDance.TabStop = false;
			// 
			// txtTennis
			// 
			this.txtTennis.Location = new System.Drawing.Point(56, 56);
			this.txtTennis.Multiline = true;
			this.txtTennis.ReadOnly = true;
			this.txtTennis.Size = new System.Drawing.Size(192, 56);
			this.txtTennis.TabStop = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(92, 122);
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "确定";
			// 
			// about
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(256, 154);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.txtDance);
			this.Controls.Add(this.txtTennis);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "about";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "关于";
			this.Load += new System.EventHandler(this.about_Load);
			this.Closed += new System.EventHandler(this.about_Closed);
			this.ResumeLayout(false);
		}

		//CharMovie sets Lines (that is, Text) from its own thread; Mono's TextBox is not thread-safe,
		//so the frames are handed to the UI thread.
		private class MovieBox : TextBox
		{
			public override string Text
			{
				get { return base.Text; }
				set
				{
					// BeginInvoke queues the write without waiting, so an animation thread does
					// not block on the UI thread.
					if (InvokeRequired) BeginInvoke(new MethodInvoker(delegate { base.Text = value; }));
					else base.Text = value;
				}
			}
		}

		//动画循环不返回，各在后台线程中播放
		private Thread Play(TextBox box,bool dance)
		{
			CharMovie movie = new CharMovie();
			movie.MovieTextBox = box;
			Thread thread = new Thread(dance ? new ThreadStart(movie.Dance) : new ThreadStart(movie.TableTennis));
			// As background threads they do not keep the process running after the UI exits.
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		private void about_Load(object sender, System.EventArgs e)
		{
			danceThread = Play(txtDance,true);
			tennisThread = Play(txtTennis,false);
		}

		private void about_Closed(object sender, System.EventArgs e)
		{
			danceThread.Abort();
			tennisThread.Abort();
		}
	}
}
