/*
 * Appends timestamped error lines to log\bug.txt under the application folder. It also checks that
 * configuration files exist and logs one line for each missing file. Callers pass their own source
 * file name and line number, which are written ahead of the message.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace VirtualMachine.Bug
{
    /// <summary>
    /// 错误日志: 写入 程序目录\log\bug.txt, VMService.UploadBugFile 从那里上传.
    /// </summary>
    public class LogClass
    {
        /// <summary>
        /// Serialises the create-and-append within this process; it does not cover other processes
        /// writing the same file.
        /// </summary>
        private static readonly object locker = new object();

        public static void WriteLog(string file, int line, string message)
        {
            // Any failure, such as a locked file or no write permission, is swallowed, so logging
            // never throws to the caller and the line is lost.
            try
            {
                string dir = Path.Combine(Application.StartupPath, "log");
                lock (locker)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "bug.txt"),
                        DateTime.Now.ToString() + " " + file + " " + line + ": " + message + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// 检查配置文件是否存在, 不存在时写日志.
    /// </summary>
    public class ConfigFileClass
    {
        public static bool IsFileExist(string path, string file, int line)
        {
            if (File.Exists(path))
                return true;
            // A missing file gives one log line, the path followed by the fixed note, and false;
            // the caller decides what to do next.
            LogClass.WriteLog(file, line, path + " 文件不存在");
            return false;
        }

        public static bool IsWebFileExist(string path, string file, int line)
        {
            // Makes the same local file check as IsFileExist.
            return IsFileExist(path, file, line);
        }
    }
}
