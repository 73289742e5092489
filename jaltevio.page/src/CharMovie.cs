/*
 * Plays looping text animations by swapping fixed multi-line frames into an assigned text box and
 * pausing between frames; the box must be set through MovieTextBox before either animation runs.
 */
using System.Windows.Forms;
using System.Threading;

namespace jaltevio.page
{
	public class CharMovie
	{
		private TextBox moviebox;

		public CharMovie()
		{
		}

		public TextBox MovieTextBox
		{
			get
			{
				return moviebox;
			}
			set
			{
				moviebox = value;
				// Multiline lets each frame string show as its own row; assigning null throws
				// here.
				moviebox.Multiline = true;
			}
		}

		/// <summary>
		/// 跳舞
		/// </summary>
		public void Dance()
		{
			string[] strR = new string[]{
				"(0","/)","(\\"
			};
			string[] strL = new string[]{
				"0)","(\\","/)"
			};
			int time = 500;
			// Never exits, so the calling thread is held for as long as the animation runs; each
			// cycle shows two frames over 1 second in total.
			while (true)
			{
				moviebox.Lines = strL;
				Thread.Sleep(time);
				moviebox.Lines = strR;
				Thread.Sleep(time);
			}
		}

		/// <summary>
		/// 打乒乓球
		/// </summary>
		public void TableTennis()
		{
			string[] str1 = new string[]{
				"   0                       0  ",
				" ╰|╮ °                ╭|╮",
				"   )\\ ┯━━━┿━━━┳   /\\ "
			};
			string[] str2 = new string[]{
				"   0                       0 ",
				" ╭|╯            。     ╰|╯",
				"  /)  ┯━━━┿━━━┳  //  "
			};
			string[] str3 = new string[]{
				"  0                       0   ",
				"╭|╮                 °╭|╯ ",
				" /\\   ┯━━━┿━━━┳ /(   "
			};
			string[] str4 = new string[]{
				"  0                       0   ",
				"╰|╯      。           ╰|╮ ",
				"  \\\\  ┯━━━┿━━━┳  (\\  "
			};
			int time = 300;
			// Four 300 ms frames make a 1.2 second cycle, repeated without end.
			while (true)
			{
				moviebox.Lines = str1;
				Thread.Sleep(time);
				moviebox.Lines = str2;
				Thread.Sleep(time);
				moviebox.Lines = str3;
				Thread.Sleep(time);
				moviebox.Lines = str4;
				Thread.Sleep(time);
			}
		}
	}
}
