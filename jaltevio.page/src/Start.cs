/*
 * Runs a small borderless, topmost tab window that the user drags to a screen edge or top corner,
 * where it reshapes and slides almost off-screen, coming back when the mouse enters. A
 * double-click or a half-second hover, depending on the chosen mode, shows a padmain window.
 * Settings are read from the current user's registry in DockInit and written back by Save on exit.
 * DockInit must run before ChangeShape, because it creates startWD and sets the sizes the shapes
 * use. Two one-shot timers check for updates and move downloaded files into place.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.ComponentModel;
using System.Windows.Forms;
using jaltevio.util;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using System.Drawing.Text;
using System.Data;
using System.IO;
using System.Xml;

namespace jaltevio.page
{
	/// <summary>
	/// Summary description for Start.
	/// </summary>
	public partial class Start : System.Windows.Forms.Form
	{
		#region 成员及变量声明
		/// <summary>
		/// Window regions for the triangle, strip and picture shapes, rebuilt on every winshape
		/// call.
		/// </summary>
		private System.Drawing.Region regT,regR,regP;
		/// <summary>
		/// Builds the regions; it is created in DockInit, so it exists only after DockInit has run.
		/// </summary>
		private jaltevio.util.WinDock startWD;
		/// <summary>
		/// Created hidden in Start_Load; Save and exitItem_Click use it, so they need Load to have
		/// run.
		/// </summary>
		private padmain main;
		private ShowType showtype;
		/// <summary>
		/// Cursor offset inside the form at mouse down, subtracted while dragging so the grab point
		/// stays under the cursor.
		/// </summary>
		private Point mousePosition;
		private DockType docktype;
		private TrigonDir trigondir;
		/// <summary>
		/// "t" triangle, "r" strip, "p" picture: picks the region winshape applies.
		/// </summary>
		private string shapetype;
		private Size recSize;
		/// <summary>
		/// Distance from an edge within which the tab counts as docked and may be hidden.
		/// </summary>
		private int capWidth;
		/// <summary>
		/// Pixels of the tab left on screen when hidden.
		/// </summary>
		private int showWidth;
		private int showHeight;
		/// <summary>
		/// Hidden position, derived in winshape from the current size; start_MouseEnter compares
		/// Left/Top to it to tell whether the tab is hidden.
		/// </summary>
		private int hideX,hideY;
		private int frmWidth,frmHeight;
		private Color frmColor;
		private string bmppath;
		private int startL, startT;
		/// <summary>
		/// Drag distance from an edge that switches the dock type while dragging.
		/// </summary>
		private int capRang;
		/// <summary>
		/// Set when a drag has snapped the tab in, so later moves in the same drag leave it where
		/// the user puts it.
		/// </summary>
		private bool isIn = false;
		private System.Windows.Forms.MenuItem exitItem;
		private enum ShowType:int{DoubleShow=1,Enter=2}
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem doubleItem;
		private System.Windows.Forms.MenuItem enterItem;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem ItemRed;
		private System.Windows.Forms.MenuItem ItemGreen;
		private System.Windows.Forms.MenuItem ItemYellow;
		/// <summary>
		/// Ticks of the last successful update check; 0 makes the constructor start a check.
		/// </summary>
		private long LastUpDate = 0;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Timer timer3;
		#endregion

		#region 构造函数
		/// <summary>
		/// InitializeComponent must come first, because DockInit sets the menu items' checks. If
		/// more than TimeSpan.TicksPerDay has passed since LastUpDate, timer2 starts; its first
		/// tick comes 600000 ms (10 minutes) later.
		/// </summary>
		public Start()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			DockInit();
			ChangeShape(docktype);
			if(DateTime.Now.Ticks-LastUpDate > TimeSpan.TicksPerDay)
				timer2.Enabled = true;
		}
		#endregion

		#region 释放资源
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Start));
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.doubleItem = new System.Windows.Forms.MenuItem();
			this.enterItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.ItemRed = new System.Windows.Forms.MenuItem();
			this.ItemGreen = new System.Windows.Forms.MenuItem();
			this.ItemYellow = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.exitItem = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.timer3 = new System.Windows.Forms.Timer(this.components);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem2,
																						 this.menuItem4,
																						 this.exitItem});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.doubleItem,
																					  this.enterItem});
			this.menuItem1.Text = "弹出方式";
			// 
			// doubleItem
			// 
			this.doubleItem.Checked = true;
			this.doubleItem.Index = 0;
			this.doubleItem.RadioCheck = true;
			this.doubleItem.Text = "双击显示";
			this.doubleItem.Click += new System.EventHandler(this.doubleItem_Click);
			// 
			// enterItem
			// 
			this.enterItem.Index = 1;
			this.enterItem.RadioCheck = true;
			this.enterItem.Text = "进入显示";
			this.enterItem.Click += new System.EventHandler(this.enterItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.ItemRed,
																					  this.ItemGreen,
																					  this.ItemYellow});
			this.menuItem2.Text = "背景颜色";
			// 
			// ItemRed
			// 
			this.ItemRed.Index = 0;
			this.ItemRed.RadioCheck = true;
			this.ItemRed.Text = "红色";
			this.ItemRed.Click += new System.EventHandler(this.ItemRed_Click);
			// 
			// ItemGreen
			// 
			this.ItemGreen.Checked = true;
			this.ItemGreen.Index = 1;
			this.ItemGreen.RadioCheck = true;
			this.ItemGreen.Text = "绿色";
			this.ItemGreen.Click += new System.EventHandler(this.ItemGreen_Click);
			// 
			// ItemYellow
			// 
			this.ItemYellow.Index = 2;
			this.ItemYellow.RadioCheck = true;
			this.ItemYellow.Text = "黄色";
			this.ItemYellow.Click += new System.EventHandler(this.ItemYellow_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// exitItem
			// 
			this.exitItem.Index = 3;
			this.exitItem.Text = "退出";
			this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Interval = 600000;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// timer3
			// 
			this.timer3.Enabled = true;
			this.timer3.Interval = 10000;
			this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
			// 
			// Start
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(144, 8);
			this.ContextMenu = this.contextMenu1;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Start";
			this.ShowInTaskbar = false;
			this.Text = "xPad";
			this.TopMost = true;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.start_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Start_Closing);
			this.SizeChanged += new System.EventHandler(this.Start_SizeChanged);
			this.Load += new System.EventHandler(this.Start_Load);
			this.DoubleClick += new System.EventHandler(this.start_DoubleClick);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.start_MouseMove);
			this.MouseEnter += new System.EventHandler(this.start_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.start_MouseLeave);

		}
		#endregion

		[STAThread]
		static void Main()
		{
			Application.Run(new Start());
		}
		private void LoadDll()
		{
		}
		/// <summary>
		/// Sets the shape for a dock type and sizes the form: a triangle in the corners, a strip
		/// along an edge, the picture (bmppath) when not docked.
		/// </summary>
		private void ChangeShape(DockType type)
		{
			// The picture's fallback draws this triangle, so it always holds a valid direction.
			trigondir = TrigonDir.LeftTop;
			// Corners get a 20x20 square, Left/Right a 20 wide by 50 tall strip, Top a 50 by 20
			// strip; Other keeps its size here and winshape sizes it to the picture.
			switch(type)
			{
				case DockType.LeftTop:
				case DockType.RightTop:
					shapetype = "t";
					if(type==DockType.RightTop)
						trigondir = TrigonDir.RightTop;
					Size = new Size(frmWidth,frmWidth);
					break;
				case DockType.Left:
				case DockType.Right:
					shapetype = "r";
					recSize = new Size(frmWidth,frmHeight);
					Size = recSize;
					break;
				case DockType.Top:
					shapetype = "r";
					recSize = new Size(frmHeight,frmWidth);
					Size = recSize;
					break;
				default:
					shapetype = "p";
					break;
			}
			winshape();
		}
		/// <summary>
		/// Builds the picture region with the colour of pixel (1,1) as the colour key, or from a
		/// blank 200x200 bitmap if the file is missing. It then applies the region for shapetype
		/// and recomputes the hidden position from the new Width and Height.
		/// </summary>
		private void winshape()
		{
			if(File.Exists(bmppath))
			{
				Bitmap bmp = new Bitmap(bmppath);
				Color c = bmp.GetPixel(1,1);
				regP = startWD.BmpRgn(bmp,Color.FromArgb(c.A,c.R,c.G,c.B));
				bmp.Dispose();
			}
			else
				regP = startWD.BmpRgn(new Bitmap(200,200),Color.FromArgb(0,255,255,255));
			// Cleared so a strip or triangle doesn't show the old picture; only the picture branch
			// sets it again.
			BackgroundImage = null;
			if(shapetype=="t")
			{
				regT = startWD.Trigon(trigondir,frmWidth);
				Region = regT;
			}
			else if(shapetype=="r")
			{
				regR = startWD.Rectangle(recSize);
				Region = regR;
			}
			else
			{
				// If the picture can't load, the tab falls back to a 20x20 triangle and docktype
				// becomes LeftTop, so the hide logic treats it as a corner.
				try
				{
					Region = regP;
					Image image = Image.FromFile(bmppath);
					BackgroundImage = image;
					Width = image.Width;
					Height = image.Height;
				}
				catch
				{
					Width = frmWidth;
					Height = frmWidth;
					docktype = DockType.LeftTop;
					regT = startWD.Trigon(trigondir,frmWidth);
					Region = regT;
				}
			}
			BackColor = frmColor;
			// Worked values with showWidth 5 and a 20 px tab: Left gives hideX = 5-20 = -15; Top
			// gives hideY = -15; LeftTop gives (5-20)/2 = -7, since integer division truncates;
			// RightTop on a working width W gives W-(20-(15/2)) = W-13; Right gives W-5. Other
			// keeps the old values.
			switch(docktype)
			{
				case DockType.Left:
					hideX = showWidth - Width;
					break;
				case DockType.Right:
					hideX = Screen.PrimaryScreen.WorkingArea.Width - showWidth;
					break;
				case DockType.Top:
					hideY = showHeight - Height;
					break;
				case DockType.LeftTop:
					hideX = (showWidth - Width)/2;
					hideY = (showWidth - Height)/2;
					break;
				case DockType.RightTop:
					hideX = Screen.PrimaryScreen.WorkingArea.Width - (Width - (Width-showWidth)/2);
					hideY = (showWidth - Height)/2;
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Dims the tab to 70%, then moves it to the hidden position only if it still lies within
		/// capWidth of its edge or edges; Other is only dimmed.
		/// </summary>
		private void HideDock()
		{
			Opacity = 0.7;
			switch(docktype)
			{
				case DockType.Left:
					if(Left<capWidth)
						Left = hideX;
					break;
				case DockType.Right:
					if(Right>Screen.PrimaryScreen.WorkingArea.Width-capWidth)
						Left = hideX;
					break;
				case DockType.Top:
					if(Top<capWidth)
						Top = hideY;
					break;
				case DockType.LeftTop:
					if(Left<capWidth && Top<capWidth)
					{
						Left = hideX;
						Top = hideY;
					}
					break;
				case DockType.RightTop:
					if(Right>Screen.PrimaryScreen.WorkingArea.Width-capWidth && Top<capWidth)
					{
						Left = hideX;
						Top = hideY;
					}
					break;
				default:
					break;
			}
		}

		#region 内部使用的方法
		/// <summary>
		/// Each missing value falls back to its default. A missing key resets all fields it reads
		/// except LastUpDate, which stays at its initial 0. An exception resets the main fields but
		/// keeps any value already read into LastUpDate or frmColor.
		/// </summary>
		private void DockInit()
		{
			try
			{
				RegistryKey regK = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\xxCS\Pad\Start",true);
				if(regK != null)
				{
					if(regK.GetValue("bmppath")!=null)
						bmppath = regK.GetValue("bmppath").ToString();
					else
						bmppath = "default.gif";
					if(regK.GetValue("docktype") != null)
						docktype = (DockType)regK.GetValue("docktype");
					else
						docktype = DockType.Other;
					if(regK.GetValue("startL")!=null)
						startL = (int)regK.GetValue("startL");
					else
						startL = 0;
					if(regK.GetValue("startT")!=null)
						startT = (int)regK.GetValue("startT");
					else
						startT = 0;
					// The colour is matched by ARGB value; any other colour keeps the designer's
					// green check.
					if(regK.GetValue("frmColor")!=null)
					{
						frmColor = Color.FromArgb((int)regK.GetValue("frmColor"));
						if(frmColor.ToArgb() == Color.Yellow.ToArgb())
						{
							ItemYellow.Checked = true;
							ItemRed.Checked = false;
							ItemGreen.Checked = false;
						}
						if(frmColor.ToArgb() == Color.SpringGreen.ToArgb())
						{
							ItemGreen.Checked = true;
							ItemRed.Checked = false;
							ItemYellow.Checked = false;
						}
						if(frmColor.ToArgb() == Color.Red.ToArgb())
						{
							ItemRed.Checked = true;
							ItemGreen.Checked = false;
							ItemYellow.Checked = false;
						}
					}
					else
						frmColor = Color.SpringGreen;
					if(regK.GetValue("showtype")!=null)
						showtype = (ShowType)regK.GetValue("showtype");
					else
						showtype = ShowType.DoubleShow;
					if(regK.GetValue("LastUpDate")!=null)
						LastUpDate = Convert.ToInt64(regK.GetValue("LastUpDate"));
					else
						LastUpDate  = 0;
					regK.Close();
				}
				else
				{
					frmColor = Color.SpringGreen;
					bmppath = "default.gif";
					docktype = DockType.Other;
					startL = 0;
					startT = 0;
					showtype = ShowType.DoubleShow;
				}
			}
			catch
			{
				frmColor = Color.SpringGreen;
				bmppath = "default.gif";
				docktype = DockType.Other;
				startL = 0;
				startT = 0;
				showtype = ShowType.DoubleShow;
			}
			// Fixed geometry: a 20x50 tab, a 20 px dock and hide zone, 5 px left visible.
			frmWidth = 20;
			frmHeight = 50;
			capRang = 20;
			capWidth = 20;
			showWidth = 5;
			showHeight = 5;

			startWD = new jaltevio.util.WinDock();
			// Keeps the radio checks in step with the loaded showtype.
			if(showtype==ShowType.DoubleShow)
			{
				doubleItem.Checked = true;
				enterItem.Checked = false;
			}
			else
			{
				doubleItem.Checked = false;
				enterItem.Checked = true;
			}
		}

		/// <summary>
		/// Stores the current Left/Top as startL/startT for the next launch, then saves main's
		/// opacity and size under a second key.
		/// </summary>
		private void Save()
		{
			RegistryKey regK = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\xxCS\Pad\Start");
			regK.SetValue("bmppath",bmppath);
			regK.SetValue("frmColor",frmColor.ToArgb());
			regK.SetValue("docktype",(int)docktype);
			regK.SetValue("startL",Left);
			regK.SetValue("startT",Top);
			regK.SetValue("showtype", (int)showtype);
			// Closing writes the key out (Mono's registry is written a few seconds later or at
			// Close), before the exit kills the process.
			regK.Close();
			regK = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\xxCS\Pad\Main");
			regK.SetValue("opacity",main.FrmTransparency);
			regK.SetValue("width",main.Width);
			regK.SetValue("height",main.Height);
			regK.Close();
		}
		/// <summary>
		/// Reads updatelist.xml into a DataSet. For each row of its Files table, copies the named
		/// file from _upatetmp over the one in the working directory and deletes the temporary
		/// copy. A failure on one file is caught, so the rest still go. Once _upatetmp holds no
		/// top-level files, the folder and the list are deleted.
		/// </summary>
		private void MoveFile()
		{
			string update = "updatelist.xml";
			string tmp = Directory.GetCurrentDirectory()+"\\_upatetmp";
			string filename;
			bool isback = false;
			DataSet upSet = new DataSet();
			XmlReaderSettings settings = new XmlReaderSettings();
			// With DTDs prohibited and no resolver, reading the list expands no DTD entities and
			// fetches no outside resources.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using(XmlReader reader = XmlReader.Create(update, settings))
			{
				upSet.ReadXml(reader);
			}
			foreach(DataRow upRow in upSet.Tables["Files"].Rows)
			{
				filename = upRow["file"].ToString();
				try
				{
					// Entries whose path resolves outside the working directory or outside the
					// temp folder are skipped.
					if(!IsUnderFolder(Directory.GetCurrentDirectory(),filename) || !IsUnderFolder(tmp,filename))
						continue;
					if(File.Exists(tmp+"\\"+filename))
					{
						File.Copy(tmp+"\\"+filename,filename,true);
						File.Delete(tmp+"\\"+filename);
					}
				}
				catch
				{
					isback = true;
				}
			}
			if(Directory.GetFiles(tmp).Length==0)
			{
				try
				{
					Directory.Delete(tmp,true);
					File.Delete(update);
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Adds exactly one trailing separator to the base, so C:\app doesn't match C:\app2\x. For
		/// example, base C:\app with ..\x resolves to C:\x, which lacks the prefix, so the result
		/// is false. The comparison ignores case.
		/// </summary>
		private static bool IsUnderFolder(string baseDir, string relPath)
		{
			string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(root, relPath));
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region 事件
		/// <summary>
		/// The shape for the saved docktype was already set in the constructor; this restores the
		/// saved position and hides the tab if it sits at its edge.
		/// </summary>
		private void Start_Load(object sender, System.EventArgs e)
		{
			main = new padmain();
			main.Hide();
			Left = startL;
			Top = startT;
			HideDock();
		}
		private void start_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A new drag may snap the tab in again.
			mousePosition = new Point(e.X,e.Y);
			isIn = false;
		}
		/// <summary>
		/// While dragging with the left button, the form follows the cursor. Inside the dock zones,
		/// corners win over edges. When the tab leaves all zones, the shape is rebuilt only if
		/// docktype changes to Other.
		/// </summary>
		private void start_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				Left = Cursor.Position.X - mousePosition.X;
				Top = Cursor.Position.Y - mousePosition.Y;
				//单击鼠标（鼠标左击），移动，窗体划到屏幕边缘时收缩。
				int WorkingAreaWidthBy = Screen.PrimaryScreen.WorkingArea.Width-capRang - 50;
				if(Left < capRang || Top < capRang || Left>WorkingAreaWidthBy)
				{
					if(Left < capRang && Top<capRang)
						docktype = DockType.LeftTop;
					else if(Left>WorkingAreaWidthBy && Top<capRang)
						docktype = DockType.RightTop;
					else if(Left < capRang)
						docktype = DockType.Left;
					else if(Top < capRang)
						docktype = DockType.Top;
					else if(Left>WorkingAreaWidthBy)
						docktype = DockType.Right;
					else
						docktype = DockType.Other;
					ChangeShape(docktype);
				}
				else if(docktype!=DockType.Other)
				{
					docktype = DockType.Other;
					ChangeShape(docktype);
				}
				//左边
				if(docktype == DockType.Left && Left < capWidth && !isIn)
				{
					// Only the first time per drag does the tab jump to its hidden position.
					Left = hideX;
					isIn = true;
				}
				//右边
				else if(docktype == DockType.Right && Right>Screen.PrimaryScreen.WorkingArea.Width-capWidth && !isIn)
				{
					Left = hideX;
					isIn = true;
				}
				//顶部
				else if(docktype == DockType.Top && Top < capWidth && !isIn)
				{
					Top = hideY;
					isIn = true;
				}
				//左上角
				else if(docktype == DockType.LeftTop && Left<capWidth && Top<capWidth && !isIn)
				{
					Left = hideX;
					Top = hideY;
					isIn = true;
				}
				//右上角
				else if(docktype == DockType.RightTop && Right>Screen.PrimaryScreen.WorkingArea.Width-capWidth && Top<capWidth && !isIn)
				{
					Left = hideX;
					Top = hideY;
					isIn = true;
				}
			}
		}
		/// <summary>
		/// In Enter mode, this starts timer1, so main appears after 500 ms unless the mouse leaves
		/// first. A tab at its hidden position is moved fully back on screen.
		/// </summary>
		private void start_MouseEnter(object sender, System.EventArgs e)
		{
			if(showtype == ShowType.Enter)
				timer1.Enabled = true;
			Opacity = 1;
			switch(docktype)
			{
				case DockType.Left:
					if(Left == hideX)
						Left = 0;
					break;
				case DockType.Right:
					if(Left == hideX)
						Left = Screen.PrimaryScreen.WorkingArea.Width - Width;
					break;
				case DockType.Top:
					if(Top == hideY)
						Top = 0;
					break;
				case DockType.LeftTop:
					if(Left == hideX && Top == hideY)
					{
						Left = 0;
						Top = 0;
					}
					break;
				case DockType.RightTop:
					if(Left == hideX && Top == hideY)
					{
						Left = Screen.PrimaryScreen.WorkingArea.Width - Width;
						Top = 0;
					}
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Stopping timer1 cancels a pending hover show.
		/// </summary>
		private void start_MouseLeave(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			HideDock();
		}
		private void start_DoubleClick(object sender, System.EventArgs e)
		{
			if(showtype == ShowType.DoubleShow)
				main.Show();
		}
		/// <summary>
		/// Both Save calls read main, so they must come before main is closed and disposed.
		/// </summary>
		private void exitItem_Click(object sender, System.EventArgs e)
		{
			Save();
			main.Save();
			main.Close();
			main.Dispose();
			Close();
			Dispose();
		}
		private void doubleItem_Click(object sender, System.EventArgs e)
		{
			doubleItem.Checked = true;
			enterItem.Checked = false;
			showtype = ShowType.DoubleShow;
		}
		private void enterItem_Click(object sender, System.EventArgs e)
		{
			enterItem.Checked = true;
			doubleItem.Checked = false;
			showtype = ShowType.Enter;
		}
		private void ItemRed_Click(object sender, System.EventArgs e)
		{
			ItemRed.Checked = true;
			ItemGreen.Checked = false;
			ItemYellow.Checked = false;
			frmColor = Color.Red;
			BackColor = frmColor;
		}
		private void ItemGreen_Click(object sender, System.EventArgs e)
		{
			ItemGreen.Checked = true;
			ItemRed.Checked = false;
			ItemYellow.Checked = false;
			frmColor = Color.SpringGreen;
			BackColor = frmColor;
		}
		private void ItemYellow_Click(object sender, System.EventArgs e)
		{
			ItemYellow.Checked = true;
			ItemRed.Checked = false;
			ItemGreen.Checked = false;
			frmColor = Color.Yellow;
			BackColor = frmColor;
		}
		private void Start_SizeChanged(object sender, System.EventArgs e)
		{
		}
		private void Start_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Every process named "xPad" is asked to close, given up to 1 s to exit, and is then
			// killed if it is still running.
			Process[] p = Process.GetProcessesByName("xPad");
			foreach(Process p1 in p)
			{
				p1.CloseMainWindow();
				if(!p1.WaitForExit(1000))
					p1.Kill();
			}
		}

		#endregion

		/// <summary>
		/// One-shot: disabled first, so main is shown once per hover.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			main.Show();
		}

		/// <summary>
		/// One-shot. When GetUpInfo returns true, the check time is stored and Update.exe starts if
		/// GetUpList returns 1. Otherwise the timer is re-armed to try again in 10 minutes.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			timer2.Enabled = false;
			UpdateUtil up = new UpdateUtil();
			if(up.GetUpInfo())
			{
				RegistryKey regK = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\xxCS\Pad\Start");
				regK.SetValue("LastUpDate",DateTime.Now.Ticks);
				regK.Close();

				if(up.GetUpList()==1)
				{
					up.StartProc("Update.exe","");
				}
			}
			else
			{
				timer2.Interval = 600000;
				timer2.Enabled = true;
			}
		}

		/// <summary>
		/// Fires once, 10 s after start, because it is enabled in the designer. MoveFile runs only
		/// when both the list and the temp folder exist, since it reads the list without checking.
		/// </summary>
		private void timer3_Tick(object sender, System.EventArgs e)
		{
			timer3.Enabled = false;
			string update = "updatelist.xml";
			string tmp = Directory.GetCurrentDirectory()+"\\_upatetmp";
			if(File.Exists(update) && Directory.Exists(tmp))
				MoveFile();
		}
	}
}
