/*
 * Guesses a text file's encoding from its byte-order mark, falling back to a given encoding or, in
 * the short overloads, to Encoding.Default. The path overloads open the file read-only, pass the
 * stream to the stream overload and close it. The stream overload reads at most the first four
 * bytes and restores the stream's position.
 */
using System;
using System.Text;
using System.IO;

namespace jaltevio.util
{
	/// <summary>
	/// TxtFileEncoding 的摘要说明。
	/// </summary>
	public class TxtFileEncoding
	{
		#region 构造及析构函数
		public TxtFileEncoding()
		{
		}
		#endregion
		#region 取得编码模式 确定文件流的编码模式

		/// <summary>
		/// 通过文件路径取得编码
		/// </summary>
		/// <param name="fileName">文件路径</param>
		public static Encoding GetEncoding(string fileName)
		{
			return TxtFileEncoding.GetEncoding(fileName,Encoding.Default);
		}

		/// <summary>
		/// 通过文件流取得编码
		/// </summary>
		/// <param name="stream">文件流</param>
		public static Encoding GetEncoding(FileStream stream)
		{
			return TxtFileEncoding.GetEncoding(stream,Encoding.Default);
		}

		/// <summary>
		/// 通过文件路径取得编码
		/// </summary>
		/// <param name="fileName">文件路径</param>
		/// <param name="defaultEncoding">默认编码</param>
		public static Encoding GetEncoding(string fileName, Encoding defaultEncoding)
		{
			FileStream stream=new FileStream(fileName, FileMode.Open, FileAccess.Read);
			Encoding targetEncoding = TxtFileEncoding.GetEncoding(stream, defaultEncoding);
			stream.Close();
			return targetEncoding;
		}

		/// <summary>
		/// 通过文件流取得编码
		/// </summary>
		/// <param name="stream">文件流</param>
		/// <param name="defaultEncoding">默认编码</param>
		public static Encoding GetEncoding(FileStream stream,Encoding defaultEncoding)
		{
			Encoding targetEncoding=defaultEncoding;
			// A null stream or one shorter than two bytes returns the fallback unchanged;
			// otherwise the stream must support Seek and Length.
			if (stream != null && stream.Length >= 2)
			{
				//保存文件流的前4个字节
				byte byte1=0;
				byte byte2=0;
				byte byte3=0;
				byte byte4=0;

				//保存当前Seek位置
				long origPos = stream.Seek(0, SeekOrigin.Current);
				// The position saved just above is restored at the end, so the caller can keep
				// reading from where it was.
				stream.Seek(0, SeekOrigin.Begin);

				// The length guards keep ReadByte from returning -1, which Convert.ToByte would
				// reject; bytes past the end stay 0.
				byte1=Convert.ToByte(stream.ReadByte());
				byte2=Convert.ToByte(stream.ReadByte());
				if (stream.Length >=3)
				{
					byte3=Convert.ToByte(stream.ReadByte());
				}
				if (stream.Length >=4)
				{
					byte4=Convert.ToByte(stream.ReadByte());
				}
			
				//根据文件流的前4个字节判断Encoding
				//Unicode {0xFF, 0xFE, 0x41}
				//UTF8 = {0xEF, 0xBB, 0xBF}
				if (byte1 == 0xFE && byte2 == 0xFF)//UnicodeBe
				{
					targetEncoding = Encoding.BigEndianUnicode; 
				}
				// The third-byte test keeps FF FE FF from counting as UTF-16 little-endian. A
				// two-byte file FF FE still matches, because byte3 stays 0; EF BB BF 41 matches
				// only the UTF-8 test below.
				if (byte1 == 0xFF && byte2 == 0xFE && byte3 != 0xFF)//Unicode
				{
					targetEncoding = Encoding.Unicode;  
				}
				if (byte1 == 0xEF && byte2 == 0xBB && byte3 == 0xBF)//UTF8
				{
					targetEncoding = Encoding.UTF8;
				}

				//恢复Seek位置       
				stream.Seek(origPos, SeekOrigin.Begin);
			}
			return targetEncoding;
		}
		#endregion

	}
}
