/*
 * Runs every test body on one background STA thread fed through a blocking queue, so all forms are
 * created and driven on that thread. Modal windows are answered by queued actions, fired from a
 * Windows Forms timer on the same thread while the dialog's own message loop runs. Test
 * parallelization is off for the assembly because the queue, the registry keys and the store file
 * are shared by all tests. Reflection helpers reach private handlers and fields by name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace xPad.Tests
{
	/// <summary>Runs every test body on one UI thread and answers the modal dialogs it opens.</summary>
	public static class Ui
	{
		static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
		static readonly HashSet<Form> answered = new HashSet<Form>();
		static System.Windows.Forms.Timer timer;

		static Ui()
		{
			// The thread takes work items in order and runs each one to completion, so test bodies
			// never overlap.
			var thread = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// At process exit, the registry keys and the store are cleared as well.
			AppDomain.CurrentDomain.ProcessExit += delegate { Reset(); };
		}

		public static void Run(Action body)
		{
			Exception error = null;
			var done = new ManualResetEventSlim();
			work.Add(() =>
			{
				try { body(); }
				catch (Exception e) { error = e; }
				finally { answers.Clear(); done.Set(); }
			});
			done.Wait();
			// The error is rethrown on the test's thread with its original stack trace.
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>Each action answers the next window that opens, in turn.</summary>
		public static void Answer(params Action<Form>[] acts)
		{
			foreach (var a in acts) answers.Enqueue(a);
			// Forms already open are marked as answered, so only windows that open after this call
			// take answers.
			foreach (Form f in Application.OpenForms) answered.Add(f);
			if (timer == null)
			{
				timer = new System.Windows.Forms.Timer { Interval = 50 };
				// Each tick hands at most one answer to the first visible, unanswered form.
				// BeginInvoke defers the action so it runs after the tick, inside that form's own
				// loop.
				timer.Tick += delegate
				{
					if (answers.Count == 0) return;
					foreach (Form f in Application.OpenForms)
						if (f.Visible && answered.Add(f))
						{
							var act = answers.Dequeue();
							f.BeginInvoke(new MethodInvoker(() => act(f)));
							return;
						}
				};
			}
			timer.Start();
		}

		/// <summary>Closes a dialog by its button, after reading it if asked.</summary>
		public static Action<Form> Press(string button, Action<Form> read = null)
		{
			return f => { read?.Invoke(f); Find<Button>(f, b => b.Text == button).PerformClick(); };
		}

		/// <summary>Closes a message box, handing its text to read.</summary>
		public static Action<Form> Message(Action<string> read, string button = "OK")
		{
			// Message boxes are matched through a private field named msgbox_text, which holds the
			// message.
			return Press(button, f => read(Get<string>(f, "msgbox_text")));
		}

		/// <summary>Answers a file dialog with a path and a filter.</summary>
		public static Action<Form> File(string path, int filterIndex = 1)
		{
			return f =>
			{
				// Requiring exactly ComboBox excludes derived combo boxes. The drop-down list
				// holds the filters, and the editable box takes the path.
				Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDownList && c.GetType() == typeof(ComboBox)).SelectedIndex = filterIndex - 1;
				Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = path;
				Find<Button>(f, b => b.Text == "Save" || b.Text == "Open").PerformClick();
			};
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			// Depth-first search: a control is checked before its children, and the first match
			// wins.
			foreach (Control c in parent.Controls)
			{
				var t = c as T;
				if (t != null && match(t)) return t;
				t = Find(c, match);
				if (t != null) return t;
			}
			return null;
		}

		public static void Wait(int ms)
		{
			var end = DateTime.Now.AddMilliseconds(ms);
			// Pumps messages while waiting, so timers, handlers and answers keep running.
			while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
		}

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static object Call(object target, string method, params object[] args)
		{
			// A handler's own exception is rethrown without the reflection wrapper, keeping its
			// stack trace.
			try { return target.GetType().GetMethod(method, All).Invoke(target, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		public static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, All).GetValue(target);
		}

		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, All).SetValue(target, value);
		}

		/// <summary>The notes store beside the program (the test host here).</summary>
		public static readonly string Store = Path.Combine(Application.StartupPath, "Collector.xml");

		/// <summary>No saved settings and no notes, as at a first start.</summary>
		public static void Reset()
		{
			// Passing false means an already missing key tree raises no error.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\xxCS\Pad", false);
			System.IO.File.Delete(Store);
		}

		/// <summary>A fresh empty folder made the working directory.</summary>
		public static string TempDir()
		{
			var dir = Path.Combine(Path.GetTempPath(), "xpadtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The folder becomes the working directory, so relative file names in tests resolve
			// there.
			Directory.SetCurrentDirectory(dir);
			return dir;
		}
	}
}
