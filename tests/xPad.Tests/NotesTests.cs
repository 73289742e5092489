/*
 * Drives the notes window by calling its private event handlers through Ui's reflection helpers,
 * then checks the pages, rich text boxes and per-note info the window keeps. Each test starts with
 * Pad, which clears saved settings and the store first, so every test begins with one empty note.
 * Click, Tool and Key call a handler the way its own event would, and Pages, Box, Info and Shown
 * read the window's fields back. ToolTests reuses these helpers through a using static directive.
 * A handler that opens a modal dialog blocks until that dialog closes, so each answer is queued
 * with Ui.Answer before the call that opens it.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using jaltevio.page;
using Xunit;

namespace xPad.Tests
{
	/// <summary>The notes window (padmain) as the program builds it, with no notes saved yet.</summary>
	public class NotesTests
	{
		public static padmain Pad()
		{
			// Reset must run before the constructor, because the second window in the first test
			// shows that a new padmain reads back what is already in the store.
			Ui.Reset();
			var m = new padmain();
			// The form is shown so that handlers which depend on visibility, selection or focus
			// behave as they do in the running program.
			m.Show();
			return m;
		}

		internal static void Click(padmain m, string handler)
		{
			Ui.Call(m, handler, m, EventArgs.Empty);
		}

		internal static void Tool(padmain m, string button)
		{
			// The toolbar raises one handler for every button, and the pressed button is
			// identified through the event args, so the button is looked up by its field name.
			Ui.Call(m, "toolBar_ButtonClick", m, new ToolBarButtonClickEventArgs(Ui.Get<ToolBarButton>(m, button)));
		}

		internal static void Key(padmain m, Keys keys)
		{
			Ui.Call(m, "padmain_KeyDown", m, new KeyEventArgs(keys));
		}

		public static TabPage[] Pages(padmain m)
		{
			// The page manager holds every page, hidden ones included, while Shown reads the tab
			// control, which holds only visible pages. The first test relies on this: it has five
			// pages but shows four.
			return Ui.Get<TabPageManager>(m, "pagemanager").GetTabPages();
		}

		public static RichTextBox Box(padmain m, TabPage page)
		{
			// rtxts maps each TabPage to its RichTextBox. A page missing from the table yields
			// null, and the cast lets that null through.
			return (RichTextBox)Ui.Get<Hashtable>(m, "rtxts")[page];
		}

		public static TxtAssiInfo Info(padmain m, TabPage page)
		{
			// A note's state (title and the wrap, lock, hide and encrypt flags) is kept on the
			// box's Tag. Assert.Equal on these objects depends on how TxtAssiInfo defines
			// equality.
			return (TxtAssiInfo)Box(m, page).Tag;
		}

		public static string[] Shown(padmain m)
		{
			return Ui.Get<TabControl>(m, "tabCtr").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
		}

		internal static void Select(padmain m, int index)
		{
			Ui.Get<TabControl>(m, "tabCtr").SelectedIndex = index;
		}

		/// <summary>Answers the key dialog with a key and, for files, the input and output.</summary>
		public static Action<Form> KeyDialog(string key, string input = "", string output = "")
		{
			// Note encryption and file encryption use the same key dialog. For a note, the input
			// and output boxes stay empty. The fields are filled before the button is pressed, so
			// the handler reads the new values.
			return Ui.Press("确定", f =>
			{
				Ui.Get<TextBox>(f, "txtKey").Text = key;
				Ui.Get<TextBox>(f, "txtIn").Text = input;
				Ui.Get<TextBox>(f, "txtOut").Text = output;
			});
		}

		/// <summary>
		/// Builds five notes in different states: plain with Chinese text, unwrapped, locked,
		/// encrypted with key k1, and hidden. It saves them and loads them into a second window,
		/// which must rebuild the same pages in the same order.
		/// </summary>
		[Fact]
		public void NotesAreSavedToCollectorAndReadBackAsTheSamePages()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "中文便签 龥 first";
				Tool(m, "barNew");
				m.CurPad.Text = "second";
				Tool(m, "barWrap");
				Tool(m, "barNew");
				m.CurPad.Text = "third";
				Click(m, "barLock_Click");
				Tool(m, "barNew");
				m.CurPad.Text = "中文 fourth";
				// The key answer is queued before the click because the encrypt handler does not
				// return until its modal key dialog is closed.
				Ui.Answer(KeyDialog("k1"));
				Click(m, "barStringEncrypt_Click");
				Tool(m, "barNew");
				m.CurPad.Text = "fifth";
				Click(m, "barHide_Click");
				m.Save();

				var again = new padmain();
				var before = Pages(m);
				var after = Pages(again);
				Assert.Equal(5, after.Length);
				for (int i = 0; i < 5; i++)
				{
					Assert.Equal(Info(m, before[i]), Info(again, after[i]));
					// Texts are compared with trailing whitespace trimmed, so the round trip may
					// differ only in how a note ends.
					Assert.Equal(Box(m, before[i]).Text.TrimEnd(), Box(again, after[i]).Text.TrimEnd());
					Assert.Equal(before[i].Text, after[i].Text);
				}
				Assert.False(Info(again, after[1]).wrap);
				Assert.True(Info(again, after[2]).islock && Box(again, after[2]).ReadOnly);
				Assert.True(Info(again, after[3]).encrypt);
				// Only four titles are listed because the fifth note was hidden before saving, and
				// the hidden state survives the reload.
				Assert.Equal(new[] { "便签0", "便签1", "便签2", "便签3" }, Shown(again));
				m.Dispose();
				again.Dispose();
			});
		}

		[Fact]
		public void NewRenameAndDeleteNotes()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				// Ctrl+N adds a note just as the new button does, and the titles count up from
				// 便签0.
				Key(m, Keys.Control | Keys.N);
				Key(m, Keys.Control | Keys.N);
				Assert.Equal(new[] { "便签0", "便签1", "便签2" }, Shown(m));

				Ui.Answer(Ui.Press("确定", f => Ui.Get<TextBox>(f, "txtName").Text = "Plan"));
				Click(m, "barRename_Click");
				Assert.Equal("Plan", Pages(m)[2].Text);
				Assert.Equal("Plan", Info(m, Pages(m)[2]).title);
				// A name made only of spaces is not kept; the test expects the title to fall back
				// to the bare "便签".
				Ui.Answer(Ui.Press("确定", f => Ui.Get<TextBox>(f, "txtName").Text = "  "));
				Click(m, "barRename_Click");
				Assert.Equal("便签", Pages(m)[2].Text);

				Select(m, 0);
				Click(m, "barLock_Click");
				string asked = null;
				// Deleting a locked note asks for confirmation first. The message must mention
				// "只读", and answering No keeps all three pages.
				Ui.Answer(Ui.Message(t => asked = t, "No"));
				Click(m, "barDel_Click");
				Assert.Contains("只读", asked);
				Assert.Equal(3, Pages(m).Length);
				Ui.Answer(Ui.Press("Yes"));
				Click(m, "barDel_Click");
				Assert.Equal(new[] { "便签1", "便签" }, Shown(m));
				// The delete renumbers the page tags from 0, so a tag always equals its page's
				// position.
				Assert.Equal(new[] { "0", "1" }, Pages(m).Select(p => p.Tag.ToString()).ToArray());
				Select(m, 1);
				m.CurPad.Focus();
				// No answer is queued for this delete, so deleting an unlocked note must open no
				// dialog at all; a dialog here would block the test.
				Click(m, "barDel_Click");
				Assert.Equal(new[] { "便签1" }, Shown(m));

				m.Save();
				var rows = new DataSet();
				rows.ReadXml(Ui.Store);
				// The store holds one PadInfo row per remaining note, so the single surviving
				// title is all that is left after the save.
				Assert.Equal(new[] { "便签1" }, rows.Tables["PadInfo"].Rows.Cast<DataRow>().Select(r => r["Title"].ToString()).ToArray());
				m.Dispose();
			});
		}

		[Fact]
		public void LockAndUnlockMakeANoteReadOnly()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				Click(m, "barLock_Click");
				Assert.True(m.CurPad.ReadOnly);
				Assert.True(Info(m, Pages(m)[0]).islock);
				// Locking also switches the tab's image to index 1, and unlocking clears both the
				// read-only state and the lock flag.
				Assert.Equal(1, Pages(m)[0].ImageIndex);
				Click(m, "barUnLock_Click");
				Assert.False(m.CurPad.ReadOnly);
				Assert.False(Info(m, Pages(m)[0]).islock);
				m.Dispose();
			});
		}

		[Fact]
		public void OpenAndDropTextAndRtfFiles()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				var rtf = Path.Combine(dir, "a.rtf");
				// A minimal RTF document whose visible text is "hello rtf".
				File.WriteAllText(rtf, @"{\rtf1\ansi hello rtf\par}");
				var gb = Path.Combine(dir, "gb.txt");
				// Written as GB2312 bytes with no byte-order mark. The expected page text shows
				// that the program reads such a file in that code page.
				File.WriteAllBytes(gb, Encoding.GetEncoding("gb2312").GetBytes("中文便签\r\nline2"));
				var utf = Path.Combine(dir, "utf.txt");
				// Written as UTF-8 with a byte-order mark, the case the reader must tell apart
				// from the GB2312 file.
				File.WriteAllText(utf, "ünïcode", new UTF8Encoding(true));
				var upper = Path.Combine(dir, "B.RTF");
				// An upper-case extension; the page built from it is expected to hold the RTF
				// text, so the file type check must ignore case.
				File.Copy(rtf, upper);

				var m = Pad();
				// Filter 2 is chosen in the open dialog. The file opens as a second page after the
				// starting note, and its title ends with the file name.
				Ui.Answer(Ui.File(rtf, 2));
				Tool(m, "barOpen");
				Assert.EndsWith("a.rtf", Pages(m)[1].Text);
				Assert.Equal("hello rtf", m.CurPad.Text.Trim());

				var drop = new DataObject(DataFormats.FileDrop, new[] { gb, utf, upper });
				// Dropping three files opens them as pages 2 to 4, in drop order. The expected
				// texts use "\n" line breaks and end with one.
				Ui.Call(m, "rtxt_DragDrop", m.CurPad, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link));
				Assert.Equal(5, Pages(m).Length);
				Assert.Equal("中文便签\nline2\n", Box(m, Pages(m)[2]).Text);
				Assert.Equal("ünïcode\n", Box(m, Pages(m)[3]).Text);
				Assert.Equal("hello rtf", Box(m, Pages(m)[4]).Text.Trim());
				m.Dispose();
			});
		}

		[Fact]
		public void SaveANoteAsTextOrRtf()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				var m = Pad();
				m.CurPad.Text = "中文 龥 save me";
				Ui.Answer(Ui.File(Path.Combine(dir, "out.txt"), 1));
				Click(m, "barSaveAs_Click");
				// Filter 1 saves plain text in GB2312, so the file is read back with that
				// encoding. Filter 2 saves RTF, which is checked by loading it into a fresh
				// RichTextBox.
				Assert.Equal("中文 龥 save me", File.ReadAllText(Path.Combine(dir, "out.txt"), Encoding.GetEncoding("gb2312")).TrimEnd());
				Ui.Answer(Ui.File(Path.Combine(dir, "out.rtf"), 2));
				Click(m, "barSaveAs_Click");
				var rich = new RichTextBox();
				rich.LoadFile(Path.Combine(dir, "out.rtf"), RichTextBoxStreamType.RichText);
				Assert.Equal("中文 龥 save me", rich.Text.TrimEnd());
				m.Dispose();
			});
		}

		[Fact]
		public void BackUpTheLibraryAndImportItMerged()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				var backup = Path.Combine(dir, "backup.xml");
				var m = Pad();
				m.CurPad.Text = "A";
				Tool(m, "barNew");
				m.CurPad.Text = "B";
				Ui.Answer(Ui.File(backup));
				Click(m, "barOut_Click");
				// The exported backup is expected to have exactly the same text as the store.
				Assert.Equal(File.ReadAllText(Ui.Store), File.ReadAllText(backup));

				Tool(m, "barNew");
				m.CurPad.Text = "C";
				Ui.Answer(Ui.File(backup));
				Click(m, "barIn_Click");
				// After the import there are five pages: the backup's A and B sit between B and
				// the newer C, and the tags are renumbered 0 to 4 to match.
				Assert.Equal(new[] { "A", "B", "A", "B", "C" }, Pages(m).Select(p => Box(m, p).Text.TrimEnd()).ToArray());
				Assert.Equal(new[] { "0", "1", "2", "3", "4" }, Pages(m).Select(p => p.Tag.ToString()).ToArray());
				m.Dispose();

				// At a first start, before any edit, there is no store yet.
				string said = null;
				m = Pad();
				Ui.Answer(Ui.File(backup), Ui.Message(t => said = t));
				Click(m, "barIn_Click");
				Assert.Null(said);
				// With no store yet, the import still works and shows no message. The new window's
				// own empty note comes last.
				Assert.Equal(new[] { "A", "B", "" }, Pages(m).Select(p => Box(m, p).Text.TrimEnd()).ToArray());
				m.Dispose();
			});
		}

		[Fact]
		public void HideNotesAndShowOneOrAllAgain()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				Tool(m, "barNew");
				Tool(m, "barNew");
				Select(m, 1);
				Click(m, "barHide_Click");
				Select(m, 0);
				Click(m, "barHide_Click");
				Assert.Equal(new[] { "便签2" }, Shown(m));
				var list = Ui.Get<ContextMenu>(m, "contextMenu_List").MenuItems;
				// The list menu holds a show-all item, a separator, then one item per hidden page,
				// named by page number and title.
				Assert.Equal(new[] { "全部显示", "-", "0 便签0", "1 便签1" }, list.Cast<MenuItem>().Select(i => i.Text).ToArray());
				Assert.True(Info(m, Pages(m)[1]).ishide);

				// Clicking an item shows and selects that page and removes its item, which leaves
				// three entries.
				Ui.Call(m, "barList_Click", list[3], EventArgs.Empty);
				Assert.Equal(new[] { "便签1", "便签2" }, Shown(m));
				Assert.Equal("便签1", Ui.Get<TabControl>(m, "tabCtr").SelectedTab.Text);
				Assert.False(Info(m, Pages(m)[1]).ishide);
				Assert.Equal(3, list.Count);

				Ui.Call(m, "barList_Click", list[0], EventArgs.Empty);
				Assert.Equal(new[] { "便签0", "便签1", "便签2" }, Shown(m));
				// Once nothing is hidden, the show-all item is disabled.
				Assert.False(list[0].Enabled);

				Select(m, 2);
				Click(m, "barHide_Click");
				m.Save();
				var rows = new DataSet();
				rows.ReadXml(Ui.Store);
				// The Hide column follows the page order, and only the last page was hidden.
				Assert.Equal(new[] { "False", "False", "True" }, rows.Tables["PadInfo"].Rows.Cast<DataRow>().Select(r => r["Hide"].ToString()).ToArray());

				// A delete renumbers the pages, and the list with them.
				Select(m, 0);
				Click(m, "barDel_Click");
				// Deleting page 0 makes the hidden 便签2 page 1, so its item now reads "1 便签2", and
				// clicking it must find the page by that new number.
				Assert.Equal("1 便签2", list[2].Text);
				Ui.Call(m, "barList_Click", list[2], EventArgs.Empty);
				Assert.Equal(new[] { "便签1", "便签2" }, Shown(m));
				m.Dispose();
			});
		}

		[Fact]
		public void CopyCutAndPasteFromTheNoteMenu()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "hello world";
				// Trace: cutting the first 6 characters of "hello world" leaves "world". Pasting
				// "hello " at offset 5 gives "worldhello ". Copying "world" and pasting it at 0
				// gives "worldworldhello ". Trailing newlines are trimmed before each comparison.
				m.CurPad.Select(0, 6);
				Click(m, "barCut_Click");
				Assert.Equal("world", m.CurPad.Text);
				m.CurPad.Select(5, 0);
				Click(m, "barPaste_Click");
				Assert.Equal("worldhello ", m.CurPad.Text.TrimEnd('\n'));
				m.CurPad.Select(0, 5);
				Click(m, "barCopy_Click");
				m.CurPad.Select(0, 0);
				Click(m, "barPaste_Click");
				Assert.Equal("worldworldhello ", m.CurPad.Text.TrimEnd('\n'));
				m.Dispose();
			});
		}

		[Fact]
		public void OnlyWebAndMailLinksAreOpened()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				// GetLinkUri is private, so it is called by reflection. It returns null for any
				// text it will not open.
				Func<string, Uri> link = s => (Uri)Ui.Call(m, "GetLinkUri", s);
				Assert.Equal("https://example.org/a", link("https://example.org/a").AbsoluteUri);
				Assert.Equal("http://www.example.org/", link("www.example.org").AbsoluteUri);
				Assert.Equal("mailto", link("mailto:a@example.org").Scheme);
				Assert.Null(link("file:///etc/passwd"));
				Assert.Null(link("javascript:alert(1)"));
				Assert.Null(link(" "));

				var dir = Ui.TempDir();
				// The shell script is written into the working folder and writes its first
				// argument to a file named opened. BROWSER points at the script, and clicking the
				// link is expected to launch it with the URL.
				File.WriteAllText("browser", "#!/bin/sh\necho \"$1\" > " + dir + "/opened\n");
				System.Diagnostics.Process.Start("chmod", "+x browser").WaitForExit();
				Environment.SetEnvironmentVariable("BROWSER", dir + "/browser");
				Ui.Call(m, "rtxt_LinkClicked", m.CurPad, new LinkClickedEventArgs("http://example.com/a1"));
				// Polls at most 100 times, 50 ms apart (about five seconds), pumping messages,
				// because the script runs as a separate process.
				for (int i = 0; i < 100 && !File.Exists("opened"); i++) Ui.Wait(50);
				Assert.Equal("http://example.com/a1", File.ReadAllText("opened").Trim());
				m.Dispose();
			});
		}

		[Fact]
		public void AltOneEscapeAndDraggingByTheTabs()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				Key(m, Keys.Alt | Keys.D1);
				Assert.False(Ui.Get<ToolBar>(m, "toolBar").Visible);
				Assert.Equal(FormBorderStyle.None, m.FormBorderStyle);
				var tabs = Ui.Get<TabControl>(m, "tabCtr");
				// Trace: the button goes down at (10,12) in the tab strip and the cursor moves to
				// (300,200). The window is expected at (290,188), the cursor minus the grab
				// offset, which keeps the grabbed point under the cursor.
				Ui.Call(m, "tabCtr_MouseDown", tabs, new MouseEventArgs(MouseButtons.Left, 1, 10, 12, 0));
				Cursor.Position = new Point(300, 200);
				Ui.Call(m, "tabCtr_MouseMove", tabs, new MouseEventArgs(MouseButtons.Left, 0, 10, 12, 0));
				Assert.Equal(new Point(290, 188), m.Location);
				Key(m, Keys.Alt | Keys.D1);
				Assert.True(Ui.Get<ToolBar>(m, "toolBar").Visible);
				Assert.Equal(FormBorderStyle.FixedToolWindow, m.FormBorderStyle);
				Key(m, Keys.Escape);
				// Escape hides the window rather than closing it, so it can still be disposed
				// afterwards.
				Assert.False(m.Visible);
				m.Dispose();
			});
		}
	}
}
