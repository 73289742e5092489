/*
 * Builds a stopwatch panel that a host can embed: InitForm creates a label, start/stop and clear
 * buttons and a 100 ms timer, then returns the panel. Time is kept as a banked total plus the span
 * since the last start, so the timer only triggers repaints and a missed tick loses no time.
 * Disposing the panel disposes the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 秒表
	/// </summary>
	public class SecondForm
	{
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label lblTime;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// elapsed holds the time from finished runs; started marks the current run and has meaning
		/// only while the timer is enabled.
		/// </summary>
		private TimeSpan elapsed = TimeSpan.Zero;
		private DateTime started;

		public SecondForm()
		{
		}

		public Panel InitForm()
		{
			this.panel = new System.Windows.Forms.Panel();
			this.lblTime = new System.Windows.Forms.Label();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.timer = new System.Windows.Forms.Timer();
			// 
			// lblTime
			// 
			this.lblTime.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
			this.lblTime.Location = new System.Drawing.Point(4, 4);
			this.lblTime.Size = new System.Drawing.Size(200, 36);
			this.lblTime.BackColor = System.Drawing.Color.Transparent;
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(4, 44);
			this.btnStart.Size = new System.Drawing.Size(72, 23);
			this.btnStart.Text = "开始";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(84, 44);
			this.btnClear.Size = new System.Drawing.Size(72, 23);
			this.btnClear.Text = "清零";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// timer
			// 
			this.timer.Interval = 100;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// panel
			// 
			this.panel.BackColor = System.Drawing.Color.Transparent;
			this.panel.Size = new System.Drawing.Size(210, 72);
			this.panel.Controls.Add(this.lblTime);
			this.panel.Controls.Add(this.btnStart);
			this.panel.Controls.Add(this.btnClear);
			this.panel.Disposed += new System.EventHandler(this.panel_Disposed);
			ShowTime();
			return panel;
		}

		private TimeSpan Elapsed
		{
			// While running, the live span is added to the banked total; when stopped, the bank
			// alone is the reading.
			get{ return timer.Enabled ? elapsed + (DateTime.Now - started) : elapsed; }
		}

		private void ShowTime()
		{
			TimeSpan t = Elapsed;
			// Hours use TotalHours so they go past 24 instead of wrapping, and the last digit is
			// tenths: 1 h 2 min 3.456 s shows 01:02:03.4.
			lblTime.Text = string.Format("{0:00}:{1:00}:{2:00}.{3}",(int)t.TotalHours,t.Minutes,t.Seconds,t.Milliseconds/100);
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{
			if(timer.Enabled)
			{
				// Bank the running total before disabling the timer, because Elapsed stops
				// counting the live span once the timer is off.
				elapsed = Elapsed;
				timer.Enabled = false;
				btnStart.Text = "开始";
			}
			else
			{
				started = DateTime.Now;
				timer.Enabled = true;
				btnStart.Text = "停止";
			}
			ShowTime();
		}

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			elapsed = TimeSpan.Zero;
			// Resetting started as well lets clear work while running, since the live span
			// restarts from zero.
			started = DateTime.Now;
			ShowTime();
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			ShowTime();
		}

		private void panel_Disposed(object sender, System.EventArgs e)
		{
			timer.Dispose();
		}
	}
}
