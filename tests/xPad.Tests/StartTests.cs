/*
 * Checks the small edge tab: it docks against screen corners and edges, opens the notes window,
 * and keeps its place, colour and options in the registry. Drag simulates a left-button drag by
 * calling the mouse-down and mouse-move handlers with zero event coordinates, setting
 * Cursor.Position between the two calls, so the new place comes from the cursor. Every test starts
 * with Reset so that no saved dock place, colour or opacity carries over from an earlier test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using jaltevio.page;
using jaltevio.util;
using Microsoft.Win32;
using Xunit;

namespace xPad.Tests
{
	/// <summary>The edge tab (Start) as the program builds it.</summary>
	public class StartTests
	{
		static void Drag(Start s, int x, int y)
		{
			Ui.Call(s, "start_MouseDown", s, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			Cursor.Position = new Point(x, y);
			Ui.Call(s, "start_MouseMove", s, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
		}

		[Fact]
		public void DraggingToACornerOrEdgeDocksHidesAndSlidesOut()
		{
			Ui.Run(() =>
			{
				Ui.Reset();
				Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory); // the app folder, with default.gif
				var s = new Start();
				s.Show();
				// With no saved settings, the tab starts at the top-left of the screen with its
				// default 40 by 30 size.
				Assert.Equal(new Rectangle(0, 0, 40, 30), s.Bounds);
				Drag(s, 5, 5);
				Assert.Equal(DockType.LeftTop, Ui.Get<DockType>(s, "docktype"));
				Assert.Equal(new Size(20, 20), s.Size);
				// Dropped near the top-left corner, it docks LeftTop, shrinks to 20 by 20 and sits
				// partly off screen at (-7,-7).
				Assert.Equal(new Point(-7, -7), s.Location);

				int right = Screen.PrimaryScreen.WorkingArea.Width;
				Drag(s, right - 10, 300);
				Assert.Equal(DockType.Right, Ui.Get<DockType>(s, "docktype"));
				Assert.Equal(new Size(20, 50), s.Size);
				// Near the right edge it becomes 20 by 50, with only 5 pixels inside the working
				// area.
				Assert.Equal(right - 5, s.Left);

				Ui.Call(s, "start_MouseEnter", s, EventArgs.Empty);
				// Hovering slides the whole 20-pixel width into view at full opacity. Leaving
				// slides it back and fades it to 0.7.
				Assert.Equal(right - 20, s.Left);
				Assert.Equal(1.0, s.Opacity);
				Ui.Call(s, "start_MouseLeave", s, EventArgs.Empty);
				Assert.Equal(right - 5, s.Left);
				Assert.Equal(0.7, s.Opacity, 2);

				Drag(s, 400, 5);
				Assert.Equal(DockType.Top, Ui.Get<DockType>(s, "docktype"));
				Assert.Equal(new Size(50, 20), s.Size);
				// Docked at the top it is 50 by 20 with its top at 5 - 20 = -15, so again only 5
				// pixels show.
				Assert.Equal(5 - 20, s.Top);

				// Dropped in the middle it takes the picture's shape again and keeps its place.
				Drag(s, 400, 300);
				Assert.Equal(DockType.Other, Ui.Get<DockType>(s, "docktype"));
				Assert.Equal(new Rectangle(400, 300, 40, 30), s.Bounds);
				Ui.Call(s, "Save");
				// A fresh Start reads the saved state back and keeps the 40 by 30 size. The test
				// expects 99 to be stored as docktype for this case.
				Assert.Equal(new Size(40, 30), new Start().Size);
				Assert.Equal(99, Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\xxCS\Pad\Start").GetValue("docktype"));
				s.Hide();
			});
		}

		[Fact]
		public void DoubleClickOrHoverOpensTheNotesWindow()
		{
			Ui.Run(() =>
			{
				Ui.Reset();
				var s = new Start();
				s.Show();
				var main = Ui.Get<padmain>(s, "main");
				Assert.False(main.Visible);
				Ui.Call(s, "start_DoubleClick", s, EventArgs.Empty);
				Assert.True(main.Visible);
				Assert.Equal(1, Ui.Get<TabControl>(main, "tabCtr").TabCount);

				main.Hide();
				Ui.Call(s, "enterItem_Click", s, EventArgs.Empty);
				Ui.Call(s, "start_DoubleClick", s, EventArgs.Empty);
				// Once enterItem is checked, a double-click no longer opens the window, but
				// hovering does after a delay, which the 800 ms wait covers while pumping
				// messages.
				Assert.False(main.Visible);
				Ui.Call(s, "start_MouseEnter", s, EventArgs.Empty);
				Ui.Wait(800);
				Assert.True(main.Visible);
				main.Hide();
				s.Hide();
			});
		}

		[Fact]
		public void SettingsSavedToTheRegistryAreReadBackAtStart()
		{
			Ui.Run(() =>
			{
				Ui.Reset();
				var s = new Start();
				s.Show();
				var main = Ui.Get<padmain>(s, "main");
				Ui.Call(s, "ItemRed_Click", s, EventArgs.Empty);
				Assert.Equal(Color.Red.ToArgb(), s.BackColor.ToArgb());
				Ui.Call(s, "enterItem_Click", s, EventArgs.Empty);
				Drag(s, 5, 300);
				Ui.Call(main, "barTm_Click", Ui.Get<MenuItem>(main, "bar50"), EventArgs.Empty);
				Assert.Equal(0.5, main.Opacity, 2);
				main.Size = new Size(500, 300);
				Ui.Call(s, "Save");
				s.Hide();

				var again = new Start();
				Assert.Equal(DockType.Left, Ui.Get<DockType>(again, "docktype"));
				// The constructor reads the saved dock type, position, colour and menu checks back
				// from the registry.
				Assert.Equal(s.Location, new Point(Ui.Get<int>(again, "startL"), Ui.Get<int>(again, "startT")));
				Assert.Equal(Color.Red.ToArgb(), Ui.Get<Color>(again, "frmColor").ToArgb());
				Assert.True(Ui.Get<MenuItem>(again, "ItemRed").Checked);
				Assert.False(Ui.Get<MenuItem>(again, "ItemGreen").Checked);
				Assert.True(Ui.Get<MenuItem>(again, "enterItem").Checked);

				var pad = new padmain();
				// A new notes window reads its own opacity, checked level and size, all saved by
				// the edge tab's Save.
				Assert.Equal(0.5, pad.Opacity, 2);
				Assert.True(Ui.Get<MenuItem>(pad, "bar50").Checked);
				Assert.False(Ui.Get<MenuItem>(pad, "bar0").Checked);
				Assert.Equal(new Size(500, 300), pad.Size);
			});
		}

		[Fact]
		public void ExitSavesSettingsAndNotes()
		{
			Ui.Run(() =>
			{
				Ui.Reset();
				var s = new Start();
				s.Show();
				Ui.Get<padmain>(s, "main").CurPad.Text = "kept at exit";
				Ui.Call(s, "exitItem_Click", s, EventArgs.Empty);
				// Exit disposes the tab and saves both the notes and the registry settings before
				// the process ends.
				Assert.True(s.IsDisposed);
				Assert.Contains("kept at exit", File.ReadAllText(Ui.Store));
				Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\xxCS\Pad\Start").GetValue("docktype"));
				// Written out at once, before the exit kills the process (Mono keeps the registry in files).
				var keys = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono/registry/CurrentUser/software/microsoft/xxcs/pad");
				Assert.Contains("docktype", File.ReadAllText(Path.Combine(keys, "start/values.xml")));
				Assert.Contains("opacity", File.ReadAllText(Path.Combine(keys, "main/values.xml")));
				File.Delete(Ui.Store);
			});
		}
	}
}
