/*
 * Evaluates arithmetic on decimals with + - * /, brackets and negative signs. CaluFun rewrites the
 * string repeatedly: formatminus unwraps bracketed negative numbers, the first top-level bracket
 * group is evaluated recursively and replaced by its value, and a bracket-free string goes to
 * calu. calu splits it into value and operator lists, which caluvalue folds by precedence.
 * Recursion stops once the whole string parses as a decimal, and bad input ends in an exception.
 */
using System;
using System.Collections;

namespace jaltevio.util {
    /// <summary>
    /// 工具类
    /// </summary>
    public class XxUtil {
        /// <summary>
        /// 计算字符串表达的算术字符，如输入：30+25*3*(4+(6-4)*(3-1))/(1+2)/2 返回：130
        /// </summary>
        public static decimal CaluFun(string mathstring)
        {
            string value = "";
            string substr = "";
            // Turns 3*(-2) into 3*-2, which calu reads as multiplication by a negative number.
            mathstring = formatminus(mathstring, 0);
            try
            {
                return decimal.Parse(mathstring);
            }
            catch 
            {
                if (mathstring.IndexOf("(") == -1) return XxUtil.CaluFun(Convert.ToString(calu(mathstring)));
                // Example (-(-3-1)): the outer group gives -(-3-1), whose inner -3-1 evaluates to
                // -4, leaving --4; calu reads that as 4, so the input returns 4.
                substr = Word.CloseSubString(mathstring, "(", ")", false, 0);
                value = Convert.ToString(XxUtil.CaluFun(substr));
                // Replace substitutes every identical copy of the group with the one value.
                mathstring = mathstring.Replace("(" + substr + ")", value);
                return XxUtil.CaluFun(mathstring);
            }
        }

        /// <summary>
        /// 计算不带括号的表达式
        /// </summary>
        private static decimal calu(string mathstring)
        {
            // Builds parallel lists for caluvalue, with one more value than operators; a minus at
            // the start or right after an operator is read as a sign, not an operator.
            ArrayList val = new ArrayList();
            ArrayList opt = new ArrayList();
            if (mathstring.Trim().Equals("")) throw new Exception("错误的运算表达式");
            string temstr = mathstring;
            // In this copy a minus after an operator is dropped and index 0 is skipped below, so
            // 5--3 lists only [-].
            temstr = temstr.Replace("*-", "*");
            temstr = temstr.Replace("/-", "/");
            temstr = temstr.Replace("+-", "+");
            temstr = temstr.Replace("--", "-");
            for (int i = 0; i < temstr.Length; i++)
            {
                char c = temstr[i];
                if (c == '*' || c == '/' || c == '+' || c == '-')
                    //排除负数
                    if (i != 0) opt.Add(c);
            }
            temstr = mathstring;
            // Operator-minus pairs become $ and then ,- so the sign stays with the number; 2*-3
            // becomes 2,-3.
            temstr = temstr.Replace("*-", "$");
            temstr = temstr.Replace("/-", "$");
            temstr = temstr.Replace("+-", "$");
            temstr = temstr.Replace("--", "$");
            temstr = temstr.Replace("*", ",");
            temstr = temstr.Replace("/", ",");
            temstr = temstr.Replace("+", ",");
            temstr = temstr.Replace("-", ",");
            temstr = temstr.Replace("$", ",-");
            // Puts back a leading minus that the generic replacement turned into a comma: -3*2
            // becomes ,3,2 and then -3,2.
            if (temstr.Substring(0, 1).Equals(",")) temstr = "-" + temstr.Substring(1, temstr.Length - 1);
            char[] split =  ",".ToCharArray();
            string[] vals = temstr.Split(split);
            foreach (string s in vals) if (!s.Equals("")) val.Add(s);
            if (val.Count != opt.Count + 1 && val.Count >= 2) throw new Exception("错误的运算表达式");
            return caluvalue(val, opt);
        }
        /// <summary>
        /// 计算表达式的值
        /// </summary>
        /// <param name="val">数据</param>
        /// <param name="opt">操作符</param>
        private static decimal caluvalue(ArrayList val, ArrayList opt)
        {
            // Folds one operator per call and recurses on the same lists, shrinking them in place,
            // so the answer is read from val[0] afterwards. * and / come before + and -, and
            // within each pair the earlier one goes first. Example: [2, 3, 4] with [+, *] becomes
            // [2, 12] and then [14].
            int id = -1;
            decimal result = 0;
            if (opt.Count == 0)
            {
                // A single value like --4 from calu loses its double minus and reads as 4.
                if (val[0].ToString().IndexOf("--") != -1) val[0] = val[0].ToString().Replace("--", "");
                return decimal.Parse(val[0].ToString());
            }
            if ((id = opt.IndexOf('*')) != -1 && (opt.IndexOf('/') == -1 || id < opt.IndexOf('/')))
            {
                if (val.Count == id + 1) throw new Exception("错误的算术表达示");
                result = decimal.Parse(val[id].ToString()) * decimal.Parse(val[id + 1].ToString());
                opt.RemoveAt(id);
                val.RemoveAt(id);
                val.RemoveAt(id);
                val.Insert(id, result.ToString());
                caluvalue(val, opt);
            }
            else if ((id = opt.IndexOf('/')) != -1)
            {
                if (val.Count == id + 1) throw new Exception("错误的算术表达示");
                if (decimal.Parse(val[id + 1].ToString()) == 0) throw new Exception("被零除");
                result = decimal.Parse(val[id].ToString()) / decimal.Parse(val[id + 1].ToString());
                opt.RemoveAt(id);
                val.RemoveAt(id);
                val.RemoveAt(id);
                val.Insert(id, result.ToString());
                caluvalue(val, opt);
            }
            else if ((id = opt.IndexOf('+')) != -1 && (opt.IndexOf('-') == -1 || id < opt.IndexOf('-')))
            {
                if (val.Count == id + 1) throw new Exception("错误的算术表达示");
                result = decimal.Parse(val[id].ToString()) + decimal.Parse(val[id + 1].ToString());
                opt.RemoveAt(id);
                val.RemoveAt(id);
                val.RemoveAt(id);
                val.Insert(id, result.ToString());
                caluvalue(val, opt);
            }
            else if ((id = opt.IndexOf('-')) != -1)
            {
                if (val.Count == id + 1) throw new Exception("错误的算术表达示");
                result = decimal.Parse(val[id].ToString()) - decimal.Parse(val[id + 1].ToString());
                opt.RemoveAt(id);
                val.RemoveAt(id);
                val.RemoveAt(id);
                val.Insert(id, result.ToString());
                caluvalue(val, opt);
            }
            else throw new Exception("发现不可知操作符");
            return decimal.Parse(val[0].ToString());
        }
        /// <summary>
        /// Replaces each ( followed by - whose content parses as a decimal with the bare number,
        /// resuming one character past each match; 3*(-2)+(-1+4) becomes 3*-2+(-1+4).
        /// </summary>
        private static string  formatminus(string mathstring, int startindex)
        {
            int index = mathstring.IndexOf("(-", startindex);
            string substr = "";
            if (index != -1)
            {
                // An unbalanced group returns null, which fails to parse, so it is skipped like
                // any other non-number.
                substr = Word.CloseSubString(mathstring, "(", ")", false, index);
                try
                {
                    decimal.Parse(substr);
                    mathstring = mathstring.Replace("(" + substr + ")", substr);
                    mathstring = formatminus(mathstring, index + 1);
                }
                catch
                {
                    mathstring = formatminus(mathstring, index + 1);
                }
            }
            return mathstring;
        }
    }
}
