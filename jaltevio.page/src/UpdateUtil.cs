/*
 * Drives an online update in two steps. `GetUpInfo` downloads the latest `FileInformation.xml`,
 * then one of the `GetUpList` overloads reads it and compares each listed file's versions with the
 * installed file. Those overloads write the readable notes to `UpDate.log` and save the files that
 * need updating to `updatelist.xml` through `SaveUpList`. Once that save succeeds, the downloaded
 * `FileInformation.xml` is deleted. `IsNewer` provides the version ordering used throughout.
 */
using System;
using System.Data;
using System.Net;
using System.IO;
using System.Collections;
using System.Diagnostics;
using Microsoft.Win32;


namespace jaltevio.page
{
	/// <summary>
	///更新工具类 
	/// </summary>
	public class UpdateUtil
	{
		/// <summary>
		/// `GetUpList` reads this name relative to the current directory, which is where
		/// `GetUpInfo` saves it.
		/// </summary>
		string fileinfo = "FileInformation.xml";		//下载文件

		//构造
		public UpdateUtil()
		{
		}
		//获取网站最新FileInformation.xml文件
		//bool 成功、失败
		public bool GetUpInfo()
		{
			// Fallback address, tried only when the local copy can't be read or every address
			// listed in it fails.
			string WebPath = "https://updates.example/xPad/" + fileinfo;	//网站地址
			string FileName = System.IO.Directory.GetCurrentDirectory()+ "\\" + fileinfo;//本地地址
			try
			{
				DataSet ds = new DataSet();
				// The previous local copy supplies the list of update sites, and a successful
				// download overwrites that same file.
				ds.ReadXml(FileName);
				DataTable dtWebPath = ds.Tables["WebPath"];	
				//遍和更新网址 
				foreach(DataRow dr in dtWebPath.Rows)
				{
					// The first site that downloads successfully wins; a missing table or column
					// throws and falls through to the fallback.
					if(DownLoadFile(dr["Url"].ToString() + "/" + fileinfo,FileName))
						return true;
				}
			}
			catch{}
			 
			//下载地址
			if(DownLoadFile(WebPath,FileName))
				return true;
			else
				return false;
		}

		//是否有更新
		//int 0-无更新 1-有更新 2-出现异常
		public int GetUpList(int old)
		{
			ArrayList arrList = new ArrayList();//更新信息列表
			try
			{
				DataSet ds = new DataSet();
				ds.ReadXml(fileinfo);	//读文件 FileInformation.xml
				DataTable dtFiles = ds.Tables["Files"];	//读取Urls对最新的表
				string[,] strTemp;
				string CurrentPath = System.IO.Directory.GetCurrentDirectory();
				string filename = "",localname = "",localver = "",newver="",size="";
				string remark="";
				bool hasUp = false;
				Hashtable htFile = new Hashtable();
				string strLastVer="";

				// The log is recreated on every run.
				StreamWriter log = System.IO.File.CreateText("UpDate.log");
				log.WriteLine("===============================================================================");
				log.WriteLine("                       《xPad 便签记事本》在线更新日志");
				log.WriteLine("===============================================================================");
				int no=0;

				foreach(DataRow dr in dtFiles.Rows)
				{
					#region 写本次的更新日志
					// Only non-blank remarks are numbered, so remarks "a", "" and "b" are logged
					// as "1、a" and "2、b".
					if(dr["remark"].ToString().Trim()!="")
					{
						no++;
						remark=no.ToString()+"、"+ dr["remark"].ToString().Trim();
						log.WriteLine(remark);
					}
					filename = dr["file"].ToString().Trim();
					//记录需要检查的文件名
					if(!htFile.Contains(filename))
						htFile[filename]=filename;
					//查找最新版本
					if(IsNewer(dr["Ver"].ToString(),strLastVer))
						strLastVer=dr["Ver"].ToString();
					#endregion
				}
				//写日志结尾
				log.WriteLine("===============================================================================");
				log.WriteLine("                        最后更新日期："+DateTime.Now.ToString());
				log.WriteLine("                        最新版本："+strLastVer);
				log.WriteLine("===============================================================================");
				log.Close();
				/*截止到这里是存日志*/


				foreach(DictionaryEntry de in htFile)
				{
					hasUp = false;				
					remark = "";
					newver = "";
					size="";
					
					filename = (string)de.Value;
					localname = CurrentPath + "\\" + filename;	//本程序版本
					if(System.IO.File.Exists(localname))
					{
						FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(localname);
						localver = myFileVersionInfo.FileMajorPart.ToString()+"."+myFileVersionInfo.FileMinorPart.ToString()+ "."+myFileVersionInfo.FileBuildPart.ToString()+"."+myFileVersionInfo.FilePrivatePart;
					}
					else
						localver = "";					

					// Quotes are doubled so a file name containing an apostrophe doesn't break the
					// filter expression.
					foreach(DataRow dr in dtFiles.Select("file='" + filename.Replace("'", "''") + "'"))
					{
						// Remarks from every version newer than the installed one are accumulated,
						// but the size comes only from the newest row. With local 1.2 and rows 1.3
						// (size 100) and 1.10 (size 250), both count and the size is 250.
						if(!IsNewer(dr["ver"].ToString().Trim(),localver)) continue;
						hasUp = true;				

						remark = remark + dr["remark"].ToString().Trim() + "\n";
						if(IsNewer(dr["ver"].ToString().Trim(),newver))
						{
							newver = dr["ver"].ToString().Trim();
							size = dr["size"].ToString();
						}
					}
					if (hasUp)
					{
						// Each entry holds name, remarks and size, the shape `SaveUpList` reads.
						strTemp = new string[1,3];
						strTemp[0,0] = filename;
						strTemp[0,1] = remark;
						strTemp[0,2] = size;
						arrList.Add(strTemp);
					}
				}
				

				//若有有效文件则保存文件
				if(SaveUpList(arrList,ds.Tables["WebPath"]))
				{
					try{System.IO.File.Delete(fileinfo);}catch{}
					if(arrList.Count>0)
						return 1;
					else
						return 0;
				}
				else
					return 2;
			}
			catch
			{
				return 2;
			}
		}

		/// <summary>
		/// Skips the per-file check when the `LastVer` table's first version equals the `LastUpVer`
		/// value stored in the registry, returning 0.
		/// </summary>
		public int GetUpList()
		{

			//读系统最后更新版本和最后下载版本

			RegistryKey regKey;
			string curver = "";	//本系统版本
			try
			{
				regKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\xxCS\\Pad\\Start",true);
				if(regKey != null)
				{
					if(regKey.GetValue("LastUpVer")!=null)
						curver = regKey.GetValue("LastUpVer").ToString();
				}
				regKey.Close();
			}
			catch{}
			
			//读文件版本 FileInformation.xml
			string lastVer = "" ;						//更新最新版本
			DataSet ds = new DataSet();
			// This read sits outside any try, so a missing or unreadable file throws to the caller
			// instead of returning 2.
			ds.ReadXml(fileinfo);
			try
			{
				DataTable dtLastVer = ds.Tables["LastVer"];
				// Without a `LastVer` table the version stays empty, which matches a registry with
				// no stored value.
				lastVer = dtLastVer.Rows[0]["Ver"].ToString();//从最新的信息中读取最新版本
			}
			catch{}

			if(lastVer == curver)
			{
				try{System.IO.File.Delete(fileinfo);}catch{}
				return 0;
			}
			else
			{
				try
				{
					ArrayList arrFiles = new ArrayList();	//同时下载多个文件
					DataTable dtFiles = ds.Tables["Files"];	//读取Urls对最新的表
					string filetemp = "";
					// File names are kept in first-seen order.
					foreach(DataRow dr in dtFiles.Rows)
					{
						filetemp = dr["file"].ToString().Trim();
						if(!arrFiles.Contains(filetemp))
							arrFiles.Add(filetemp);
					}

					string[,] strTemp;
					string CurrentPath = System.IO.Directory.GetCurrentDirectory();
					string filename = "",localname = "",localver = "",newver="",size="";
					string remark="";
					bool hasUp = false;
					ArrayList arrRemark = new ArrayList();
					ArrayList arrList = new ArrayList();	//更新信息列表

					for(int id=0;id<arrFiles.Count;id++)
					{
						hasUp = false;				
						remark = "";
						newver = "";
						size="";
						
						filename = arrFiles[id].ToString();
						localname = CurrentPath + "\\" + filename;	//本程序版本
						if(System.IO.File.Exists(localname))
						{
							FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(localname);
							localver = myFileVersionInfo.FileMajorPart.ToString()+"."+myFileVersionInfo.FileMinorPart.ToString()+ "."+myFileVersionInfo.FileBuildPart.ToString()+"."+myFileVersionInfo.FilePrivatePart;
						}
						else
							localver = "";					

						foreach(DataRow dr in dtFiles.Select("file='" + filename.Replace("'", "''") + "'"))
						{
							if(!IsNewer(dr["ver"].ToString().Trim(),localver)) continue;
							hasUp = true;				

							remark = remark + dr["remark"].ToString().Trim() + "\n";
							if(dr["remark"].ToString().Trim()!="")
								arrRemark.Add(dr["remark"].ToString().Trim());
							if(IsNewer(dr["ver"].ToString().Trim(),newver))
							{
								newver = dr["ver"].ToString().Trim();
								size = dr["size"].ToString();
							}
						}
						if (hasUp)
						{
							strTemp = new string[1,3];
							strTemp[0,0] = filename;
							strTemp[0,1] = remark;
							strTemp[0,2] = size;
							arrList.Add(strTemp);
						}
					}
					// Appends to the existing log instead of recreating it.
					StreamWriter log = new StreamWriter("UpDate.log",true);
					for(int nn=0;nn<arrRemark.Count;nn++)
						log.WriteLine("☆ "+ arrRemark[nn].ToString());
					log.WriteLine("===============================================================================");
					log.WriteLine("                        最后更新日期："+DateTime.Now.ToString());
					log.WriteLine("                        最新版本："+lastVer);
					log.WriteLine("===============================================================================");
					log.Close();


					//若有有效文件则保存文件，保存成功后才记下最后更新版本号
					if(SaveUpList(arrList,ds.Tables["WebPath"]))
					{
						// The version is recorded only after the list is saved, so a failed save
						// leads to a full comparison on the next run.
						regKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\xxCS\\Pad\\Start");
						regKey.SetValue("LastUpVer",lastVer);
						regKey.Close();
						try{System.IO.File.Delete(fileinfo);}catch{}
						if(arrList.Count>0)
							return 1;
						else
							return 0;
					}
					else
						return 2;
				}
				catch
				{
					return 2;
				}
			}
		}
		
		//启动程序
		public bool StartProc(string filename,string arguments)
		{
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = filename;				//启动的外部程序名
			psi.Arguments = arguments;				//传输的参数
			// The program starts in the current directory, where the updated files live.
			psi.WorkingDirectory = System.IO.Directory.GetCurrentDirectory();
			try
			{
				Process myProcess = Process.Start(psi);
				if(myProcess != null) myProcess.Dispose();
			}
			catch
			{
				return false;
			}
			return true;
		}
		//版本号比较：按各段的数字比较（1.10 比 1.9 新），不是版本号时按字符串比较（空串最旧）
		private static bool IsNewer(string ver,string than)
		{
			Version v1,v2;
			// When both strings parse as versions they compare part by part, so "1.10" is newer
			// than "1.9". Otherwise a string comparison is used, which puts "" below any non-empty
			// string.
			if(Version.TryParse(ver,out v1) && Version.TryParse(than,out v2))
				return v1 > v2;
			return ver.CompareTo(than) > 0;
		}
		/************************************************************************/
		/* 下载文件
		/* string WebPath - 下载网站完整路径
		/* string FileName - 本地文件名
		/* bool true - 成功 false - 失败
		/* 
		/************************************************************************/
		public bool DownLoadFile(string WebPath,string FileName)
		{
			HttpWebResponse Httpresponse = null;
			FileStream file = null;
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(WebPath);
				Httpresponse = (HttpWebResponse)webRequest.GetResponse();

				Stream myStream = Httpresponse.GetResponseStream();
				// The buffer is sized from the response's declared content length.
				byte[] btArray = new byte[Httpresponse.ContentLength];
				int Size = myStream.Read(btArray, 0, btArray.Length);

				// `FileMode.Create` truncates any existing file, so the old copy is replaced only
				// after a response has arrived.
				file = new FileStream(FileName, FileMode.Create, FileAccess.Write); 
			
				while (Size > 0) 
				{
					file.Write(btArray, 0,Size); 
					Size = myStream.Read(btArray,0,Size);
					System.Threading.Thread.Sleep(10); //每次读取后休息10毫秒，避免占用过多的CPU 
				}  
				file.Close();

				Httpresponse.Close();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				//出错时也关闭文件和连接
				if(file != null) file.Close();
				if(Httpresponse != null) Httpresponse.Close();
			}
		}
		/*
		 * 保存要更新的文件到updatelist.xml
		 *
		 * arrlist                  [,] 第一位为文件名，第二位为更新说明 第三位为文件大小
		 *
		 */
		private bool SaveUpList(ArrayList arrList,DataTable dtWeb)
		{
			try
			{
				DataRow dr;
				// `Proc` later looks these tables up as "files"; DataSet table lookup ignores case
				// when the name is unique.
				DataTable dt = new DataTable("WebPath");
				DataTable dt1 = new DataTable("Files");
				//写更新网站列表
				dt.Columns.Add("url");
				foreach(DataRow drweb in dtWeb.Rows)
				{
					dr = dt.NewRow();
					dr["url"] = drweb["url"].ToString();
					dt.Rows.Add(dr);
				}

				//写更新文件列表
				dt1.Columns.Add("file");
				dt1.Columns.Add("remark");
				dt1.Columns.Add("size");
				dt1.Columns.Add("flag");
			
				string[,] tmp;
				for(int i = 0;i<arrList.Count;i++)
				{
					dr = dt1.NewRow();
					tmp = ((string[,])arrList[i]);
					dr["file"] = tmp[0,0];
					dr["remark"] = tmp[0,1];
					dr["size"] = tmp[0,2];	//文件大小
					// Flag 0 marks every saved file as pending, which is what `Proc` selects.
					dr["flag"] = "0";
					dt1.Rows.Add(dr);
				}
				DataSet dsUp = new DataSet();
				dsUp.Tables.Add(dt);
				dsUp.Tables.Add(dt1);
				// Written to the current directory, replacing the previous list.
				dsUp.WriteXml("updatelist.xml");//写更新app名，文件保存为 updatelist.xml
				
				return true;
			}
			catch{return false;}
		}



	}
}
