/*
 * Returns the first balanced group that opens at or after a start index, counting nesting of
 * one-character delimiters, with or without the delimiters; it returns null when no opener exists
 * or the group never closes.
 */
using System;
using System.Text;

namespace jaltevio.util
{
    /// <summary>
    /// 单词辅助类
    /// </summary>
    public class Word
    {

        /// <summary>
        /// 求闭合的子字符串
        /// </summary>
        /// <param name="include">包括分割字符</param>
        public static string CloseSubString(string str, string beginchar, string endchar
           , bool include, int startindex)
        {  
            int length = str.Length;
            StringBuilder returnstr = new StringBuilder("");
            int index = str.IndexOf(beginchar, startindex);
            int bracketscount = 0;
            if (index == -1) return null;
            for (; index < length; index++)
            {
                if (str[index].ToString().Equals(beginchar))
                {
                    bracketscount++;
                }
                else if (str[index].ToString().Equals(endchar))
                {
                    bracketscount--;
                }
                returnstr.Append(str[index]);
                // Example: from index 0 in 30+25*3*(4+(6-4)*(3-1))/(1+2)/2, the scan opens at
                // index 8, returns to depth 0 at the matching close and gives 4+(6-4)*(3-1)
                // without delimiters.
                if (bracketscount == 0)
                {
                    break;
                }
            }
            if (bracketscount != 0) return null;
            if (include) return returnstr.ToString();
            else
            {
                string result = returnstr.ToString();
                return result.Substring(1, result.Length - 2);
            }
        }
    }
}
