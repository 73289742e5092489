/*
 * Builds GDI+ Region shapes for windows: one traced from a bitmap's opaque pixels, right triangles
 * anchored at a chosen corner, and a plain rectangle. BmpRgn scans the bitmap row by row and
 * unions one-pixel-high runs of opaque pixels into an initially empty region. Trigon and Rectangle
 * turn corner points into a GraphicsPath, build a Region from it, then dispose the path.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace jaltevio.page
{
	public class WinDock
	{
		public enum DockType	{		
			LeftTop=1,
			RightTop=2,
			Left=3,
			Right=4,
			Top=5,
			Default=99
		}	
	
		public WinDock()
		{
		}
		//给定源图片、透明色，生成不规则区域
		public Region BmpRgn(Bitmap Picture, Color TransparentColor)
		{
			int Width=Picture.Width;
			int Height=Picture.Height;

			Region Rgn=new Region();
			//创建一个空的区域
			Rgn.MakeEmpty();
			bool InRgn    =false;
			Color hitColor;
			Rectangle rect=default(Rectangle);//临时矩形记录
			rect.Height =1;	

			for (int y=0;y<Height;y++)
			{
				// Each row starts as if the previous pixel were transparent, so the first opaque
				// pixel opens a run.
				InRgn =true;
				// Running to x==Width adds one virtual transparent pixel, which closes a run
				// touching the right edge.
				for (int x=0;x<=Width;x++)
				{
					//将每个纵坐标是y的点颜色与透明色比较
					//如果相同则是透明的不需要加入区域范围；行尾之后按透明处理，到达右边界的区域也完整加入
					hitColor =x<Width ? Picture.GetPixel(x,y) : TransparentColor;
					//判断当前行是否到达边界 
					if (hitColor==TransparentColor) 
					{
						//到达边界           
						if(InRgn==false)
						{
							// Example: opaque pixels 3..6 give X=3 and Width=7-3=4.
							rect.Width =x-rect.X;
							Rgn.Union(rect);
						}
					}
					else
					{ 
						if(InRgn==true)
						{
							//程序开始描绘不透明区域，以此点为区域左点。
							rect.X=x;          
							rect.Y=y;        
						}//if		
					}//else

					// InRgn records whether this pixel was transparent, for the next step's
					// comparison.
					InRgn =(hitColor==TransparentColor);
				}//for
			}//for
			//返回不规则区域
			return Rgn;
		}


		//使用三角形路径生成区域
		public enum TrigonDir{LeftTop=1,RightTop=2,RightBottom=3,LeftBottom=4}
		public Region Trigon(TrigonDir type,int x,int y)
		{
			GraphicsPath roundShape =new GraphicsPath();

				Point[] pointlist=null;
			if(type ==TrigonDir.LeftTop)
			{							
					// The right angle sits at the named corner of an x by y box.
					pointlist=new Point[]{new Point(0,0),new Point(0,y),new Point(x,0)};
			}
			else if(type==TrigonDir.RightTop)
			{				
					pointlist=new Point[]{new Point(0,0),new Point(x,0),new Point(x,y)};
			}
			else if(type ==TrigonDir.RightBottom)
			{				
					pointlist=new Point[]{new Point(x,0),new Point(x,y),new Point(0,y)};			
			}
			else if(type ==TrigonDir.LeftBottom)
			{							
					pointlist=new Point[]{new Point(0,y),new Point(x,y),new Point(0,0)};			
			}
			roundShape.AddLines(pointlist); 
			Region hotSpot =new Region(roundShape); 
			roundShape.Dispose();
			
			return hotSpot;

		}

		public Region Trigon(TrigonDir type,int len)
		{
			// Equal legs give an isosceles right triangle.
			return Trigon(type,len,len);
		}
		public Region Rectangle(Size s)
		{
			int x=s.Width;
			int y=s.Height;

			GraphicsPath roundShape =new GraphicsPath();
			Point[] pointlist;
			// Corners span from (0,0) to (Width,Height).
			pointlist=new Point[]{new Point(0,0),new Point(0,y),new Point(x,y),new Point(x,0)};
			
			roundShape.AddLines(pointlist); 
			Region hotSpot =new Region(roundShape); 
			roundShape.Dispose();
			
			return hotSpot;
		}

	}
}
