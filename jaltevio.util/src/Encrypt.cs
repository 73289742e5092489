/*
 * Encrypts and decrypts whole files and strings with DES, using a key and IV derived from the
 * string passed to the constructor. The constructor derives the IV text from MD5Encrypt of the raw
 * key, and the key text from the first eight characters of the key plus a fixed suffix. Each file
 * and string method re-encodes these as UTF-8 on every call and builds a fresh
 * DESCryptoServiceProvider, so those methods only read the shared fields. File methods throw on
 * failure; string methods return an error text instead.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace jaltevio.util {
    /// <summary>
    /// 加密解密类
    /// </summary>
    public class Encrypt {
        private string sIv;
        private string sKey;
        private DES des;
        private Encoding encoding = new UnicodeEncoding();
        /// <summary>
        /// 附密钥初始化
        /// </summary>
        /// <param name="sKey">密钥</param>
        public Encrypt(string sKey) {
            // The IV text comes from the key before the suffix is added and is set only here, so
            // the EncryptKey setter changes the key but not the IV.
            this.sIv = this.MD5Encrypt(sKey);
            // Appending the suffix makes the string long enough for Substring(0, 8); for example,
            // a three-character key keeps its three characters and takes the first five of the
            // suffix.
            sKey += "keysalt.example";
            this.sKey = sKey.Substring(0,8);
            des = new DESCryptoServiceProvider();
        }
        /// <summary>
        /// 获得密钥
        /// </summary>
        public string EncryptKey {
            get {
                return this.sKey;
            }
            // Stored as given, but every file and string method takes its first eight characters,
            // so a shorter value makes file methods throw and string methods return error text.
            set {
                this.sKey = value;
            }
        }
        /// <summary>
        /// 获得编码方式
        /// </summary>
        public Encoding EncodingMode {
            get {
                return encoding;
            }
            set {
                encoding = value;
            }
        }
        /// <summary>
        /// 将字符串进行MD5加密
        /// </summary>
        public string MD5Encrypt(string strText) {
            // Hashes the text's bytes under Encoding.Default and turns the 16 hash bytes back into
            // characters with that same encoding, so the result is not hex and depends on what
            // Encoding.Default is.
            MD5 m5 = new MD5CryptoServiceProvider();
            //get hash result after compute it
            byte[] inputBytes = m5.ComputeHash(Encoding.Default.GetBytes(strText));

            return Encoding.Default.GetString(inputBytes);
        }
        /// <summary>
        /// MD5解密(不可逆)
        /// </summary>
        public string MD5Decrypt(string strText) {
            MD5 m5 = new MD5CryptoServiceProvider();
            //get hash result after compute it
            byte[] inputBytes = m5.TransformFinalBlock(Encoding.Default.GetBytes(strText),0,strText.Length);
            
            return Encoding.Default.GetString(inputBytes);
        }
        #region 文件操作
        /// <summary>
        /// 文件加密
        /// </summary>
        /// <param name="m_InFilePath">输入文件地址</param>
        /// <param name="m_OutFilePath">输出文件地址</param>
        public void FileEncrypt(string m_InFilePath, string m_OutFilePath) {
            // The whole file is encrypted in memory and written only at the end. For example, a
            // 250-byte file goes in as 100, 100 and 50 bytes and comes out as 256 bytes, because
            // PKCS7 padding fills the last 8-byte block; an empty file still gives one 8-byte
            // block.
            byte[] rgbKey = null;
            byte[] rgbIV = Encoding.UTF8.GetBytes(sIv);
            try {
                rgbKey = Encoding.UTF8.GetBytes(sKey.Substring(0,8));
                //将文件读取到内存流中，密文也先写到内存，完成后才写入输出文件（输入输出可以是同一文件，出错时不占用文件）
                MemoryStream fin = new MemoryStream(File.ReadAllBytes(m_InFilePath));
                MemoryStream fout = new MemoryStream();
                fout.SetLength(0);
                //每次从文件中读取100个字节并加密
                byte[] bytIn = new byte[100];
                long lngBytesWritten = 0;
                long lngFileLength = fin.Length;
                int intBytesRead;
                //创建一个加密变换，用指定的密钥和初始化向量对数据进行加密
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                CryptoStream cs = new CryptoStream(fout, des.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                //按每次100个字节开始加密文件，直到文件加密完
                while (lngBytesWritten < lngFileLength) {
                    intBytesRead = fin.Read(bytIn, 0, 100);
                    lngBytesWritten = lngBytesWritten + intBytesRead;
                    cs.Write(bytIn, 0, intBytesRead);
                }
                //关闭流
                cs.Close();
                // Closing the CryptoStream writes the final padded block and also closes fout;
                // ToArray still works on a closed MemoryStream, which is why it can be called
                // here.
                File.WriteAllBytes(m_OutFilePath, fout.ToArray());
                fout.Close();
                fin.Close();
            }
            catch (FileNotFoundException) {
                // Only a missing input file keeps its exception type, with a new fixed message;
                // any other failure, such as a short key or an unwritable output path, becomes a
                // plain Exception.
                throw new FileNotFoundException("没有找到指定的文件");
            }
            catch (Exception) {
                throw new Exception("发生未知错误");
            }
        }
        /// <summary>
        /// 文件加密覆盖原文件
        /// </summary>
        public void FileEncrypt(string m_InOutFilePath) {
            this.FileEncrypt(m_InOutFilePath,m_InOutFilePath);
        }
        /// <summary>
        /// 文件解密
        /// </summary>
        /// <param name="m_InFilePath">输入文件地址</param>
        /// <param name="m_OutFilePath">输出文件地址</param>
        public void FileDecrypt(string m_InFilePath, string m_OutFilePath) {
            // Works like FileEncrypt but uses a decryptor. Because output is written only after
            // the final block passes its padding check, a failure leaves the output path
            // untouched, even when it is the input file.
            byte[] rgbKey = null;
            byte[] rgbIV = Encoding.UTF8.GetBytes(sIv);
            try {
                rgbKey = Encoding.UTF8.GetBytes(sKey.Substring(0, 8));
                //创建一个需要解密的内存流 
                MemoryStream fin = new MemoryStream(File.ReadAllBytes(m_InFilePath));
                //创建一个包含解密信息的内存流，解密完成后才写入输出文件（输入输出可以是同一文件，密钥错误时原文件不变）
                MemoryStream fout = new MemoryStream();
                fout.SetLength(0);
                //每次解密100个字节
                byte[] bytIn = new byte[100];
                long lngBytesWritten = 0;
                long lngFileLength = fin.Length;
                int intBytesRead;
                
                DES des = new DESCryptoServiceProvider();
                CryptoStream cs = new CryptoStream(fout, des.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                while (lngBytesWritten < lngFileLength) {
                    intBytesRead = fin.Read(bytIn, 0, 100);
                    lngBytesWritten = lngBytesWritten + intBytesRead;
                    cs.Write(bytIn, 0, intBytesRead);
                }
                cs.Close();
                File.WriteAllBytes(m_OutFilePath, fout.ToArray());
                fout.Close();
                fin.Close();
               
            }
            catch (FileNotFoundException) {
                throw new FileNotFoundException("没有找到指定的文件");
            }
            catch (Exception) {
                throw new Exception("密钥错误");
            }
        }
        /// <summary>
        /// 文件解密覆盖原文件
        /// </summary>
        /// <param name="m_InOutFilePath">输入文件地址</param>
        public void FileDecrypt(string m_InOutFilePath) {
            this.FileDecrypt(m_InOutFilePath,m_InOutFilePath);
        }
        #endregion
        #region 字符操作
        /// <summary>
        /// 将字符串转换成加密后的base64的字符串
        /// </summary>
        /// <param name="strText">需要加密的字符串</param>
        public string StringEncrypt(string strText) {
            // Encrypts the UTF-8 bytes and returns Base64; for example, 3 input bytes pad to 8,
            // giving 12 Base64 characters. On failure it returns "error:" plus the message and a
            // carriage return rather than throwing.
            byte[] rgbKey = null;
            byte[] rgbIV = Encoding.UTF8.GetBytes(sIv);
            try {
                rgbKey = Encoding.UTF8.GetBytes(sKey.Substring(0,8));
                DESCryptoServiceProvider dsp = new DESCryptoServiceProvider();
                byte[] inputBytes = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, dsp.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cs.Write(inputBytes, 0, inputBytes.Length);
                // FlushFinalBlock writes the padded last block into ms; without it, ToArray would
                // lack that block.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception e) {
                return "error:" + e.Message + "\r";
            }
        }
        /// <summary>
        /// 将加密后的base64的字符串解密成明文
        /// </summary>
        /// <param name="strText">需要解密的字符串</param>
        public string StringDecrypt(string strText) {
            // Reverses StringEncrypt. Input that is not valid Base64, or that fails the padding
            // check under this key, returns the same "error:" text instead of throwing.
            byte[] rgbKey = null;
            byte[] rgbIV =  Encoding.UTF8.GetBytes(sIv);
            try {
                byte[] inputBytes = Convert.FromBase64String(strText);
                rgbKey = Encoding.UTF8.GetBytes(sKey.Substring(0, 8));
                DESCryptoServiceProvider dsp = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, dsp.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);

                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                Encoding encoding = new UTF8Encoding();
                return encoding.GetString(ms.ToArray());
            }
            catch (Exception e) {
                return "error:" + e.Message + "\r";
            }
        }
        #endregion

    }//class
}
