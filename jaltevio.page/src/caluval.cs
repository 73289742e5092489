/*
 * Read-only dialog showing the caller's expression followed by " =" and its result text; OK or
 * Escape closes it.
 */
using System;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 计算器结果
	/// </summary>
	public class caluval : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblExpression;
		private System.Windows.Forms.TextBox txtResult;
		private System.Windows.Forms.Button btnOK;

		public caluval(string expression,string result)
		{
			InitializeComponent();
			lblExpression.Text = expression + " =";
			txtResult.Text = result;
		}

		private void InitializeComponent()
		{
			this.lblExpression = new System.Windows.Forms.Label();
			this.txtResult = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblExpression
			// 
			this.lblExpression.Location = new System.Drawing.Point(8, 8);
			this.lblExpression.Size = new System.Drawing.Size(264, 32);
			// 
			// txtResult
			// 
			this.txtResult.Location = new System.Drawing.Point(8, 44);
			this.txtResult.ReadOnly = true;
			this.txtResult.Size = new System.Drawing.Size(264, 21);
			this.txtResult.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(104, 76);
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "确定";
			// 
			// caluval
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(280, 108);
			this.Controls.Add(this.lblExpression);
			this.Controls.Add(this.txtResult);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "caluval";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "计算器";
			this.ResumeLayout(false);
		}
	}
}
