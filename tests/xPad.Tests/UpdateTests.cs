/*
 * Exercises the update path end to end: a loopback HTTP site serves FileInformation.xml and
 * downloads, Start's timer handlers check versions and install staged files, the update program's
 * Main fetches listed files into _upatetmp and writes updatelist.xml, and the standalone
 * executables run as child processes. Results are checked by reading updatelist.xml back through a
 * DataSet and inspecting the folder afterwards. Form-driven tests run inside Ui.Run, and their
 * dialog answers are registered before the call that shows the dialog.
 */
extern alias updateexe;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using jaltevio.page;
using Microsoft.Win32;
using Xunit;

// The test assembly's own file version, which the update check reads from a copy of it.
[assembly: AssemblyFileVersion("1.9.0.0")]

namespace xPad.Tests
{
	/// <summary>A static update site on 127.0.0.1, serving one folder.</summary>
	sealed class Site : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Url, Dir;

		public Site(string dir)
		{
			Dir = dir;
			Directory.CreateDirectory(dir);
			// Binding port 0 lets the OS pick a free port. It is released before HttpListener
			// claims it, so the port is only known to be free at that moment.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			// A background thread does not keep the test process alive after the last test
			// finishes.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext c;
				// GetContext throws once Dispose closes the listener, and that exception is what
				// ends this loop.
				try { c = listener.GetContext(); } catch { return; }
				// The leading slash is trimmed so Path.Combine does not treat the request path as
				// rooted; "/new.txt" maps to Dir\new.txt.
				var path = Path.Combine(Dir, c.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(path))
				{
					var bytes = File.ReadAllBytes(path);
					c.Response.ContentLength64 = bytes.Length;
					c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				else c.Response.StatusCode = 404;
				c.Response.Close();
			}
		}

		/// <summary>FileInformation.xml pointing at this site; files are "name ver" pairs.</summary>
		public string Info(params string[] files)
		{
			// Every entry reports size 5, so two listed files show a total of 10. LastVer is
			// always 1.0.0.1.
			return "<FileInformation><WebPath><Url>" + Url + "</Url></WebPath><LastVer><Ver>1.0.0.1</Ver></LastVer>"
				+ string.Concat(files.Select(f => f.Split(' ')).Select(f => "<Files><file>" + f[0] + "</file><Ver>" + f[1]
					+ "</Ver><remark>adds " + f[0] + "</remark><size>5</size></Files>"))
				+ "</FileInformation>";
		}

		public void Dispose() { listener.Close(); }
	}

	public class UpdateTests
	{
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		static string[] Listed(string list)
		{
			var ds = new DataSet();
			ds.ReadXml(list);
			// Each row becomes "name flag", e.g. "a.txt 0", so whole lists compare with one
			// Assert.Equal.
			return ds.Tables["Files"].Rows.Cast<DataRow>().Select(r => r["file"] + " " + r["flag"]).ToArray();
		}

		/// <summary>A staged update: a.txt to install and a name that points outside the folder.</summary>
		static void Stage(string dir, string outside)
		{
			// Resolved from _upatetmp, the "../" entry points at dir\outside, which exists.
			// Installing it would therefore write into dir's parent.
			Directory.CreateDirectory(Path.Combine(dir, "_upatetmp"));
			File.WriteAllText(Path.Combine(dir, "_upatetmp", "a.txt"), "new a");
			File.WriteAllText(Path.Combine(dir, "a.txt"), "old a");
			File.WriteAllText(Path.Combine(dir, outside), "staged");
			File.WriteAllText(Path.Combine(dir, "updatelist.xml"),
				"<NewDataSet><Files><file>a.txt</file><flag>0</flag></Files><Files><file>../" + outside + "</file><flag>0</flag></Files></NewDataSet>");
		}

		static void AssertInstalled(string dir, string outside)
		{
			Assert.Equal("new a", File.ReadAllText(Path.Combine(dir, "a.txt")));
			// The entry aimed outside the folder must not appear in dir's parent.
			Assert.False(File.Exists(Path.Combine(dir, "..", outside)));
			Assert.False(Directory.Exists(Path.Combine(dir, "_upatetmp")));
			Assert.False(File.Exists(Path.Combine(dir, "updatelist.xml")));
		}

		[Fact]
		public void CheckListsOnlyTheNewerFilesAndLogsThem()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				Ui.Reset();
				using (var site = new Site(Path.Combine(dir, "site")))
				{
					File.Copy(Path.Combine(Bin, "jaltevioutil.exe"), "old.exe");
					File.Copy(Path.Combine(Bin, "xPad.Tests.dll"), "mine.dll");
					File.WriteAllText(Path.Combine(site.Dir, "FileInformation.xml"), site.Info("new.txt 1.0.0.1", "old.exe 0.0.0.0", "mine.dll 1.10.0.0"));
					File.WriteAllText("FileInformation.xml", site.Info());
					var s = new Start();
					Ui.Call(s, "timer2_Tick", s, EventArgs.Empty);
					Assert.Equal(new[] { "new.txt 0", "mine.dll 0" }, Listed("updatelist.xml"));
					var log = File.ReadAllText("UpDate.log");
					Assert.Contains("adds new.txt", log);
					Assert.Contains("1.0.0.1", log);
					Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\xxCS\Pad\Start").GetValue("LastUpDate"));
					Assert.False(Ui.Get<System.Windows.Forms.Timer>(s, "timer2").Enabled);
				}
			});
		}

		[Fact]
		public void UpdateProgramStagesTheListedFilesOrStopsOnAFailedDownload()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				using (var site = new Site(Path.Combine(dir, "site")))
				{
					File.WriteAllText(Path.Combine(site.Dir, "new.txt"), "fresh");
					File.WriteAllText(Path.Combine(site.Dir, "FileInformation.xml"), site.Info("new.txt 1.0.0.1", "gone.txt 1.0.0.1"));
					File.WriteAllText("FileInformation.xml", site.Info());
					// Main is private and static, so it is found and invoked by reflection.
					var main = typeof(updateexe::jaltevio.page.UpdateForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
					string info = null, said = null;
					bool open = false;
					// The handler must be set before Invoke, because Main shows the form and
					// blocks until it closes.
					Ui.Answer(f =>
					{
						info = Ui.Get<TextBox>(f, "txtInfo").Text + Ui.Get<Label>(f, "lblSize").Text;
						Ui.Press("更新")(f);
						open = f.Visible;
						Ui.Press("取消")(f);
					}, Ui.Message(t => said = t));
					main.Invoke(null, null);
					Assert.Contains("adds gone.txt", info);
					// "10" is the two listed files at size 5 each.
					Assert.Contains("10", info);
					// gone.txt has no file on the site, so its download gets a 404. The message
					// must name it, and the form must still be visible afterwards.
					Assert.Contains("gone.txt", said);
					Assert.True(open);

					File.WriteAllText(Path.Combine(site.Dir, "FileInformation.xml"), site.Info("new.txt 1.0.0.1"));
					File.WriteAllText("FileInformation.xml", site.Info());
					// Deleting the first run's list ensures the second assertion sees only this
					// run's output.
					File.Delete("updatelist.xml");
					Ui.Answer(Ui.Press("更新"));
					main.Invoke(null, null);
					Assert.Equal("fresh", File.ReadAllText(Path.Combine("_upatetmp", "new.txt")));
					Assert.Equal(new[] { "new.txt 0" }, Listed("updatelist.xml"));
				}
			});
		}

		[Fact]
		public void StartInstallsStagedFilesAndSkipsNamesOutsideTheFolder()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				Stage(dir, "evil-start.txt");
				var s = new Start();
				Ui.Call(s, "timer3_Tick", s, EventArgs.Empty);
				AssertInstalled(dir, "evil-start.txt");
			});
		}

		[Fact]
		public void XPadUpdaterInstallsStagedFilesAndSkipsNamesOutsideTheFolder()
		{
			var dir = Ui.TempDir();
			Stage(dir, "evil-updater.txt");
			var p = Process.Start(new ProcessStartInfo(Path.Combine(Bin, "XPadUpdater.exe")) { WorkingDirectory = dir, UseShellExecute = false });
			// The updater must finish within 30 seconds, or the test fails before checking the
			// folder.
			Assert.True(p.WaitForExit(30000));
			AssertInstalled(dir, "evil-updater.txt");
		}

		[Fact]
		public void OnlineUpdateMenuStartsTheUpdateProgram()
		{
			Ui.Run(() =>
			{
				var dir = Ui.TempDir();
				File.Copy(Path.Combine(Bin, "Update.exe"), "Update.exe");
				File.WriteAllText("updatelist.xml", "<NewDataSet><Files><file>a.txt</file><flag>1</flag></Files></NewDataSet>");
				var m = NotesTests.Pad();
				NotesTests.Click(m, "bar_Update_Click");
				// Polls up to 100 times at 100 ms, about 10 seconds, for the started program to
				// consume the list.
				for (int i = 0; i < 100 && File.Exists("updatelist.xml"); i++) Thread.Sleep(100);
				Assert.False(File.Exists("updatelist.xml"));
				// Kills the Update process the menu started so it does not outlive the test.
				new Proc().KillProcess("Update");
				m.Dispose();
			});
		}

		[Fact]
		public void UpdateClosesEveryRunningXPad()
		{
			var dir = Ui.TempDir();
			var pads = new[] { 0, 1 }.Select(i => Process.Start(new ProcessStartInfo("mono", Path.Combine(Bin, "xPad.exe")) { WorkingDirectory = dir, UseShellExecute = false })).ToArray();
			// Gives both instances time to start before they are closed.
			Thread.Sleep(3000);
			Assert.True(new Proc().KillProcess("xPad"));
			Assert.All(pads, pad => Assert.True(pad.WaitForExit(10000)));
		}

		[Fact]
		public void UtilPrintsItsWorkedCalculation()
		{
			var p = Process.Start(new ProcessStartInfo(Path.Combine(Bin, "jaltevioutil.exe"))
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
			p.StandardInput.Close();
			// Worked through: -3-1 is -4, and its negation is 4.
			Assert.Equal("(-(-3-1))=4", p.StandardOutput.ReadLine());
			Assert.True(p.WaitForExit(10000));
		}
	}
}
