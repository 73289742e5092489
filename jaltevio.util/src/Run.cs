/*
 * Entry point that evaluates a fixed nested expression with XxUtil.CaluFun, prints it as
 * expression=value and then waits for console input.
 */
using System;

namespace jaltevio.util {
    /// <summary>
    /// 测试类
    /// </summary>
    public class Run {
        [STAThread]
        private static void Main(System.String[] args) {
            string test = Word.CloseSubString("30+25*3*(4+(6-4)*(3-1))/(1+2)/2", "(",")",false,0);
            test = "(-(-3-1))";
            Console.WriteLine( "{0}={1}",test, XxUtil.CaluFun(test));
            Console.Read();
        }
    }//class
}
