/*
 * Applies a pending update: it reads a file list from updatelist.xml and copies each listed file
 * from the _upatetmp folder over the file in the working directory. Once that folder has no files
 * left, it deletes the folder and the list, then starts xPad.exe unless a matching process is
 * already running. Main never calls Application.Run, so the form is only built and hidden, and the
 * program ends when MoveFile returns. Most steps catch their own exceptions, so a failure leaves
 * files in place instead of stopping the run.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace XPadUpdater
{
  public class UpdaterForm : System.Windows.Forms.Form
  {    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    public UpdaterForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UpdaterForm));
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
      this.ClientSize = new System.Drawing.Size(292, 266);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "Cp";
      this.Text = "Cp";
    }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main() 
    {
      UpdaterForm f = new UpdaterForm();
      f.Hide();
      MoveFile();
    }    

    private static void MoveFile()
    {
      Thread.Sleep(10000);
      string fname;
      string lclpath;
      string tmppath;

      bool bMoveFail = false;

      lclpath = "updatelist.xml";
      tmppath = Directory.GetCurrentDirectory() + "\\_upatetmp";
      DataSet ds = new DataSet();
      //load up the xml into the dataset
      try
      {
        // If the list cannot be read, nothing is moved, deleted or restarted.
        ds.ReadXml( lclpath );
      }
      catch
      {
        return;
      }
      foreach (DataRow row in ds.Tables["Files"].Rows)
      {
        fname = row["file"].ToString();
        try
        {
          // The source must resolve inside the temp folder and the relative target inside the
          // working directory, so a name such as ..\x is skipped. A failed copy or delete only
          // sets bMoveFail, and the loop goes on with the next row.
          if (IsUnderFolder(tmppath + "\\" + fname, tmppath)
            && IsUnderFolder(fname, Directory.GetCurrentDirectory())
            && File.Exists(tmppath + "\\" + fname))
          {
            File.Copy(tmppath + "\\" + fname, fname, true);
            File.Delete(tmppath + "\\" + fname);
          }
        }
        catch
        {
          bMoveFail = true;
        }
      }
      try
      {
        // GetFiles counts only the folder's top level, so files left in subfolders do not block
        // the cleanup; Delete with true removes them along with the folder.
        if (Directory.GetFiles(tmppath).Length == 0)
        {
          Directory.Delete(tmppath, true);
          File.Delete(lclpath);
        }
      }
      catch
      {
      }
      
      //Restart Pad
      bool IsPadRunning = false;
      try
      {
        foreach (Process pp in Process.GetProcessesByName("xPad"))
          IsPadRunning = true;
        // Under Mono another program's process is named after the runtime (mono-sgen); Proc
        // finds xPad by its command line.
        if (!IsPadRunning)
          IsPadRunning = Array.Exists(Process.GetProcesses(), pp => jaltevio.page.Proc.RunsFile(pp, "xPad.exe"));
      }
      catch
      {
      }
      
        // If the process lookup threw, the flag stays false and a start is still tried.
        if (IsPadRunning == false)
        {
          ProcessStartInfo start = new ProcessStartInfo();
          start.FileName = "xPad.exe";
          start.Arguments = "";
          start.WorkingDirectory = Directory.GetCurrentDirectory();
          try
          {
            Process.Start( start );
          }
          catch
          {
          }
        }      
      Thread.Sleep(2000);
    }    
    
    private static bool IsUnderFolder(string path, string folder)
    {
      // Appending one separator after trimming lets C:\app match C:\app\x.dll but not
      // C:\app2\x.dll; case is ignored.
      string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Asks each process with this name to close its main window and kills the first one that
    /// refuses, returning true. A process that accepts the request is not counted, so false also
    /// covers windows that did close.
    /// </summary>
    private static bool KillProcess(string processName)
    {
      try
      {
        foreach (Process closeWindow in Process.GetProcessesByName(processName))
        {
          if (closeWindow.CloseMainWindow() == false)
          {
            closeWindow.Kill();
            return true;
          }
        }
      }
      catch
      {
        return false;
      }
      return false; 
    }   
  }
}
