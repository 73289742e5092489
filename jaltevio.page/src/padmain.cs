/*
 * Runs a tabbed note pad in which each note is a tab page holding a RichTextBox, and all notes are
 * kept as rows of a PadInfo table in an XML file beside the executable. The constructor builds the
 * controls, wraps the tab control in a TabPageManager, then Init loads the store through ReadInfo
 * and CreateNewPage and restores opacity and window size from a per-user registry key. Two maps
 * have to stay in step: rtxts links each TabPage to its box, and pagemanager tracks the same pages
 * with their hidden state, while each box's Tag carries the note's TxtAssiInfo with its title and
 * hide, wrap, encrypt and lock flags. Edit handlers set isChange, and Save rewrites the whole
 * store in pagemanager's page order; it runs when the window closes and before backup or import.
 * Toolbar and menu handlers act on curTxt, which CreateNewPage and the tab-selection handler point
 * at the selected note's box.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Reflection;

using jaltevio.util;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Resources;


namespace jaltevio.page
{
	public partial class padmain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.TabControl tabCtr;

		
		private System.Windows.Forms.ToolBarButton barOpen;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton barNew;
		private System.Windows.Forms.ToolBarButton barInOut;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton barLeft;
		private System.Windows.Forms.ToolBarButton barCenter;
		private System.Windows.Forms.ToolBarButton barRight;
		private System.Windows.Forms.ToolBarButton barWrap;
		private System.Windows.Forms.ToolBarButton barBullets;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton barTool;
		private System.Windows.Forms.ToolBarButton barBack;
		private System.Windows.Forms.ToolBarButton barList;
		private System.Windows.Forms.ToolBarButton barAbout;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.MenuItem barOut;
		private System.Windows.Forms.MenuItem barIn;
		private System.Windows.Forms.ContextMenu contextMenu_Save;
		private System.Windows.Forms.ContextMenu contextMenu_Tool;
		private System.Windows.Forms.MenuItem barTool_Find;
		private System.Windows.Forms.MenuItem barTool_Replace;
		private System.Windows.Forms.MenuItem barTool_Format;
		private System.Windows.Forms.MenuItem barTool_Calu;
		private System.Windows.Forms.ToolBarButton barColor;
		private System.Windows.Forms.ContextMenu contextMenu_Tm;
		private System.Windows.Forms.MenuItem bar90;
		private System.Windows.Forms.MenuItem bar75;
		private System.Windows.Forms.MenuItem bar50;
		private System.Windows.Forms.MenuItem bar25;
		private System.Windows.Forms.MenuItem bar0;
		private System.Windows.Forms.ContextMenu contextMenu_List;
		private System.Windows.Forms.ContextMenu contextMenu_Help;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem bar_About;
		private System.Windows.Forms.ContextMenu contextMenu_Tab;
		private System.Windows.Forms.ContextMenu contextMenu_Edit;
		private System.Windows.Forms.MenuItem barRename;
		private System.Windows.Forms.MenuItem barDel;
		private System.Windows.Forms.MenuItem barSaveAs;
		private System.Windows.Forms.MenuItem barCopy;
		private System.Windows.Forms.MenuItem barCut;
		private System.Windows.Forms.MenuItem barPaste;
		private System.Windows.Forms.MenuItem bar_Update;
		private System.Windows.Forms.ToolBarButton barFontStyle;
		private System.Windows.Forms.ContextMenu contextMenu_Font;
		private System.Windows.Forms.MenuItem barBold;
		private System.Windows.Forms.MenuItem barItalic;
		private System.Windows.Forms.MenuItem barUnline;
		private System.Windows.Forms.MenuItem barFont;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem barHide;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TabPage tabPage;
		private System.Windows.Forms.RichTextBox curTxt;
		private System.Windows.Forms.RichTextBox rtxt;
		/// <summary>
		/// Maps each note's TabPage to its RichTextBox. Save, getCurTxt and SetAssiInfo look boxes
		/// up here, so every page added to pagemanager must also be added here, and removed from
		/// both together.
		/// </summary>
		Hashtable rtxts = new Hashtable(1);
		int count = 0;
		/// <summary>
		/// Point where the left button went down on the tab control, in the control's coordinates;
		/// tabCtr_MouseMove uses it to drag the window.
		/// </summary>
		Point mousePosition;
		private replace dlgReplace;
		private find dlgFind;
		private format dlgFormat;
		private TabPageManager pagemanager;
		private System.Windows.Forms.ContextMenu contextMenu_Color;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem barStringEncrypt;
		private System.Windows.Forms.MenuItem barStringDecrypt;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem barFileEncrypt;
		private System.Windows.Forms.MenuItem barFileDecrypt;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MenuItem barLock;
		private System.Windows.Forms.MenuItem barUnLock;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem barSecond;
		private System.Windows.Forms.PictureBox pic1;



		/// <summary>
		/// The note store, rewritten whole by Save and DataIn and read by ReadInfo.
		/// </summary>
		string filename = Application.StartupPath + "\\Collector.xml";
		int transparency = 0;
		/// <summary>
		/// Dirty flag. Save writes nothing while it is false and the store file exists, so any path
		/// that changes a note must set it.
		/// </summary>
		bool isChange = false;
		/// <summary>
		/// Colour last chosen from the colour drop-down; the barColor button applies it. It starts
		/// as black.
		/// </summary>
		Color curColor = Color.Black;
		string encryptkey = "";
		string encryptinfile = "";
		string encryptoutfile = "";
		/// <summary>
		/// The encrypt and decrypt handlers pass this form to the key dialog and read the key,
		/// paths and this status back through the public properties below after the dialog closes.
		/// </summary>
		bool encryptstatus = false;
		/// <summary>
		/// Shared title buffer for renaming, static so it can be reached without this form's
		/// instance.
		/// </summary>
		private static string _rename = "便签";

		public static string newName
		{
			get
			{ 
				return _rename;
			}
			set
			{
				// A blank or all-space value falls back to the default title, so a note never ends
				// up with an empty tab text through a rename.
				if( value.Trim()==""  )
					_rename="便签";
				else
					_rename = value;
			}
		}	
	
		public int FrmTransparency
		{
			get{ return transparency ;}
			set{ transparency=value; }
		}	

		/// <summary>
		/// Font of the current selection. When the selection mixes fonts, SelectionFont is null and
		/// the box's own font is used instead; on any exception null is returned.
		/// </summary>
		protected Font SelectFont
		{
			get
			{
				try
				{
					if (curTxt.SelectionFont!=null) return curTxt.SelectionFont;
					return curTxt.Font;
					
				}
				catch(Exception e)
				{
					Console.Out.Write (e.ToString());
					return null;
				}
			}
			
		}
		
		public RichTextBox CurPad
		{
			get
			{
				return curTxt;
			}
			
		}

		public string EncryptKey
		{
			get{ return encryptkey; }
			set{ encryptkey = value; }
		}

		public string EncryptInFile
		{
			get{ return encryptinfile; }
			set{ encryptinfile = value; }
		}

		public string EncryptOutFile
		{
			get{ return encryptoutfile; }
			set{ encryptoutfile = value; }
		}

		public bool EncryptStatus
		{
			get{ return encryptstatus; }
			set{ encryptstatus = value; }
		}
		
		/// <summary>
		/// The order matters: InitializeComponent creates tabCtr, TabPageManager needs it, and Init
		/// needs pagemanager to create and count pages.
		/// </summary>
		public padmain()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			pagemanager = new TabPageManager(tabCtr);
			Init();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(padmain));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.barOpen = new System.Windows.Forms.ToolBarButton();
			this.barNew = new System.Windows.Forms.ToolBarButton();
			this.barInOut = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_Save = new System.Windows.Forms.ContextMenu();
			this.barOut = new System.Windows.Forms.MenuItem();
			this.barIn = new System.Windows.Forms.MenuItem();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.barLeft = new System.Windows.Forms.ToolBarButton();
			this.barCenter = new System.Windows.Forms.ToolBarButton();
			this.barRight = new System.Windows.Forms.ToolBarButton();
			this.barBullets = new System.Windows.Forms.ToolBarButton();
			this.barWrap = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.barFontStyle = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_Font = new System.Windows.Forms.ContextMenu();
			this.barFont = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.barBold = new System.Windows.Forms.MenuItem();
			this.barItalic = new System.Windows.Forms.MenuItem();
			this.barUnline = new System.Windows.Forms.MenuItem();
			this.barColor = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_Color = new System.Windows.Forms.ContextMenu();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.barTool = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_Tool = new System.Windows.Forms.ContextMenu();
			this.barTool_Find = new System.Windows.Forms.MenuItem();
			this.barTool_Replace = new System.Windows.Forms.MenuItem();
			this.barTool_Format = new System.Windows.Forms.MenuItem();
			this.barTool_Calu = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.barFileEncrypt = new System.Windows.Forms.MenuItem();
			this.barFileDecrypt = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.barSecond = new System.Windows.Forms.MenuItem();
			this.barBack = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_Tm = new System.Windows.Forms.ContextMenu();
			this.bar90 = new System.Windows.Forms.MenuItem();
			this.bar75 = new System.Windows.Forms.MenuItem();
			this.bar50 = new System.Windows.Forms.MenuItem();
			this.bar25 = new System.Windows.Forms.MenuItem();
			this.bar0 = new System.Windows.Forms.MenuItem();
			this.barList = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_List = new System.Windows.Forms.ContextMenu();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			this.barAbout = new System.Windows.Forms.ToolBarButton();
			this.contextMenu_Help = new System.Windows.Forms.ContextMenu();
			this.bar_Update = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.bar_About = new System.Windows.Forms.MenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.tabCtr = new System.Windows.Forms.TabControl();
			this.contextMenu_Tab = new System.Windows.Forms.ContextMenu();
			this.barRename = new System.Windows.Forms.MenuItem();
			this.barDel = new System.Windows.Forms.MenuItem();
			this.barSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.barStringEncrypt = new System.Windows.Forms.MenuItem();
			this.barStringDecrypt = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.barLock = new System.Windows.Forms.MenuItem();
			this.barUnLock = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.barHide = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.contextMenu_Edit = new System.Windows.Forms.ContextMenu();
			this.barCopy = new System.Windows.Forms.MenuItem();
			this.barPaste = new System.Windows.Forms.MenuItem();
			this.barCut = new System.Windows.Forms.MenuItem();
			this.pic1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButton1,
																					   this.toolBarButton2,
																					   this.barOpen,
																					   this.barNew,
																					   this.barInOut,
																					   this.toolBarButton3,
																					   this.barLeft,
																					   this.barCenter,
																					   this.barRight,
																					   this.barBullets,
																					   this.barWrap,
																					   this.toolBarButton4,
																					   this.barFontStyle,
																					   this.barColor,
																					   this.toolBarButton5,
																					   this.barTool,
																					   this.barBack,
																					   this.barList,
																					   this.toolBarButton6,
																					   this.barAbout});
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(537, 28);
			this.toolBar.TabIndex = 0;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Pushed = true;
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// barOpen
			// 
			this.barOpen.ImageIndex = 7;
			this.barOpen.Tag = "barOpen";
			this.barOpen.ToolTipText = "打开";
			// 
			// barNew
			// 
			this.barNew.ImageIndex = 6;
			this.barNew.Tag = "barNew";
			this.barNew.ToolTipText = "新建";
			// 
			// barInOut
			// 
			this.barInOut.DropDownMenu = this.contextMenu_Save;
			this.barInOut.ImageIndex = 10;
			this.barInOut.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barInOut.Tag = "barInOut";
			this.barInOut.ToolTipText = "导入导出";
			// 
			// contextMenu_Save
			// 
			this.contextMenu_Save.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.barOut,
																							 this.barIn});
			// 
			// barOut
			// 
			this.barOut.Index = 0;
			this.barOut.Text = "便签库备份";
			this.barOut.Click += new System.EventHandler(this.barOut_Click);
			// 
			// barIn
			// 
			this.barIn.Index = 1;
			this.barIn.Text = "便签库导入";
			this.barIn.Click += new System.EventHandler(this.barIn_Click);
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// barLeft
			// 
			this.barLeft.ImageIndex = 18;
			this.barLeft.Tag = "barLeft";
			this.barLeft.ToolTipText = "左对齐";
			// 
			// barCenter
			// 
			this.barCenter.ImageIndex = 19;
			this.barCenter.Tag = "barCenter";
			this.barCenter.ToolTipText = "对中";
			// 
			// barRight
			// 
			this.barRight.ImageIndex = 20;
			this.barRight.Tag = "barRight";
			this.barRight.ToolTipText = "右对齐";
			// 
			// barBullets
			// 
			this.barBullets.ImageIndex = 0;
			this.barBullets.Tag = "barBullets";
			this.barBullets.ToolTipText = "项目";
			// 
			// barWrap
			// 
			this.barWrap.ImageIndex = 14;
			this.barWrap.Tag = "barWrap";
			this.barWrap.ToolTipText = "自动换行";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// barFontStyle
			// 
			this.barFontStyle.DropDownMenu = this.contextMenu_Font;
			this.barFontStyle.ImageIndex = 4;
			this.barFontStyle.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barFontStyle.Tag = "barFontStyle";
			this.barFontStyle.ToolTipText = "字体";
			// 
			// contextMenu_Font
			// 
			this.contextMenu_Font.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.barFont,
																							  this.menuItem6,
																							  this.barBold,
																							  this.barItalic,
																							  this.barUnline});
			// 
			// barFont
			// 
			this.barFont.Index = 0;
			this.barFont.Text = "字体";
			this.barFont.Click += new System.EventHandler(this.barFont_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "-";
			// 
			// barBold
			// 
			this.barBold.Index = 2;
			this.barBold.Text = "粗体";
			this.barBold.Click += new System.EventHandler(this.barFontStyle_Click);
			// 
			// barItalic
			// 
			this.barItalic.Index = 3;
			this.barItalic.Text = "斜体";
			this.barItalic.Click += new System.EventHandler(this.barFontStyle_Click);
			// 
			// barUnline
			// 
			this.barUnline.Index = 4;
			this.barUnline.Text = "下划线";
			this.barUnline.Click += new System.EventHandler(this.barFontStyle_Click);
			// 
			// barColor
			// 
			this.barColor.DropDownMenu = this.contextMenu_Color;
			this.barColor.ImageIndex = 5;
			this.barColor.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barColor.Tag = "barColor";
			this.barColor.ToolTipText = "前景色";
			this.contextMenu_Color.Popup += new System.EventHandler(this.contextMenu_Color_Popup);
			// 
			// toolBarButton5
			// 
			this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// barTool
			// 
			this.barTool.DropDownMenu = this.contextMenu_Tool;
			this.barTool.ImageIndex = 27;
			this.barTool.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barTool.Tag = "barTool";
			this.barTool.ToolTipText = "工具栏";
			// 
			// contextMenu_Tool
			// 
			this.contextMenu_Tool.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.barTool_Find,
																							  this.barTool_Replace,
																							  this.barTool_Format,
																							  this.barTool_Calu,
																							  this.menuItem3,
																							  this.barFileEncrypt,
																							  this.barFileDecrypt,
																							  this.menuItem4,
																							  this.barSecond});
			// 
			// barTool_Find
			// 
			this.barTool_Find.Index = 0;
			this.barTool_Find.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.barTool_Find.Text = "查找";
			this.barTool_Find.Click += new System.EventHandler(this.barTool_Find_Click);
			// 
			// barTool_Replace
			// 
			this.barTool_Replace.Index = 1;
			this.barTool_Replace.Shortcut = System.Windows.Forms.Shortcut.CtrlH;
			this.barTool_Replace.Text = "替换";
			this.barTool_Replace.Click += new System.EventHandler(this.barTool_Replace_Click);
			// 
			// barTool_Format
			// 
			this.barTool_Format.Index = 2;
			this.barTool_Format.Text = "格式化";
			this.barTool_Format.Click += new System.EventHandler(this.barTool_Format_Click);
			// 
			// barTool_Calu
			// 
			this.barTool_Calu.Index = 3;
			this.barTool_Calu.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftC;
			this.barTool_Calu.Text = "计算器";
			this.barTool_Calu.Click += new System.EventHandler(this.barTool_Calu_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 4;
			this.menuItem3.Text = "-";
			// 
			// barFileEncrypt
			// 
			this.barFileEncrypt.Index = 5;
			this.barFileEncrypt.Text = "文件加密";
			this.barFileEncrypt.Click += new System.EventHandler(this.barFileEncrypt_Click);
			// 
			// barFileDecrypt
			// 
			this.barFileDecrypt.Index = 6;
			this.barFileDecrypt.Text = "文件解密";
			this.barFileDecrypt.Click += new System.EventHandler(this.barFileDecrypt_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 7;
			this.menuItem4.Text = "-";
			this.menuItem4.Visible = false;
			// 
			// barSecond
			// 
			this.barSecond.Index = 8;
			this.barSecond.Text = "秒表";
			this.barSecond.Visible = false;
			this.barSecond.Click += new System.EventHandler(this.barSecond_Click);
			// 
			// barBack
			// 
			this.barBack.DropDownMenu = this.contextMenu_Tm;
			this.barBack.ImageIndex = 29;
			this.barBack.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barBack.Tag = "barBack";
			this.barBack.ToolTipText = "透明度";
			// 
			// contextMenu_Tm
			// 
			this.contextMenu_Tm.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.bar90,
																							this.bar75,
																							this.bar50,
																							this.bar25,
																							this.bar0});
			// 
			// bar90
			// 
			this.bar90.Index = 0;
			this.bar90.RadioCheck = true;
			this.bar90.Text = "透明度 90%";
			this.bar90.Click += new System.EventHandler(this.barTm_Click);
			// 
			// bar75
			// 
			this.bar75.Index = 1;
			this.bar75.RadioCheck = true;
			this.bar75.Text = "透明度 75%";
			this.bar75.Click += new System.EventHandler(this.barTm_Click);
			// 
			// bar50
			// 
			this.bar50.Index = 2;
			this.bar50.RadioCheck = true;
			this.bar50.Text = "透明度 50%";
			this.bar50.Click += new System.EventHandler(this.barTm_Click);
			// 
			// bar25
			// 
			this.bar25.Index = 3;
			this.bar25.RadioCheck = true;
			this.bar25.Text = "透明度 25%";
			this.bar25.Click += new System.EventHandler(this.barTm_Click);
			// 
			// bar0
			// 
			this.bar0.Index = 4;
			this.bar0.RadioCheck = true;
			this.bar0.Text = "不透明";
			this.bar0.Click += new System.EventHandler(this.barTm_Click);
			// 
			// barList
			// 
			this.barList.DropDownMenu = this.contextMenu_List;
			this.barList.ImageIndex = 26;
			this.barList.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barList.Tag = "barList";
			this.barList.ToolTipText = "隐藏列表";
			// 
			// toolBarButton6
			// 
			this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// barAbout
			// 
			this.barAbout.DropDownMenu = this.contextMenu_Help;
			this.barAbout.ImageIndex = 21;
			this.barAbout.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.barAbout.Tag = "barAbout";
			this.barAbout.ToolTipText = "关于";
			// 
			// contextMenu_Help
			// 
			this.contextMenu_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.bar_Update,
																							  this.menuItem2,
																							  this.bar_About});
			// 
			// bar_Update
			// 
			this.bar_Update.Index = 0;
			this.bar_Update.Text = "在线更新";
			this.bar_Update.Click += new System.EventHandler(this.bar_Update_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// bar_About
			// 
			this.bar_About.Index = 2;
			this.bar_About.Text = "关于";
			this.bar_About.Click += new System.EventHandler(this.bar_About_Click);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tabCtr
			// 
			this.tabCtr.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabCtr.ContextMenu = this.contextMenu_Tab;
			this.tabCtr.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabCtr.ImageList = this.imageList1;
			this.tabCtr.Location = new System.Drawing.Point(0, 28);
			this.tabCtr.Name = "tabCtr";
			this.tabCtr.SelectedIndex = 0;
			this.tabCtr.ShowToolTips = true;
			this.tabCtr.Size = new System.Drawing.Size(537, 238);
			this.tabCtr.TabIndex = 1;
			this.tabCtr.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tabCtr_MouseMove);
			this.tabCtr.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabCtr_MouseDown);
			this.tabCtr.SelectedIndexChanged += new System.EventHandler(this.tabCtr_SelectedIndexChanged);
			// 
			// contextMenu_Tab
			// 
			this.contextMenu_Tab.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.barRename,
																							 this.barDel,
																							 this.barSaveAs,
																							 this.menuItem1,
																							 this.barStringEncrypt,
																							 this.barStringDecrypt,
																							 this.menuItem5,
																							 this.barLock,
																							 this.barUnLock,
																							 this.menuItem8,
																							 this.barHide});
			this.contextMenu_Tab.Popup += new System.EventHandler(this.contextMenu_Tab_Popup);
			// 
			// barRename
			// 
			this.barRename.Index = 0;
			this.barRename.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
			this.barRename.Text = "重命名";
			this.barRename.Click += new System.EventHandler(this.barRename_Click);
			// 
			// barDel
			// 
			this.barDel.Index = 1;
			this.barDel.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.barDel.Text = "删除";
			this.barDel.Click += new System.EventHandler(this.barDel_Click);
			// 
			// barSaveAs
			// 
			this.barSaveAs.Index = 2;
			this.barSaveAs.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.barSaveAs.Text = "另存为";
			this.barSaveAs.Click += new System.EventHandler(this.barSaveAs_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "-";
			// 
			// barStringEncrypt
			// 
			this.barStringEncrypt.Index = 4;
			this.barStringEncrypt.Text = "加密文本";
			this.barStringEncrypt.Click += new System.EventHandler(this.barStringEncrypt_Click);
			// 
			// barStringDecrypt
			// 
			this.barStringDecrypt.Index = 5;
			this.barStringDecrypt.Text = "解密文本";
			this.barStringDecrypt.Click += new System.EventHandler(this.barStringDecrypt_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 6;
			this.menuItem5.Text = "-";
			// 
			// barLock
			// 
			this.barLock.Index = 7;
			this.barLock.Text = "文本加锁";
			this.barLock.Click += new System.EventHandler(this.barLock_Click);
			// 
			// barUnLock
			// 
			this.barUnLock.Index = 8;
			this.barUnLock.Text = "文本解锁";
			this.barUnLock.Click += new System.EventHandler(this.barUnLock_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 9;
			this.menuItem8.Text = "-";
			// 
			// barHide
			// 
			this.barHide.Index = 10;
			this.barHide.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.barHide.Text = "隐藏";
			this.barHide.Click += new System.EventHandler(this.barHide_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// contextMenu_Edit
			// 
			this.contextMenu_Edit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.barCopy,
																							  this.barPaste,
																							  this.barCut});
			// 
			// barCopy
			// 
			this.barCopy.Index = 0;
			this.barCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.barCopy.Text = "复制";
			this.barCopy.Click += new System.EventHandler(this.barCopy_Click);
			// 
			// barPaste
			// 
			this.barPaste.Index = 1;
			this.barPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.barPaste.Text = "粘贴";
			this.barPaste.Click += new System.EventHandler(this.barPaste_Click);
			// 
			// barCut
			// 
			this.barCut.Index = 2;
			this.barCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.barCut.Text = "剪切";
			this.barCut.Click += new System.EventHandler(this.barCut_Click);
			// 
			// pic1
			// 
			this.pic1.BackColor = System.Drawing.SystemColors.Info;
			this.pic1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pic1.BackgroundImage")));
			this.pic1.Location = new System.Drawing.Point(0, 248);
			this.pic1.Name = "pic1";
			this.pic1.Size = new System.Drawing.Size(48, 64);
			this.pic1.TabIndex = 3;
			this.pic1.TabStop = false;
			this.pic1.Visible = false;
			// 
			// padmain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(537, 266);
			this.Controls.Add(this.pic1);
			this.Controls.Add(this.tabCtr);
			this.Controls.Add(this.toolBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "padmain";
			this.ShowInTaskbar = false;
			this.Text = "xPad 便签记事本";
			this.TopMost = true;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.padmain_KeyDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.padmain_Closing);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Loads notes, guarantees at least one page, selects the current box and restores the
		/// window's look from the registry.
		/// </summary>
		private void Init()
		{
			ReadInfo();
			if( pagemanager.TabCount==0 )
			{
				// With an empty or unreadable store the user still gets one blank note to type in.
				TxtAssiInfo tai = new TxtAssiInfo("");
				CreateNewPage("",tai);
			}

			getCurTxt();
			// Opened with write access; only opacity, width and height are read here, each only
			// when present.
			Microsoft.Win32.RegistryKey aKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\xxCS\\Pad\\Main",true);
			transparency = 0;
			if(aKey!=null)
			{
				if(aKey.GetValue("opacity")!=null) transparency = Convert.ToInt16(aKey.GetValue("opacity"));
				if(aKey.GetValue("width")!=null) Width = Convert.ToInt16(aKey.GetValue("width"));
				if(aKey.GetValue("height")!=null) Height = Convert.ToInt16(aKey.GetValue("height"));
				aKey.Close();
			}
			// Only 25, 50, 75 and 90 tick their own item; any other stored value ticks the opaque
			// item, yet the opacity below is still worked out from that value.
			switch(transparency)
			{
				case 25:bar25.Checked = true;
						break;
				case 50:bar50.Checked = true;
						break;
				case 75:bar75.Checked = true;
						break;
				case 90:bar90.Checked = true;
						break;
				default:bar0.Checked = true;
						break;
			}
			// Transparency is a percent, so opacity is its complement: 25 gives (100-25)/100 =
			// 0.75.
			this.Opacity = (double)(100-transparency)/100;
			// Loading text into each new box fires TextChanged, which sets isChange; it is cleared
			// here so a freshly loaded store does not count as edited.
			isChange = false;

		}


		/// <summary>
		/// Creates one page per PadInfo row. A missing file, a missing table or a malformed flag
		/// throws into the catch, which only logs; pages made from earlier rows are kept and later
		/// rows are skipped.
		/// </summary>
		private void ReadInfo()
		{
			DataSet myDataSet=new DataSet();          
			try
			{
				myDataSet.ReadXml(filename);
				DataTable myDataTable= myDataSet.Tables["PadInfo"];  
				DataRow dr;
				// This local count hides the form's count field inside the loop.
				int count = myDataTable.Rows.Count;
				for(int i=0;i<count;i++)
				{
					dr = myDataTable.Rows[i];
                    string info;
                    // Each column is optional so older stores still load: missing Info means empty
                    // text, Title the default title, Hide false, Wrap true, Encrypt and Lock
                    // false.
                    if (myDataTable.Columns.IndexOf("Info") != -1) info = dr["Info"].ToString(); else info = "";
					string title;
					if (myDataTable.Columns.IndexOf("Title") != -1) title = dr["Title"].ToString(); else title = "便签";
					bool hide;
					if (myDataTable.Columns.IndexOf("Hide") != -1) hide = bool.Parse(dr["Hide"].ToString()); else hide = false;
					bool wrap;
					if (myDataTable.Columns.IndexOf("Wrap") != -1) wrap = bool.Parse(dr["Wrap"].ToString()); else wrap = true;
					bool encrypt;
					if (myDataTable.Columns.IndexOf("Encrypt") != -1) encrypt = bool.Parse(dr["Encrypt"].ToString()); else encrypt = false;
					bool islock;
					if (myDataTable.Columns.IndexOf("Lock") != -1) islock = bool.Parse(dr["Lock"].ToString()); else islock = false;
					TxtAssiInfo tai = new TxtAssiInfo("");
					tai.title = title;
					tai.ishide = hide;
					tai.wrap = wrap;
					tai.encrypt = encrypt;
					tai.islock = islock;
					// The row's visibility goes to pagemanager through CreateNewPage; the Refresh
					// below then applies it to the tab strip.
					CreateNewPage(info,tai);
				}
				pagemanager.Refresh();
				RefreshHideList();
			}
			catch(Exception e)
			{
				Console.Out.Write(e.ToString());
			}
		}

		//保存信息
		public void Save()
		{
			// Writes every note, hidden ones included, back to the store as one PadInfo table.
			RichTextBox pad;
			DataSet myDataSet=new DataSet();          
			DataTable myDataTable=new DataTable("PadInfo");

            // Columns are named as ReadInfo and DataIn expect; WriteXml records the flags as the
            // text of the boolean values, which bool.Parse reads back.
            myDataTable.Columns.Add("Title");
            myDataTable.Columns.Add("Hide");
            myDataTable.Columns.Add("Wrap");
            myDataTable.Columns.Add("Encrypt");
            myDataTable.Columns.Add("Lock");
            myDataTable.Columns.Add("Info");
				
			// The columns are added before this check but nothing is written when nothing changed
			// and the store file exists, so it keeps its last saved content. Before the first edit
			// the store is written anyway, so backup and import have a file to read. Every edit
			// path has to set isChange for its change to be saved.
			if(!isChange && File.Exists(filename)) return;
			DataRow dr;
			RichTextBox[] pads = new RichTextBox[rtxts.Count];
			try
			{
				int i=0;
				// Rows are written in the order pagemanager returns its pages, not tab-control
				// order. Hidden pages are included because pagemanager still holds them. The array
				// is sized from rtxts, so rtxts and pagemanager must list the same pages.
				foreach(TabPage aPage in pagemanager.GetTabPages() )
				{
					pads[i] = (RichTextBox)rtxts[aPage];
					i++;
				}
				for(i=0;i<pads.Length;i++)
				{
					pad = pads[i];
					dr = myDataTable.NewRow();
					// Title and text both pass through replacetotxt so wide-character escapes are
					// stored in a form that reads back.
					dr["Title"] = replacetotxt(((TxtAssiInfo)pad.Tag).title);
					dr["Hide"] = ((TxtAssiInfo)pad.Tag).ishide;
					dr["Wrap"] = ((TxtAssiInfo)pad.Tag).wrap;
                    dr["Encrypt"]=((TxtAssiInfo)pad.Tag).encrypt;
                    dr["Lock"] = ((TxtAssiInfo)pad.Tag).islock;
					dr["Info"] = replacetotxt(pad.Rtf);
					myDataTable.Rows.Add(dr);
				}
				
				
				myDataSet.Tables.Add(myDataTable);
				// The file is replaced whole; on success the dirty flag clears, and on failure the
				// error box is shown and the flag stays set.
				myDataSet.WriteXml(filename);
                isChange = false;
			}
			catch(Exception ex)
			{
				MessageBox.Show("退出保存出错，您的信息可能会丢失\n"+ex.ToString(),"保存出错",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		//创建一标签页
		private TabPage CreateNewPage(string info,TxtAssiInfo tai)
		{
			// Builds a box and page for one note, wires its events, adds it to tabCtr and rtxts,
			// selects it and makes it curTxt. The tabPage and rtxt fields are left pointing at the
			// newest page.
			tabPage =new TabPage();
			rtxt=new RichTextBox();
			

			// A blank title becomes the default title with the current page count appended, so
			// with three pages held the new one gets the suffix 3.
			if(tai.title.Trim().Equals("")) tai.title = "便签"+pagemanager.TabCount.ToString();

			rtxt.Dock = System.Windows.Forms.DockStyle.Fill;
			rtxt.Location = new System.Drawing.Point(0, 0);
			rtxt.Name = "rtxt"+count.ToString();
			rtxt.Size = new System.Drawing.Size(458, 215);
			rtxt.TabIndex = count;
			rtxt.Tag = tai;
			rtxt.ContextMenu = contextMenu_Edit;
			rtxt.SelectionChanged += new EventHandler(rtxt_SelectionChanged);
			// Handlers are attached before the text is loaded, so loading fires TextChanged and
			// marks the store changed.
			rtxt.TextChanged+=new EventHandler(rtxt_TextChanged);
			rtxt.DragDrop += new DragEventHandler(rtxt_DragDrop);
			rtxt.DragEnter +=new DragEventHandler(rtxt_DragEnter);
			rtxt.LinkClicked +=new LinkClickedEventHandler(rtxt_LinkClicked);

			rtxt.AllowDrop = true;
			rtxt.HideSelection =false;
			// The wrap flag is per note and is also saved per note.
			rtxt.WordWrap = tai.wrap;
			

			//编辑文本内容显示
			try
			{
				// If the stored text cannot be set as RTF, the error is only logged and the page
				// opens with whatever the box holds.
				rtxt.Rtf =  replacetohtml(info);
			}
			catch(Exception e)
			{
				Console.Out.Write(e.ToString());
			}
			//TabPage
			tabPage.Name = "tabPage_Text"+count.ToString();
			tabPage.Size = new System.Drawing.Size(458, 215);
			tabPage.Text = tai.title;
			// Encrypted notes show icon 3 and locked notes icon 1; both are read-only. If both
			// flags are set, the lock icon wins because it is set last.
			if(tai.encrypt)
			{
				tabPage.ImageIndex=3;
				rtxt.ReadOnly=true;
			}
			if(tai.islock)
			{
				tabPage.ImageIndex=1;
				rtxt.ReadOnly=true;
			}
			tabPage.Controls.Add(rtxt);
			tabPage.SuspendLayout();
			tabPage.ResumeLayout(false);
			//TabCtrl
			tabCtr.Controls.Add(tabPage);
			tabCtr.SelectedTab = tabPage;

			rtxts.Add(tabPage,rtxt);
			curTxt = rtxt;
			// The page is registered with pagemanager last. pagemanager decides visibility, so a
			// page created hidden is still added to tabCtr first.
			pagemanager.Add(tabPage,tai.ishide);
			return tabPage;
		}
	
	
		private string replacetotxt(string str)
		{
			// Mono's RichTextBox writes a character above U+00FF as \' and four hex digits, which no
			// reader takes back; \uN? (N signed 16-bit) is read back.
			return System.Text.RegularExpressions.Regex.Replace(str,@"(?<!\\)\\'([0-9A-F]{4})",m => "\\u"+(short)Convert.ToInt32(m.Groups[1].Value,16)+"?");
		}

		private string replacetohtml(string str)
		{
			return str;
		}
		//初始化格式
		protected void InitFormat()
		{
			// Syncs the bold, italic and underline items with the selection, so curTxtFontStyle
			// then starts from what is on screen.
			barBold.Checked = SelectFont.Bold;
			barItalic.Checked = SelectFont.Italic;
			barUnline.Checked = SelectFont.Underline;

			HorizontalAlignment align = HorizontalAlignment.Left;
			// Mono's RichTextBox throws here for a caret on a later screen line of a wrapped first
			// paragraph; Left is taken then.
			try { align = curTxt.SelectionAlignment; } catch(NullReferenceException) {}
			switch(align)
			{
				case HorizontalAlignment.Left: 
					barLeft.Pushed = true;
					barCenter.Pushed = false;
					barRight.Pushed = false;
					break;
				case HorizontalAlignment.Center: 
					barLeft.Pushed = false;
					barCenter.Pushed = true;
					barRight.Pushed = false;
					break;
				case HorizontalAlignment.Right: 
					barLeft.Pushed = false;
					barCenter.Pushed = false;
					barRight.Pushed = true;
					break;
			
			}
			// Buttons use Pushed as their on state, so a button that no case sets keeps its old
			// state; here only the three alignments have cases.
			barBullets.Pushed = curTxt.SelectionBullet;
			
		}

		//获取当前格式
		private FontStyle curTxtFontStyle()
		{
			// Combines the three menu ticks into one style; bold and underline ticked give Bold |
			// Underline.
			FontStyle fs = FontStyle.Regular;
		
			if(barBold.Checked) fs |= FontStyle.Bold;
			if(barItalic.Checked) fs |= FontStyle.Italic;
			if(barUnline.Checked) fs |= FontStyle.Underline;
			return fs;
		}
	
		//获取当前文本对象
		private void getCurTxt()
		{
			// Nothing is done when no tab is selected, as happens while pages are cleared or
			// removed.
			if(tabCtr.SelectedTab==null) return;

			try
			{
				// Finds the box by name inside the selected page. A page missing from rtxts, or a
				// name not found (index -1), throws into the catch and curTxt keeps its old value.
				string name = ((RichTextBox)rtxts[tabCtr.SelectedTab]).Name;
				int index =ControlIndex(tabCtr.SelectedTab.Controls,name);
				curTxt=(RichTextBox)tabCtr.SelectedTab.Controls[index];
				curTxt.Focus();
			}
			catch(Exception e)
			{
				Console.Out.Write(e.ToString());
			} 
		}
		
		//获取控件位置
		private int ControlIndex(Control.ControlCollection ctrs,string name)
		{
			// Position of the first control with the given name, or -1 when there is none.
			int i = 0;
			foreach(Control ct in ctrs )
			{
				if(ct.Name.Equals(name)) return i;
				i++;
			}
			return -1;
		}

		//隐藏和显示
		private void HideShowPage(TabPage page,bool hide)
		{
			// Records the hide flag in the note's info and marks the store changed, then lets
			// pagemanager apply visibility and rebuilds the hidden list.
			SetAssiInfo(page,null,hide,null);
			pagemanager.Refresh();
			RefreshHideList();
		}

		//导入合并数据
		private bool DataIn(string newfilename)
		{
			// Merges an imported store into the current one on disk only; the caller reloads the
			// pages afterwards.
			DataSet myDataSet=new DataSet();          
			try
			{
				myDataSet.ReadXml(newfilename);
				// The imported file's table is the base and the current store's rows are appended
				// after it. The merged table then overwrites the store. If either file lacks a
				// PadInfo table, the call fails, the error is shown and false is returned, so the
				// current pages are left as they are.
				DataTable myDataTable= myDataSet.Tables["PadInfo"].Copy();

				myDataSet = new DataSet();
				myDataSet.ReadXml(filename);
				DataTable myDataTableIn= myDataSet.Tables["PadInfo"].Copy();

				DataRow dr,drin;
				foreach(DataRow row in myDataTableIn.Rows)
				{
					dr = myDataTable.NewRow();
					drin = row;
					string info;
					if(myDataTableIn.Columns.IndexOf("Info")!=-1) info  = drin["Info"].ToString(); else info="";
					string title;
					if(myDataTableIn.Columns.IndexOf("Title")!=-1) title  = drin["Title"].ToString(); else title="便签";
					bool hide;
					if(myDataTableIn.Columns.IndexOf("Hide")!=-1) hide = bool.Parse(drin["Hide"].ToString()); else hide=false;
					bool wrap;
					if(myDataTableIn.Columns.IndexOf("Wrap")!=-1) wrap = bool.Parse(drin["Wrap"].ToString()); else wrap=true;
					bool encrypt;
					if(myDataTableIn.Columns.IndexOf("Encrypt")!=-1) encrypt = bool.Parse(drin["Encrypt"].ToString()); else encrypt=false;
					bool islock;
					if(myDataTableIn.Columns.IndexOf("Lock")!=-1) islock = bool.Parse(drin["Lock"].ToString()); else islock=false;

					// Info, Title, Hide and Wrap are set unconditionally, so an imported table
					// without one of these columns fails here and the import as a whole is
					// refused.
					dr["Info"] = info;
					dr["Title"] = title;
					dr["Hide"] = hide;
					dr["Wrap"] = wrap;
					// Encrypt and Lock are copied only when the imported table has those columns;
					// otherwise the flags are dropped from the merged rows.
					if(myDataTable.Columns.IndexOf("Encrypt")!=-1) dr["Encrypt"] = encrypt;
					if(myDataTable.Columns.IndexOf("Lock")!=-1) dr["Lock"] = islock;
					myDataTable.Rows.Add(dr);
				}
			
				myDataSet = new DataSet();
				myDataSet.Tables.Add(myDataTable);
				// With two imported rows and three current rows, the store now holds five,
				// imported first.
				myDataSet.WriteXml(filename);
				return true;
			}
			catch(Exception e)
			{
				MessageBox.Show("导入出错！\n-----------------------\n"+e.ToString(),"错误");
				return false;
			}
		}

		//另存为
		private void SaveAs()
		{
			// Exports the current note; the choice of filter, not the typed extension, decides the
			// format.
			SaveFileDialog dlg=new SaveFileDialog();
			dlg.Filter="文本文件 (*.txt)|*.txt|Rtf文件 (*.rtf)|*.rtf";
			dlg.Title="另存为";
			try
			{
				// Filter 2 writes the RTF as the default encoding of File.WriteAllText after
				// escape conversion; filter 1 writes plain text in GB2312.
				if(dlg.ShowDialog() == DialogResult.OK )				
					if (dlg.FilterIndex==2)
						File.WriteAllText(dlg.FileName,replacetotxt(curTxt.Rtf));
					else
						File.WriteAllText(dlg.FileName,curTxt.Text,Encoding.GetEncoding("gb2312"));
			}
			catch(Exception e)
			{
				MessageBox.Show("保存出错！\n-----------------------\n"+e.ToString(),"错误");
			}
		}
		//打开
		private void Open()
		{
			// Opens a file into a new note titled after the file.
			OpenFileDialog dlg=new OpenFileDialog();
			dlg.Filter="文本文件 (*.txt)|*.txt|Rtf文件 (*.rtf)|*.rtf|所有文件 (*.*)|*.*";
			dlg.Title="打开";
			try
			{
				if(dlg.ShowDialog() == DialogResult.OK )	
				{
					string titlestr = dlg.FileName;
					// The title is the text after the last backslash; a path with no backslash
					// keeps its full text.
					titlestr = titlestr.Substring(titlestr.LastIndexOf("\\")+1);
					TxtAssiInfo tai = new TxtAssiInfo("");
					tai.title = titlestr;
					// The page is created first so curTxt points at the new box before the file is
					// loaded into it.
					CreateNewPage("",tai);
					
					// Filter 2 loads RTF; the text and all-files filters go through ReadTxtFile.
					if (dlg.FilterIndex==2)
						curTxt.LoadFile(dlg.FileName,RichTextBoxStreamType.RichText);
					else
						curTxt.Text = ReadTxtFile(dlg.FileName);
				}
				// Set whether or not a file was chosen, since this runs after the dialog in either
				// case.
				isChange = true;
			}
			catch(Exception e)
			{
				MessageBox.Show("打开出错！\n-----------------------\n"+e.ToString(),"错误");
			}
		}
		/// <summary>
		/// Reads a text file line by line in the encoding TxtFileEncoding returns, with GB2312
		/// passed as the default.
		/// </summary>
		private string ReadTxtFile(string path)
		{
			string str="";
			Encoding encode= TxtFileEncoding.GetEncoding(path,Encoding.GetEncoding( "gb2312") );
			StreamReader sr=new StreamReader(path,encode); 
			string ss=sr.ReadLine();
			while(ss!=null)
			{
				// Every line is ended with a newline, so line breaks become \n and a last line
				// without one gains one: a\r\nb becomes a\nb\n.
				str += ss+"\n";
				ss = sr.ReadLine();
			}

			sr.Close();	
			return str;
		}

		//粘贴初始化
		private void InitPaste()
		{
			// Paste is enabled when text can be pasted (Mono has no format 0).
			barPaste.Enabled= curTxt.CanPaste(DataFormats.GetFormat(DataFormats.Text));
		}

		//刷新隐藏列表
		private void RefreshHideList()
		{
			// Rebuilds the list drop-down from scratch: a show-all item, then one item per hidden
			// page.
			contextMenu_List.MenuItems.Clear();

			MenuItem aMenu=new MenuItem();
			aMenu.Text = "全部显示";
			aMenu.Click+=new EventHandler(this.barList_Click);
			contextMenu_List.MenuItems.Add(aMenu);

			// The separator appears only when some page is hidden; with none, show-all stays but
			// is disabled.
			if(pagemanager.HideCount>0)
			{
				aMenu=new MenuItem();
				aMenu.Text = "-";
				contextMenu_List.MenuItems.Add(aMenu);
			}
			else
			{
				aMenu.Enabled =false;
			}

			// The counter runs over all pages, shown and hidden, so it matches pagemanager's page
			// index.
			int i=0;
			foreach(TabPage aPage in pagemanager.GetTabPages() )
			{
				if(pagemanager.GetHideAttr(aPage.Tag))
				{
					aMenu=new MenuItem();
					// The label starts with that index and a space; barList_Click parses the
					// number back out. Pages 0 shown, 1 and 2 hidden give items starting with 1
					// and 2.
					aMenu.Text = i.ToString()+" "+aPage.Text;
					aMenu.Click+=new EventHandler(this.barList_Click);
					contextMenu_List.MenuItems.Add(aMenu);
				}
				i++;
			}
		}
		
		//获取TabCtrl下标值
		private int GetTabCtrIndex(int index)
		{
			// Each tab's Tag holds its pagemanager index as text. If no tab matches, 0 is returned,
			// so the first tab gets selected.
			for( int i=0;i<tabCtr.TabPages.Count;i++ )
				if( int.Parse(tabCtr.TabPages[i].Tag.ToString())==index  ) return i;
			return 0;

		}

		//修改文本信息
		private void SetAssiInfo(TabPage page,string title,object hide,object wrap)
		{
			// The stopwatch page has no entry in rtxts, so it is skipped.
			if(page.Name=="tabPage_Second") return;
			TxtAssiInfo tai = (TxtAssiInfo)((RichTextBox)rtxts[page]).Tag;
			// Null arguments leave a field as it is; hide and wrap are boxed bools so that null
			// can mean unchanged.
			if(title!=null) tai.title = title;
			if(hide!=null) tai.ishide =(bool) hide;
			if(wrap!=null) tai.wrap = (bool)wrap;
			((RichTextBox)rtxts[page]).Tag = tai;
			isChange = true;
		}
			
		#region ToolBar的事件处理代码

		/// <summary>
		/// Dispatches on the button's Tag text. Drop-down buttons without a case here, such as
		/// import/export, tools, transparency, list and about, only act through their menus.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{

			switch(e.Button.Tag.ToString())
			{
				case "barOpen": 
					this.Open();
					break;
				case "barNew":
					TxtAssiInfo tai = new TxtAssiInfo("");
					CreateNewPage("",tai);
					isChange = true;
					break;
				case "barLeft":
					barLeft.Pushed = true;
					barCenter.Pushed = false;
					barRight.Pushed = false;
					curTxt.SelectionAlignment=HorizontalAlignment.Left;
					isChange = true;
					break;
				case "barCenter":
					barLeft.Pushed = false;
					barCenter.Pushed = true;
					barRight.Pushed = false;
					curTxt.SelectionAlignment=HorizontalAlignment.Center;
					isChange = true;
					break;
				case "barRight":
					barLeft.Pushed = false;
					barCenter.Pushed = false;
					barRight.Pushed = true;
					curTxt.SelectionAlignment=HorizontalAlignment.Right;
					isChange = true;
					break;
				case "barWrap":
					// A pushed wrap button means wrapping is off, which is why the tab handler
					// sets Pushed to the inverse of WordWrap.
					barWrap.Pushed=!barWrap.Pushed;
					if(barWrap.Pushed) 
						curTxt.WordWrap=false ;
					else
						curTxt.WordWrap=true ;
					SetAssiInfo(tabCtr.SelectedTab,null,null,curTxt.WordWrap);
					break;
				case "barFontStyle":
					barFont_Click(null,null);
					break;
				case "barBullets":
					barBullets.Pushed =!barBullets.Pushed;
					curTxt.SelectionBullet = barBullets.Pushed ;
					isChange = true;
					break;
				// Clicking the button face reapplies the last chosen colour; the arrow opens the
				// picker.
				case "barColor":
					curTxt.SelectionColor = curColor;
					isChange = true;
					break;
			}
		}

		

		/// <summary>
		/// Saves first, so the store is current and exists, then copies it, overwriting any
		/// existing target.
		/// </summary>
		private void barOut_Click(object sender, System.EventArgs e)
		{
			Save();
			SaveFileDialog dlg=new SaveFileDialog();
			dlg.Filter="xml文件 (*.xml)|*.xml";
			dlg.Title="导出";
			if(dlg.ShowDialog() == DialogResult.OK )				
				File.Copy(filename,dlg.FileName,true);
		}

		private void barIn_Click(object sender, System.EventArgs e)
		{
			// The merge rereads the store file, so notes typed since the last save are saved first.
			Save();
			OpenFileDialog dlg=new OpenFileDialog();
			dlg.Filter="xml文件 (*.xml)|*.xml";
			dlg.Title="导入";
			if(dlg.ShowDialog() == DialogResult.OK  && DataIn(dlg.FileName))				
			{
				// After a successful merge all pages are dropped from the control, rtxts and
				// pagemanager together and rebuilt from the merged store.
				tabCtr.SelectedIndex = -1;
				tabCtr.TabPages.Clear();
				rtxts.Clear();
				pagemanager.Clear();
				ReadInfo();
			}
		}

		/// <summary>
		/// Toggles the clicked style item, then applies the resulting style set to the whole
		/// selection.
		/// </summary>
		private void barFontStyle_Click(object sender, System.EventArgs e)
		{
			MenuItem mi = (MenuItem) sender;
			mi.Checked=!mi.Checked;
			// Family and size come from SelectFont, the first selected character's font or the box
			// font, so a mixed selection is made uniform in them.
			curTxt.SelectionFont = new Font(SelectFont.FontFamily.Name,SelectFont.Size,curTxtFontStyle());
			isChange = true;
		}

		/// <summary>
		/// Font dialog seeded with the selection's font and colour; both are applied only on OK.
		/// </summary>
		private void barFont_Click(object sender, System.EventArgs e)
		{
			FontDialog dlg = new FontDialog();
			dlg.Font = (Font)SelectFont.Clone();
			dlg.ShowColor = true;
			dlg.Color = curTxt.SelectionColor;
			if(dlg.ShowDialog() == DialogResult.OK )				
			{
				curTxt.SelectionFont=(Font)dlg.Font.Clone();
				curTxt.SelectionColor = dlg.Color;
				isChange = true;
			}
		}

		/// <summary>
		/// Opening the colour drop-down shows the picker at once. Its colour is applied whatever
		/// button closes it, so cancelling the first time, with the stored colour still black,
		/// applies the gray start value.
		/// </summary>
		private void contextMenu_Color_Popup(object sender, System.EventArgs e)
		{
			ColorDialog dlg = new ColorDialog();
			dlg.AllowFullOpen= true;
			dlg.FullOpen=true;
			// Black is replaced as the start value so the picker opens away from the default text
			// colour.
			if( curColor ==Color.Black )  
				dlg.Color=Color.FromArgb(128,128,128);
			else
				dlg.Color=curColor ;
			dlg.ShowDialog();
			curTxt.SelectionColor = dlg.Color;
			curColor = dlg.Color ;
			isChange = true;

			// Paints an 8 by 8 swatch at (7,7) on the button's current image and adds the result
			// as a new image.
			int i = barColor.ImageIndex ;
			Bitmap bitmap=(Bitmap)imageList.Images[i];
			Graphics g=Graphics.FromImage(bitmap);
			Rectangle ret = new Rectangle(7,7,8,8);
			using(SolidBrush brush = new SolidBrush(dlg.Color)) g.FillRectangle(brush,ret );
			g.Dispose();
			

			// When the button already uses the last image, an earlier swatch, that image is
			// removed first so repeated picks do not grow the list.
			if(i==imageList.Images.Count-1) imageList.Images.RemoveAt(i);
			imageList.Images.Add(bitmap);			
			barColor.ImageIndex=imageList.Images.Count-1;
			// Toggling visibility makes the toolbar redraw the button with its new image.
			barColor.Visible= false;
			barColor.Visible = true;
			
		}


		

		/// <summary>
		/// Only one of find and replace is open at once; each new dialog gets the current box and
		/// this window's bounds and is owned by this window.
		/// </summary>
		private void barTool_Find_Click(object sender, System.EventArgs e)
		{
			if(dlgReplace!=null)
				dlgReplace.Close();
			if(dlgFind!=null)
				dlgFind.Close();

			dlgFind = new  find(curTxt ,( this.Bounds));
			this.AddOwnedForm (dlgFind);
			dlgFind.Show();

		}

		private void barTool_Replace_Click(object sender, System.EventArgs e)
		{
			if(dlgReplace!=null)
				dlgReplace.Close();
			if(dlgFind!=null)
				dlgFind.Close();

			dlgReplace = new replace(curTxt,( this.Bounds));
			this.AddOwnedForm (dlgReplace);
			dlgReplace.Show();
		}

		/// <summary>
		/// Any earlier format dialog is closed before a new one opens for the current box.
		/// </summary>
		private void barTool_Format_Click(object sender, System.EventArgs e)
		{
			if(dlgFormat!=null)
				dlgFormat.Close();
			dlgFormat = new format(curTxt);
			this.AddOwnedForm (dlgFormat);
			dlgFormat.Show();
		}

		/// <summary>
		/// Evaluates the selected text with XxUtil.CaluFun and shows the expression with its
		/// result.
		/// </summary>
		private void barTool_Calu_Click(object sender, System.EventArgs e)
		{
			string txtstr = curTxt.SelectedText ;
			string restr="";
			// A blank selection does nothing.
			if(txtstr.Trim().Equals(""))return;
			try
			{
				// A failed evaluation, or any error showing the result, lands in the catch and
				// shows the bad-expression message.
				restr = Convert.ToString (XxUtil.CaluFun(txtstr));
				caluval dlg = new caluval( txtstr,restr );
				dlg.ShowDialog();
			}
			catch
			{
				MessageBox.Show ("错误的计算表达式","计算器",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// Clears the key, lets the key dialog collect the key and paths, and encrypts only when
		/// EncryptStatus is true.
		/// </summary>
		private void barFileEncrypt_Click(object sender, System.EventArgs e)
		{
			EncryptKey = "";
			EncryptKey key=new EncryptKey(this,"file","Encrypt");
			key.ShowDialog();
			if(!EncryptStatus) return;
			Encrypt enc=new Encrypt(EncryptKey); 
			//加密文件
			try
			{
				// A missing input file gets its own message; any other failure shows the key
				// message.
				enc.FileEncrypt(EncryptInFile,EncryptOutFile);
			}
			catch(FileNotFoundException )
			{
				MessageBox.Show("没有找到指定的文件！","错误",MessageBoxButtons.OK,MessageBoxIcon.Error); 
			}
			catch
			{
				MessageBox.Show("密钥错误，不能解密！","错误",MessageBoxButtons.OK,MessageBoxIcon.Error); 
			}
		}

		/// <summary>
		/// Mirrors file encryption with FileDecrypt and the same error handling.
		/// </summary>
		private void barFileDecrypt_Click(object sender, System.EventArgs e)
		{
			EncryptKey = "";
			EncryptKey key=new EncryptKey(this,"file","Decrypt");
			key.ShowDialog();
			if(!EncryptStatus) return;
			Encrypt enc=new Encrypt(EncryptKey); 
			//解密文件
			try
			{
				enc.FileDecrypt(EncryptInFile,EncryptOutFile);
			}
			catch(FileNotFoundException )
			{
				MessageBox.Show("没有找到指定的文件！","错误",MessageBoxButtons.OK,MessageBoxIcon.Error); 
			}
			catch
			{
				MessageBox.Show("密钥错误，不能解密！","错误",MessageBoxButtons.OK,MessageBoxIcon.Error); 
			}
		}

		/// <summary>
		/// Adds a stopwatch tab. It is not put into rtxts or pagemanager, so it is never saved, and
		/// other handlers recognise it only by its name.
		/// </summary>
		private void barSecond_Click(object sender, System.EventArgs e)
		{
			SecondForm frm=new SecondForm();
			Panel panelsec = frm.InitForm();
			panelsec.Location=new Point(10,10);

			// The background image comes from the resource set named here in the executing
			// assembly.
			ResourceManager resources = new ResourceManager("jaltevio.page.xpadmain", Assembly.GetExecutingAssembly());
			Panel panelback=new Panel();
			panelback.BorderStyle= BorderStyle.FixedSingle;
			panelback.Dock = DockStyle.Fill;
			panelback.Location =new Point(0,0);
			panelback.Name ="panelback" ;
			panelback.Size= new Size(246,99);
			panelback.BackgroundImage=(Image)resources.GetObject("second_bg1");
			panelback.Controls.Add(panelsec );

			tabPage=new TabPage();
			// This name is checked by SetAssiInfo, barDel_Click and the tab-selection handler.
			tabPage.Name = "tabPage_Second";
			tabPage.Size = new System.Drawing.Size(458, 215);
			tabPage.Text = "秒表";
			tabPage.SuspendLayout();
			tabPage.ResumeLayout(false);
			tabPage.Controls.Add(panelback);
			tabCtr.TabPages.Add(tabPage);
			tabCtr.SelectedTab = tabPage;
		
		}


		/// <summary>
		/// Matches the clicked item's text to a percent and ticks only that item; any unmatched
		/// text counts as opaque.
		/// </summary>
		private void barTm_Click(object sender, System.EventArgs e)
		{
			int percent;
			MenuItem item=(MenuItem)sender;
			switch(item.Text)
			{
				case "透明度 90%":percent = 90;
					bar90.Checked=true;
					bar75.Checked=false;
					bar50.Checked=false;
					bar25.Checked=false;
					bar0.Checked=false;
					break;
				case "透明度 75%" : percent = 75;
					bar90.Checked=false;
					bar75.Checked=true;
					bar50.Checked=false;
					bar25.Checked=false;
					bar0.Checked=false;
					break;
				case "透明度 50%" : percent = 50;
					bar90.Checked=false;
					bar75.Checked=false;
					bar50.Checked=true;
					bar25.Checked=false;
					bar0.Checked=false;
					break;
				case "透明度 25%" : percent = 25;
					bar90.Checked=false;
					bar75.Checked=false;
					bar50.Checked=false;
					bar25.Checked=true;
					bar0.Checked=false;
					break;
				default: percent = 0;
					bar90.Checked=false;
					bar75.Checked=false;
					bar50.Checked=false;
					bar25.Checked=false;
					bar0.Checked=true;
					break;
			}
			item.Checked =true;
			FrmTransparency = percent;
			// 75 percent transparency gives opacity 0.25.
			this.Opacity = (double)(100-percent)/100;

		}

		/// <summary>
		/// Shows every hidden page, or just the one whose index heads the clicked item's label.
		/// </summary>
		private void barList_Click(object sender, System.EventArgs e)
		{
			TxtAssiInfo aTxtAssiInfo;
			MenuItem aMenu=(MenuItem)sender;
			// Show-all clears the hide flag both in pagemanager and in each note's info, then
			// refreshes once.
			if( aMenu.Text.IndexOf("全部显示")!=-1)
			{
				foreach(TabPage aPage in pagemanager.GetTabPages())
				{
					if(pagemanager.GetHideAttr(aPage.Tag))
					{
						pagemanager.SetHide(aPage.Tag,false);
						aTxtAssiInfo = (TxtAssiInfo)((RichTextBox)rtxts[aPage]).Tag;
						aTxtAssiInfo.ishide = false;
						((RichTextBox)rtxts[aPage]).Tag = aTxtAssiInfo;
					}
				}
				pagemanager.Refresh();
				RefreshHideList();
			}
			else
			{
				// Reads the index before the first space, so a label starting with 2 followed by a
				// title with spaces gives 2.
				int n= int.Parse( aMenu.Text.Substring(0,aMenu.Text.IndexOf(" ")) );
				contextMenu_List.MenuItems.Remove(aMenu);
				// The hide flag is cleared in pagemanager here and again on the note's info by
				// HideShowPage, so the tab strip and the saved Hide column stay in step.
				pagemanager.SetHide(n,false);
				HideShowPage(pagemanager.GetTabPage(n),false);
				tabCtr.SelectedIndex = GetTabCtrIndex(n);
			}
			isChange = true;
		}

		private void bar_About_Click(object sender, System.EventArgs e)
		{
			about frm = new about();
			frm.ShowDialog();
		}

		/// <summary>
		/// Starts Update.exe from the current working directory; if it cannot start, an error box
		/// is shown.
		/// </summary>
		private void bar_Update_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.ProcessStartInfo startinfo=new System.Diagnostics.ProcessStartInfo();
			startinfo.FileName="Update.exe";
			startinfo.Arguments="";
			startinfo.WorkingDirectory=Directory.GetCurrentDirectory();
			try
			{
				System.Diagnostics.Process.Start(startinfo);
			}
			catch
			{
				MessageBox.Show("系统找不到指定的程序文件Update.exe","错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// Seeds newName with the tab text, shows the rename dialog modally and applies newName
		/// after it closes.
		/// </summary>
		private void barRename_Click(object sender, System.EventArgs e)
		{
			newName = tabCtr.SelectedTab.Text ;
			rename re=new rename();                    
			re.ShowDialog();
			tabCtr.SelectedTab.Text = newName ;
			SetAssiInfo( tabCtr.SelectedTab ,newName,null,null);
			// pagemanager keeps its own record keyed by the page's Tag, so it is given the renamed
			// page as well.
			pagemanager.SetPage (tabCtr.SelectedTab.Tag ,tabCtr.SelectedTab);
			isChange = true;
		}

		private void barDel_Click(object sender, System.EventArgs e)
		{
			// The index is kept so a neighbouring tab can be selected after the delete.
			int i = tabCtr.SelectedIndex ;
			TabPage aTp = tabCtr.SelectedTab ;
			// The stopwatch tab is not in rtxts or pagemanager, so it is only removed from the tab
			// control.
			if( tabCtr.SelectedTab.Name == "tabPage_Second" )
			{
				tabCtr.TabPages.Remove(aTp);
				return;
			}
			TxtAssiInfo tai=((TxtAssiInfo)curTxt.Tag);
			DialogResult isok=DialogResult.Yes;
			// Locked and encrypted notes ask for confirmation defaulting to No; if both flags are
			// set, the second answer decides.
			if(tai.islock) 
				isok=MessageBox.Show("当前便签是只读文本,确定要删除?","删除信息",MessageBoxButtons.YesNo,MessageBoxIcon.Question ,MessageBoxDefaultButton.Button2);
			if(tai.encrypt)
				isok=MessageBox.Show("当前便签是加密文本,确定要删除?","删除信息",MessageBoxButtons.YesNo,MessageBoxIcon.Question ,MessageBoxDefaultButton.Button2);
			if(isok==DialogResult.No ) {tabCtr.SelectedIndex =i; return;};

			rtxts.Remove(aTp);
			// Nothing is selected while the page goes: Mono fails to remove the selected last page.
			tabCtr.SelectedIndex = -1;
			tabCtr.TabPages.Remove(aTp);
			pagemanager.RemoveAt( aTp.Tag );
			// The hidden list names pages by their index, which RemoveAt has just renumbered.
			RefreshHideList();
			// If no shown page is left, a blank note is created so the window is never empty.
			if(pagemanager.ShowCount==0 )
			{
				TxtAssiInfo tt =new TxtAssiInfo("");
				CreateNewPage("",tt);
			}
			else
			{
				// Selects the tab before the deleted one, or the first tab when the first was
				// deleted: deleting index 2 selects 1.
				if(i==0)
					tabCtr.SelectedIndex = 0;
				else
					tabCtr.SelectedIndex = i-1;
			}
			isChange = true;
		}

		private void barSaveAs_Click(object sender, System.EventArgs e)
		{
			this.SaveAs();
		}

		/// <summary>
		/// Hides the selected page, then selects a neighbour or creates a blank note if none is
		/// left shown.
		/// </summary>
		private void barHide_Click(object sender, System.EventArgs e)
		{
			int i = tabCtr.SelectedIndex ;
			TabPage aTp = tabCtr.SelectedTab ;
			// The flag is set in pagemanager here and on the note's info by HideShowPage.
			pagemanager.SetHide( aTp.Tag,true );
			HideShowPage(aTp,true);
			if(pagemanager.ShowCount==0 )
			{
				TxtAssiInfo tt =new TxtAssiInfo("");
				CreateNewPage("",tt);
			}
			else
			{
				if(i==0)
					tabCtr.SelectedIndex = 0;
				else
					tabCtr.SelectedIndex = i-1;
			}
			isChange = true;
		}

		/// <summary>
		/// Replaces the note's RTF with its ciphertext as plain text and marks it encrypted and
		/// read-only.
		/// </summary>
		private void barStringEncrypt_Click(object sender, System.EventArgs e)
		{
			EncryptKey = "";
			EncryptKey key=new EncryptKey( this,"str","Encrypt" );
			key.ShowDialog();
			if(!EncryptStatus) return;
			Encrypt enc=new Encrypt(EncryptKey); 
			//加密文本
			string textstr = replacetotxt(curTxt.Rtf);
			// The RTF has already been taken through replacetotxt, so clearing the box does not
			// lose it before encryption.
			curTxt.Clear();
			curTxt.Text = enc.StringEncrypt(textstr);
			TxtAssiInfo tai = (TxtAssiInfo)curTxt.Tag;
			tai.encrypt = true;
			// Encryption clears the lock flag, and both lock items are disabled while the note is
			// encrypted.
			tai.islock = false;
			curTxt.Tag = tai;
			curTxt.ReadOnly = true;

			tabCtr.SelectedTab.ImageIndex=3;


			barLock.Enabled = false;
			barUnLock.Enabled = false;
			isChange = true;
		}

		private void barStringDecrypt_Click(object sender, System.EventArgs e)
		{
			EncryptKey = "";
			EncryptKey key=new EncryptKey( this,"str","Decrypt" );
			key.ShowDialog();
			if(!EncryptStatus) return;
			Encrypt enc=new Encrypt(EncryptKey); 
			//解密文本
			string textstr = curTxt.Text;
			try
			{
				// If the key is wrong, StringDecrypt returns no RTF ("error:..." or garbage), and this
				// throws before any flag changes, so the note stays encrypted and read-only.
				string rtf=enc.StringDecrypt(textstr);
				if(!rtf.StartsWith("{\\rtf")) throw new ArgumentException(rtf);
				curTxt.Rtf=rtf;

				TxtAssiInfo tai = (TxtAssiInfo)curTxt.Tag;
				tai.encrypt = false;
				curTxt.Tag = tai;
				curTxt.ReadOnly = false;

				tabCtr.SelectedTab.ImageIndex=-1;

			
				barLock.Enabled = true;
				barUnLock.Enabled = false;
				isChange = true;
			}
			catch
			{
				MessageBox.Show("密钥错误，不能解密！","错误",MessageBoxButtons.OK,MessageBoxIcon.Error); 
			}

		}

		/// <summary>
		/// Locks the note: read-only, icon 1, and only unlock enabled.
		/// </summary>
		private void barLock_Click(object sender, System.EventArgs e)
		{
			TxtAssiInfo tai = (TxtAssiInfo)curTxt.Tag;
			tai.islock = true;
			curTxt.Tag = tai;
			curTxt.ReadOnly = true;
			tabCtr.SelectedTab.ImageIndex=1;
			barLock.Enabled = false;
			barUnLock.Enabled = true;
			isChange = true;

		}

		/// <summary>
		/// Unlocks the note and removes its tab icon.
		/// </summary>
		private void barUnLock_Click(object sender, System.EventArgs e)
		{
			TxtAssiInfo tai = (TxtAssiInfo)curTxt.Tag;
			tai.islock = false;
			curTxt.Tag = tai;
			curTxt.ReadOnly = false;
			tabCtr.SelectedTab.ImageIndex=-1;
			barLock.Enabled = true;
			barUnLock.Enabled = false;
			isChange = true;

		}

		
		/// <summary>
		/// Refreshes the paste item after copy, since the clipboard now holds text.
		/// </summary>
		private void barCopy_Click(object sender, System.EventArgs e)
		{
			curTxt.Copy();
			this.InitPaste();
		}

		private void barPaste_Click(object sender, System.EventArgs e)
		{
			curTxt.Paste();
		}

		/// <summary>
		/// Same as copy: the clipboard now holds the cut text.
		/// </summary>
		private void barCut_Click(object sender, System.EventArgs e)
		{
			curTxt.Cut();
			InitPaste();		}

		/// <summary>
		/// Runs on each caret or selection move, keeping the format buttons in step with the text.
		/// </summary>
		private void rtxt_SelectionChanged(object sender, System.EventArgs e)
		{
			InitFormat();
			// Copy and cut are enabled only when at least one character is selected.
			bool hasSelection = curTxt.SelectionLength > 0 ;
			barCopy.Enabled = hasSelection;
			barCut.Enabled = hasSelection;
		}

		/// <summary>
		/// Any text change, including loading and programmatic changes, marks the store changed.
		/// </summary>
		private void rtxt_TextChanged(object sender, System.EventArgs e)
		{
			isChange = true;
		}

		/// <summary>
		/// Closing is cancelled: the window hides and the store is saved, so the form and its notes
		/// stay in memory.
		/// </summary>
		private void padmain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			this.Hide();
			this.Save();
		}

		/// <summary>
		/// KeyPreview is set, so these keys reach the form before the focused box.
		/// </summary>
		private void padmain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Alt+1 toggles a compact mode without toolbar or border.
			if(e.Alt && e.KeyCode==Keys.D1)
			{
				if(toolBar.Visible)
				{
					toolBar.Visible = false;
					this.FormBorderStyle = FormBorderStyle.None;
				}
				else
				{
					toolBar.Visible = true;
					this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				}
			}

			// Escape hides without saving; saving happens on close.
			if(e.KeyCode==Keys.Escape )
				this.Hide();

			if(e.Control && e.KeyCode==Keys.O)
				this.Open();

			// Ctrl+N adds a blank note and marks the store changed, as the toolbar's new button
			// does.
			if(e.Control && e.KeyCode==Keys.N)
			{
				TxtAssiInfo tai = new TxtAssiInfo("");
				CreateNewPage("",tai);
				isChange = true;
			}

			if(e.Control && e.KeyCode==Keys.F)
				barTool_Find_Click( null,null); 

			if(e.Control && e.KeyCode==Keys.H)
				barTool_Replace_Click( null,null); 

			if(e.Control && e.Shift && e.KeyCode==Keys.C)
				barTool_Calu_Click( null,null); 

		}

		/// <summary>
		/// Dragging with the left button on the tab strip moves the window so the press point stays
		/// under the cursor.
		/// </summary>
		private void tabCtr_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				int offsetTop,offsetLeft;
				if(toolBar.Visible)
				{
					// With the toolbar shown, the border, the caption height and a fixed 20 are
					// taken off; in compact mode there is no border or caption.
					offsetTop = SystemInformation.FrameBorderSize.Height + SystemInformation.CaptionHeight + 20;
					offsetLeft = SystemInformation.FrameBorderSize.Width ;
				}
				else
				{
					offsetTop = 0;
					offsetLeft = 0;
				}
				// Compact mode, cursor at (500,300) and press point (40,10) put the window at left
				// 460, top 290.
				this.Left = Cursor.Position.X - mousePosition.X - offsetLeft ;
				this.Top = Cursor.Position.Y - mousePosition.Y - offsetTop;
			}


		}

		/// <summary>
		/// Stored in tab-control coordinates for the drag in tabCtr_MouseMove.
		/// </summary>
		private void tabCtr_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mousePosition = new Point(e.X,e.Y);
		}

		/// <summary>
		/// Keeps curTxt, the format buttons and the tab menu in step with the newly selected tab.
		/// </summary>
		private void tabCtr_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(tabCtr.SelectedTab == null ) return;
			// On the stopwatch tab only delete stays in the tab menu; other tabs show and enable
			// every item.
			if(tabCtr.SelectedTab.Name == "tabPage_Second")
			{
				foreach(MenuItem mu in contextMenu_Tab.MenuItems)
				{
					if(mu.Text !="删除") 
					{
						mu.Visible=false;
						mu.Enabled=false;
					}
				}
			}
			else
			{
				foreach(MenuItem mu in contextMenu_Tab.MenuItems)
				{
					mu.Visible=true;
					mu.Enabled=true;
				}
				getCurTxt();
				this.InitFormat();
				barWrap.Pushed = !curTxt.WordWrap ;
				TxtAssiInfo aInfo = (TxtAssiInfo)curTxt.Tag;
				bool ispsw = aInfo.encrypt ;

				// Locked notes only allow unlock; encrypted ones allow neither lock nor unlock;
				// plain notes allow lock.
				if(aInfo.islock)
				{
					barLock.Enabled=false;
					barUnLock.Enabled=true;
				}
				else if(ispsw)
				{
					barStringEncrypt.Enabled=true;
					barStringDecrypt.Enabled=true;
					barLock.Enabled=false;
					barUnLock.Enabled=false;
				}
				else
				{
					barStringEncrypt.Enabled=true;
					barStringDecrypt.Enabled=true;
					barLock.Enabled=true;
					barUnLock.Enabled=false;
				}
			}

		}

		/// <summary>
		/// Only file drops are accepted, shown as a link effect.
		/// </summary>
		private void rtxt_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Link ;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Each dropped file opens in its own new note titled after the file.
		/// </summary>
		private void rtxt_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// With FileDrop present, as DragEnter required, this is an array of paths.
			String[] files = (String[])e.Data.GetData(DataFormats.FileDrop, true);

			foreach ( string file in files )
			{
				TxtAssiInfo tai = new TxtAssiInfo("");
				// The title is the text after the last backslash, as in Open.
				string titlestr = file.Substring(file.LastIndexOf("\\")+1);
				tai.title = titlestr;
				CreateNewPage("",tai);
				// A file counts as RTF when its extension is ".rtf", in any case. Other files are
				// read as text.
				if(file!="")
					if(Path.GetExtension(file).ToLower()==".rtf")
						curTxt.LoadFile(file,RichTextBoxStreamType.RichText);
					else
						curTxt.Text = ReadTxtFile(file);
			}

		}

		/// <summary>
		/// Opens a clicked link only when GetLinkUri accepts it.
		/// </summary>
		private void rtxt_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			Uri uri = GetLinkUri(e.LinkText);
			if(uri==null) return;
			// Only URIs that passed GetLinkUri reach the shell. Mono 6.8 cannot start a URL, so
			// the desktop's opener is started with it then.
			try { System.Diagnostics.Process.Start(uri.AbsoluteUri); }
			catch(System.ComponentModel.Win32Exception) { System.Diagnostics.Process.Start("xdg-open",uri.AbsoluteUri); }
		}

		//只打开网页和邮件链接
		private Uri GetLinkUri(string link)
		{
			// Blank links are refused.
			if(link==null || link.Trim()=="") return null;
			Uri uri;
			if(!Uri.TryCreate(link.Trim(),UriKind.Absolute,out uri)
				&& !Uri.TryCreate("http://"+link.Trim(),UriKind.Absolute,out uri))
				return null;
			// Only web, FTP and mail links are returned; file and every other scheme give null.
			if(uri.Scheme==Uri.UriSchemeHttp || uri.Scheme==Uri.UriSchemeHttps
				|| uri.Scheme==Uri.UriSchemeFtp || uri.Scheme==Uri.UriSchemeMailto)
				return uri;
			return null;
		}
		#endregion

		/// <summary>
		/// Ticks the hide item to match the current note's hide flag as the tab menu opens.
		/// </summary>
		private void contextMenu_Tab_Popup(object sender, System.EventArgs e)
		{
			barHide.Checked = ((TxtAssiInfo)curTxt.Tag ).ishide ;
		}


	}
}
