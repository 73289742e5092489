/*
 * Keeps every note page, with a hidden flag, in two parallel lists and syncs the TabControl to
 * show only the visible ones. Each page's Tag holds its list index as text, and methods that take
 * a tag parse it back, so Add and RemoveAt set Tags to keep that link. Refresh must be called
 * after any flag or list change for the control to reflect it.
 */
using System.Collections;
using System.Windows.Forms;

namespace jaltevio.page
{
	/// <summary>
	/// 管理全部便签页（包括隐藏的），每页的 Tag 保存其下标文本
	/// </summary>
	public class TabPageManager
	{
		private TabControl tabCtr;
		private ArrayList pages = new ArrayList();
		private ArrayList hides = new ArrayList();

		public TabPageManager(TabControl tabCtr)
		{
			this.tabCtr = tabCtr;
		}

		public int TabCount
		{
			get{ return pages.Count; }
		}

		public int HideCount
		{
			get
			{
				int n = 0;
				foreach(bool hide in hides)
					if(hide) n++;
				return n;
			}
		}

		public int ShowCount
		{
			get{ return TabCount - HideCount; }
		}

		//tag 为页的 Tag（下标文本）或 int 下标
		private int Index(object tag)
		{
			return int.Parse(tag.ToString());
		}

		public void Add(TabPage page,bool hide)
		{
			page.Tag = pages.Count.ToString();
			pages.Add(page);
			hides.Add(hide);
		}

		public TabPage[] GetTabPages()
		{
			return (TabPage[])pages.ToArray(typeof(TabPage));
		}

		public TabPage GetTabPage(int index)
		{
			return (TabPage)pages[index];
		}

		public bool GetHideAttr(object tag)
		{
			return (bool)hides[Index(tag)];
		}

		public void SetHide(object tag,bool hide)
		{
			hides[Index(tag)] = hide;
		}

		public void SetPage(object tag,TabPage page)
		{
			pages[Index(tag)] = page;
		}

		public void RemoveAt(object tag)
		{
			int index = Index(tag);
			pages.RemoveAt(index);
			hides.RemoveAt(index);
			//后面的页重新编号
			for(int i=index;i<pages.Count;i++)
				((TabPage)pages[i]).Tag = i.ToString();
		}

		public void Clear()
		{
			pages.Clear();
			hides.Clear();
		}

		//刷新：TabControl 按下标顺序只显示未隐藏的页
		public void Refresh()
		{
			int pos = 0;
			//移除时不选中任何页（Mono 移除选中的最后一页时出错），之后再选回
			TabPage selected = tabCtr.SelectedTab;
			tabCtr.SelectedIndex = -1;
			for(int i=0;i<pages.Count;i++)
			{
				TabPage page = (TabPage)pages[i];
				if((bool)hides[i])
					tabCtr.TabPages.Remove(page);
				else
				{
					// pos counts the visible pages placed so far. A page is moved only when it is
					// out of place, so a control that is already in sync stays untouched.
					if(tabCtr.TabPages.IndexOf(page)!=pos)
					{
						tabCtr.TabPages.Remove(page);
						tabCtr.TabPages.Insert(pos,page);
					}
					pos++;
				}
			}
			if(tabCtr.TabCount>0)
				tabCtr.SelectedIndex = System.Math.Max(0,tabCtr.TabPages.IndexOf(selected));
		}
	}
}
