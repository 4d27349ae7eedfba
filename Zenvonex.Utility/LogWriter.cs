/*
 * Appends timestamped lines to the console and to ZenvonexSMS.log beside the program. It writes
 * License.txt once, unless asked to replace it.
 */
using System;
using System.IO;

namespace Zenvonex.Utility
{
    public class LogWriter
    {
        static readonly object locker = new object();

        public static void WriteLog(string text)
        {
            string line = string.Format("{0}\t{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), text);
            // One lock keeps lines from different threads whole and in order across both the
            // console and the file.
            lock (locker)
            {
                Console.WriteLine(line);
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenvonexSMS.log"), line + Environment.NewLine);
            }
        }

        /// <summary>Writes the licence notice file beside the program; isRemove replaces a file that is already there.</summary>
        public static void WriteLicense(string text, bool isRemove)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.txt");
            if (isRemove)
            {
                // File.Delete does not throw when the file is absent.
                File.Delete(path);
            }
            if (!File.Exists(path))
            {
                File.WriteAllText(path, text);
            }
        }
    }
}
