/*
 * Checks the notes window's tools: formatting, find and replace, tidying, the calculator,
 * encryption, transparency, the about box and the stopwatch. It uses NotesTests' helpers through
 * using static. Dialogs that block a handler are answered by Ui.Answer queued just before the
 * call. The find, replace and format dialogs are still open after the click returns, so their
 * buttons are clicked directly through reflection. Several tests lock the note and expect the text
 * to stay exactly as it was.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using jaltevio.page;
using Xunit;
using static xPad.Tests.NotesTests;

namespace xPad.Tests
{
	/// <summary>The notes window's tools, through its handlers and the dialogs they open.</summary>
	public class ToolTests
	{
		[Fact]
		public void FormattingAlignBulletsWrapBoldFontAndColour()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "styled";
				m.CurPad.SelectAll();
				Tool(m, "barCenter");
				Assert.Equal(HorizontalAlignment.Center, m.CurPad.SelectionAlignment);
				Tool(m, "barBullets");
				Assert.True(Ui.Get<ToolBarButton>(m, "barBullets").Pushed);
				Tool(m, "barWrap");
				Assert.False(m.CurPad.WordWrap);
				Assert.False(Info(m, Pages(m)[0]).wrap);
				// The menu toggles bold on the selection. Accepting the font dialog afterwards
				// must keep it bold.
				Ui.Call(m, "barFontStyle_Click", Ui.Get<MenuItem>(m, "barBold"), EventArgs.Empty);
				Assert.True(m.CurPad.SelectionFont.Bold);
				Ui.Answer(Ui.Press("OK"));
				Tool(m, "barFontStyle");
				Assert.True(m.CurPad.SelectionFont.Bold);

				Ui.Answer(Ui.Press("OK"));
				Ui.Call(m, "contextMenu_Color_Popup", null, EventArgs.Empty);
				// Accepting the colour dialog as it opens is expected to give RGB 128,128,128. The
				// colour button then shows the newest image, index 30 of 31.
				Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), m.CurPad.SelectionColor.ToArgb());
				Assert.Equal(30, Ui.Get<ToolBarButton>(m, "barColor").ImageIndex);
				Assert.Equal(31, Ui.Get<ImageList>(m, "imageList").Images.Count);
				m.Dispose();
			});
		}

		[Fact]
		public void FormattingOnlyChangesAreSaved()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "plain styled";
				m.Save();
				// Selects "styled" (6 characters from offset 6) and colours it. The colour alone,
				// with the text unchanged, must reach the store.
				m.CurPad.Select(6, 6);
				Ui.Answer(Ui.Press("OK"));
				Ui.Call(m, "contextMenu_Color_Popup", null, EventArgs.Empty);
				m.Save();
				var again = new padmain().CurPad;
				// Offset 8 is inside "styled", so the reloaded box must report the saved colour
				// there.
				again.Select(8, 0);
				Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), again.SelectionColor.ToArgb());
				foreach (var button in new[] { "barCenter", "barBullets", "barColor", "barFontStyle" })
				{
					// isChange is cleared before each button so that every button must set it on
					// its own. All queued answers are the same OK press, so one left over from a
					// button that opens no dialog does no harm.
					Ui.Set(m, "isChange", false);
					Ui.Answer(Ui.Press("OK"));
					Tool(m, button);
					Assert.True(Ui.Get<bool>(m, "isChange"), button);
				}
				m.Dispose();
			});
		}

		[Fact]
		public void TheCaretOnAWrappedFirstLineIsTakenAsLeftAligned()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				// 60 words of 8 letters plus a space make a first line of 539 characters, which
				// wraps. Offset 150 lies inside that first line, on a wrapped row.
				m.CurPad.Text = string.Join(" ", Enumerable.Repeat("wrapping", 60)) + "\nend";
				Tool(m, "barCenter");
				m.CurPad.Select(150, 0);
				Assert.True(Ui.Get<ToolBarButton>(m, "barLeft").Pushed);
				m.Dispose();
			});
		}

		[Fact]
		public void FindSelectsTheNextHitAndSaysWhenThereIsNone()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "Cat cat CAT";
				m.CurPad.Select(0, 0);
				Click(m, "barTool_Find_Click");
				var f = Ui.Get<find>(m, "dlgFind");
				Ui.Get<TextBox>(f, "txtFind").Text = "cat";
				Ui.Call(f, "btnFind_Click", f, EventArgs.Empty);
				// Without the case option, "cat" matches "Cat" at 0 first, and the next press
				// moves on to 4.
				Assert.Equal(0, m.CurPad.SelectionStart);
				Ui.Call(f, "btnFind_Click", f, EventArgs.Empty);
				Assert.Equal(4, m.CurPad.SelectionStart);

				Ui.Get<CheckBox>(f, "chkCase").Checked = true;
				m.CurPad.Select(0, 0);
				Ui.Call(f, "btnFind_Click", f, EventArgs.Empty);
				Assert.Equal(4, m.CurPad.SelectionStart);
				// With case matching on, the search from 0 skips "Cat" and finds "cat" at 4. The
				// next press finds nothing and reports "找不到".
				Assert.Equal(3, m.CurPad.SelectionLength);
				string said = null;
				Ui.Answer(Ui.Message(t => said = t));
				Ui.Call(f, "btnFind_Click", f, EventArgs.Empty);
				Assert.Contains("找不到", said);
				m.Dispose();
			});
		}

		[Fact]
		public void ReplaceAndReplaceAllLeaveALockedNoteAlone()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "Cat cat CAT";
				m.CurPad.Select(0, 0);
				Click(m, "barTool_Replace_Click");
				var r = Ui.Get<replace>(m, "dlgReplace");
				Ui.Get<TextBox>(r, "txtFind").Text = "cat";
				Ui.Get<TextBox>(r, "txtReplace").Text = "dog";
				Ui.Call(r, "btnReplace_Click", r, EventArgs.Empty);
				// The first Replace only selects the first hit. The second replaces that selection
				// and selects the next hit, at 4.
				Assert.Equal("Cat cat CAT", m.CurPad.Text);
				Ui.Call(r, "btnReplace_Click", r, EventArgs.Empty);
				Assert.Equal("dog cat CAT", m.CurPad.Text);
				Assert.Equal(4, m.CurPad.SelectionStart);

				string said = null;
				Ui.Answer(Ui.Message(t => said = t));
				Ui.Call(r, "btnReplaceAll_Click", r, EventArgs.Empty);
				Assert.Equal("dog dog dog", m.CurPad.Text);
				// Replace all changes the two hits that remain, and its message is expected to
				// report that count.
				Assert.Contains("2", said);

				Click(m, "barLock_Click");
				Ui.Get<TextBox>(r, "txtFind").Text = "dog";
				Ui.Call(r, "btnReplaceAll_Click", r, EventArgs.Empty);
				Ui.Call(r, "btnReplace_Click", r, EventArgs.Empty);
				// With the note locked, neither Replace nor Replace all may change the text.
				Assert.Equal("dog dog dog", m.CurPad.Text);
				m.Dispose();
			});
		}

		[Fact]
		public void FormatDropsEmptyLinesAndTrimsSpaces()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				// Lines of spaces, tabs or the ideographic space U+3000 count as empty: they are
				// dropped, and the same characters are trimmed from the ends of the lines that
				// stay.
				m.CurPad.Text = "  a  \n\n\u3000b\u3000\n \t \nc";
				Click(m, "barTool_Format_Click");
				Ui.Call(Ui.Get<format>(m, "dlgFormat"), "btnOK_Click", null, EventArgs.Empty);
				Assert.Equal(new[] { "a", "b", "c" }, m.CurPad.Lines);

				m.CurPad.Text = " x \n\ny";
				Click(m, "barLock_Click");
				Click(m, "barTool_Format_Click");
				Ui.Call(Ui.Get<format>(m, "dlgFormat"), "btnOK_Click", null, EventArgs.Empty);
				Assert.Equal(" x \n\ny", m.CurPad.Text);
				m.Dispose();
			});
		}

		[Fact]
		public void CalculatorShowsTheResultOrTheError()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				// Trace: (6-4)*(3-1) = 4 and 4+4 = 8; then 25*3*8 = 600, 600/3 = 200 and 200/2 =
				// 100; finally 30+100 = 130.
				m.CurPad.Text = "x 30+25*3*(4+(6-4)*(3-1))/(1+2)/2 y";
				// The selection starts at offset 2 and is 32 characters long, which covers the
				// expression and the space after it.
				m.CurPad.Select(2, 32);
				string result = null;
				Ui.Answer(Ui.Press("确定", f => result = Ui.Get<TextBox>(f, "txtResult").Text));
				Click(m, "barTool_Calu_Click");
				Assert.Equal("130", result);

				m.CurPad.Text = "1+*";
				m.CurPad.SelectAll();
				string said = null;
				Ui.Answer(Ui.Message(t => said = t));
				Click(m, "barTool_Calu_Click");
				Assert.Equal("错误的计算表达式", said);
				m.Dispose();
			});
		}

		[Fact]
		public void FilesEncryptAndDecryptWithTheirKey()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				// TempDir made the new folder the working directory, so these relative file names
				// land there.
				File.WriteAllText("plain.txt", "secret file");
				var m = Pad();
				Ui.Answer(KeyDialog("key1", "plain.txt", "enc.bin"));
				Click(m, "barFileEncrypt_Click");
				Assert.NotEqual("secret file", File.ReadAllText("enc.bin"));
				Ui.Answer(KeyDialog("key1", "enc.bin", "dec.txt"));
				Click(m, "barFileDecrypt_Click");
				Assert.Equal("secret file", File.ReadAllText("dec.txt"));
				var inPlace = new jaltevio.util.Encrypt("key1");
				inPlace.FileEncrypt("dec.txt");
				// Encrypting in place with the same key gives the same bytes as the dialog's
				// output, and decrypting in place restores the text.
				Assert.Equal(File.ReadAllBytes("enc.bin"), File.ReadAllBytes("dec.txt"));
				inPlace.FileDecrypt("dec.txt");
				Assert.Equal("secret file", File.ReadAllText("dec.txt"));

				string said = null;
				Ui.Answer(KeyDialog("wrong", "enc.bin", "bad.txt"), Ui.Message(t => said = t));
				Click(m, "barFileDecrypt_Click");
				Assert.Contains("密钥错误", said);

				bool stayed = false;
				// The first action presses the confirm button with the key box empty. This raises
				// a message box, which the second queued action answers while the key dialog is
				// still open. The first action then records that the key dialog stayed visible and
				// cancels it.
				Ui.Answer(f => { Ui.Press("确定")(f); stayed = f.Visible; Ui.Press("取消")(f); }, Ui.Message(t => said = t));
				Click(m, "barFileEncrypt_Click");
				Assert.Equal("请输入密钥", said);
				Assert.True(stayed);
				Assert.False(m.EncryptStatus);
				m.Dispose();
			});
		}

		[Fact]
		public void ANoteEncryptsAndOnlyItsKeyDecryptsIt()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				m.CurPad.Text = "我的便签 龥 my note";
				Ui.Answer(KeyDialog("key1"));
				Click(m, "barStringEncrypt_Click");
				Assert.DoesNotContain("my note", m.CurPad.Text);
				Assert.True(m.CurPad.ReadOnly);
				Assert.True(Info(m, Pages(m)[0]).encrypt);

				string said = null;
				Ui.Answer(KeyDialog("wrong"), Ui.Message(t => said = t));
				Click(m, "barStringDecrypt_Click");
				Assert.Contains("密钥错误", said);
				Assert.True(m.CurPad.ReadOnly);
				Assert.True(Info(m, Pages(m)[0]).encrypt);

				Ui.Answer(KeyDialog("key1"));
				Click(m, "barStringDecrypt_Click");
				Assert.Equal("我的便签 龥 my note", m.CurPad.Text.TrimEnd());
				Assert.False(m.CurPad.ReadOnly);
				Assert.False(Info(m, Pages(m)[0]).encrypt);
				m.Dispose();
			});
		}

		[Fact]
		public void TransparencyLevels()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				Ui.Call(m, "barTm_Click", Ui.Get<MenuItem>(m, "bar90"), EventArgs.Empty);
				// Opacity is 1 minus the level over 100: level 90 gives 0.1, level 0 gives 1.0,
				// and in StartTests level 50 gives 0.5.
				Assert.Equal(0.1, m.Opacity, 2);
				Assert.Equal(90, m.FrmTransparency);
				Ui.Call(m, "barTm_Click", Ui.Get<MenuItem>(m, "bar0"), EventArgs.Empty);
				Assert.Equal(1.0, m.Opacity, 2);
				Assert.False(Ui.Get<MenuItem>(m, "bar90").Checked);
				m.Dispose();
			});
		}

		[Fact]
		public void AboutPlaysCharMovieOffTheUiThread()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				string dance = null, tennis = null;
				about shown = null;
				Ui.Answer(Ui.Press("确定", f =>
				{
					// Waits 700 ms inside the about box, pumping messages, so both animations have
					// drawn frames before their texts are read.
					Ui.Wait(700);
					shown = (about)f;
					dance = Ui.Get<TextBox>(f, "txtDance").Text;
					tennis = Ui.Get<TextBox>(f, "txtTennis").Text;
				}));
				Click(m, "bar_About_Click");
				Assert.Contains(dance.Split('\n')[0].Trim(), new[] { "(0", "0)" });
				Assert.Contains("┯━━━┿━━━┳", tennis);
				// After the box closes, both animation threads must finish within 2 seconds each.
				Assert.True(Ui.Get<Thread>(shown, "danceThread").Join(2000));
				Assert.True(Ui.Get<Thread>(shown, "tennisThread").Join(2000));
				m.Dispose();
			});
		}

		[Fact]
		public void StopwatchCountsWhileRunningAndClears()
		{
			Ui.Run(() =>
			{
				var m = Pad();
				Click(m, "barSecond_Click");
				var tab = Ui.Get<TabControl>(m, "tabCtr").SelectedTab;
				Assert.Equal("秒表", tab.Text);
				// The first label found on the stopwatch page is taken as its time display.
				var time = Ui.Find<Label>(tab, l => true);
				Assert.Equal("00:00:00.0", time.Text);
				var start = Ui.Find<Button>(tab, b => b.Text == "开始");
				start.PerformClick();
				Ui.Wait(400);
				start.PerformClick();
				var stopped = time.Text;
				Assert.NotEqual("00:00:00.0", stopped);
				Ui.Wait(300);
				// While stopped, the time must not move, even after another 300 ms.
				Assert.Equal(stopped, time.Text);
				Ui.Find<Button>(tab, b => b.Text == "清零").PerformClick();
				Assert.Equal("00:00:00.0", time.Text);
				m.Dispose();
			});
		}
	}
}
