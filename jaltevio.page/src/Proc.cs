/*
 * Starts and stops external processes and reads the pending-update list `updatelist.xml` from the
 * working directory. `GetStatus` decides whether that list is stale, empty or pending. It deletes
 * the list in the first two cases, so `ReadUpDateInfo` should only follow a status of 3.
 * `ReadUpDateInfo` then collects the notes and total size of the pending rows.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace jaltevio.page
{
	/// <summary>
	/// 外部程序调用类
	/// </summary>
	public class Proc
	{
		/// <summary>
		/// Relative to the current working directory; it is the same file that
		/// `UpdateUtil.SaveUpList` writes.
		/// </summary>
		private string filename = "updatelist.xml";
		private string _updateinfo = "";
		private int _updatesize = 0;
		/// <summary>
		/// 构造函数
		/// </summary>
		public Proc()
		{
		}
		//启动外部进程
		public bool StartProc(string path,string filename,string arguments)
		{
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = filename;
			psi.Arguments = arguments;
			psi.WorkingDirectory = path;
			try
			{
				Process myProcess = Process.Start(psi);
				// Disposing only releases this object's handle; the started program keeps running.
				if(myProcess != null) myProcess.Dispose();
			}
			catch
			{
				return false;
			}
			return true;
		}
		//结束进程
		public bool KillProcess(string processName)
		{
			//关闭进程
			try
			{
				Process[] myProcesses = Process.GetProcessesByName(processName);
				// Under Mono another program's process is named after the runtime (mono-sgen), so
				// the one whose command line names the program's file is taken then.
				if(myProcesses.Length==0)
					myProcesses = Array.FindAll(Process.GetProcesses(),p => RunsFile(p,processName+".exe"));
				foreach (Process thisProcess in myProcesses)
				{
					// `CloseMainWindow` returns false when there is no main window to ask, and
					// then the process is killed outright.
					if(!thisProcess.CloseMainWindow())
					{	//不能关闭时调用。
						thisProcess.Kill();
					}
				}
				// Success means at least one process matched the name.
				return myProcesses.Length > 0;
			}
			catch
			{
				return false;
			}
		}
		//进程的命令行（Linux 的 /proc）是否含有该程序文件
		internal static bool RunsFile(Process p,string file)
		{
			try
			{
				// The Linux cmdline file holds NUL-separated arguments, and each one's file name
				// is compared case-insensitively, so `/opt/app/Foo.EXE` matches `foo.exe`. Where
				// `/proc` is missing, the read throws and the result is false.
				return Array.Exists(File.ReadAllText("/proc/"+p.Id+"/cmdline").Split('\0'),a => string.Equals(Path.GetFileName(a),file,StringComparison.OrdinalIgnoreCase));
			}
			catch
			{
				return false;
			}
		}
		//判断update是否存在文件 返回值：1-要更新 2-不需要 3-有更新
		public int GetStatus()
		{
			int flag = 0;
			if(!System.IO.File.Exists(filename))
				flag = 1;
			else
			{
				// A list created more than 24 hours ago counts as stale and must be fetched again.
				if(DateTime.Now.Ticks - System.IO.File.GetCreationTime(filename).Ticks > TimeSpan.TicksPerDay)
					flag = 1;
				else
				{
					try
					{

						DataSet ds = new DataSet();
						ds.ReadXml(filename);
						// Rows with flag 0 are the files still waiting to be updated.
						if(ds.Tables["files"] == null || ds.Tables["files"].Select("flag=0").Length == 0)
							flag = 2;
						else
							flag = 3;
					}
					catch
					{
						flag = 1;
					}
				}
			}
			// States 1 and 2 remove the list so the next check starts fresh; state 3 keeps it for
			// `ReadUpDateInfo`.
			if((flag == 1 || flag == 2) && System.IO.File.Exists(filename))
				System.IO.File.Delete(filename);
			return flag;
		}
		//读取文件信息
		public void ReadUpDateInfo()
		{
			try
			{
				// Totals are cleared first; any exception is swallowed and leaves whatever was
				// summed so far.
				UpdateInfo = "";
				UpdateSize = 0;
				DataSet ds = new DataSet();
				ds.ReadXml(filename);
				foreach(DataRow dr in ds.Tables["files"].Select("flag=0"))
				{
					UpdateInfo += dr["remark"].ToString() + "\n";
					// Sizes are summed as integers, so rows with sizes 1200 and 300 give 1500.
					UpdateSize += Int32.Parse(dr["size"].ToString());
				}
			}
			catch{}
		}
		public string UpdateInfo
		{
			get{return _updateinfo;}
			set{_updateinfo = value;}
		}
		public int UpdateSize
		{
			get{return _updatesize;}
			set{_updatesize = value;}
		}
	}
}
