/*
 * Reads and edits Serv-U's ServUDaemon.ini through the Win32 private-profile functions, wrapped by
 * the nested IniFile class. Users are listed in section Domain1 as keys User1, User2, … holding
 * "name|flag|0", and each user's settings live in a section named "USER=name|1". Every lookup
 * walks User1 upward and stops at the first empty value. For that reason DeleteUser moves later
 * entries down to close the gap it leaves. ServUser carries a user's values and builds the salted
 * password hash and the byte quota. No state is kept between calls; each method rebuilds the file
 * path and opens it anew.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace VirtualMachine.ServUControlClass
{
    public sealed class ServUManager
    {
        #region 修改INI文件的类

        /// <summary>
        /// Thin wrapper over kernel32 profile calls. Every read and write goes to the file by path,
        /// so there is no cache to refresh after another method edits it.
        /// </summary>
        private class IniFile
        {
            public string path;
            //写INI文件 
            [System.Runtime.InteropServices.DllImport("kernel32")]
            private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

            //读INI文件                                     
            [System.Runtime.InteropServices.DllImport("kernel32")]
            private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

            public IniFile(string INIPath)
            {
                path = INIPath;
            }

            /// <summary>
            /// 写INI文件
            /// </summary>
            /// <param name="Section">The section.</param>
            /// <param name="Key">The key.</param>
            /// <param name="Value">The value.</param>
            public void IniWriteValue(string Section, string Key, string Value)
            {
                // Passing null as Value makes WritePrivateProfileString delete the key. DeleteUser
                // and StartUser rely on that to remove entries.
                WritePrivateProfileString(Section, Key, Value, this.path);
            }

            /// <summary>
            /// 读取INI文件
            /// </summary>
            /// <param name="Section">The section.</param>
            /// <param name="Key">The key.</param>
            /// <returns></returns>
            public string IniReadValue(string Section, string Key)
            {
                // A missing key returns the "" default, which every User-list loop treats as the
                // end of the list. Values longer than the 255-character buffer come back
                // truncated.
                System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
                GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
                return temp.ToString();
            }

        }
        #endregion
        /// <summary>
        /// 创建FTP用户
        /// </summary>
        /// <param name="user">用户对象</param>
        /// <param name="servUPath">Serv-U很目录绝对路径（这里是C:\ProgramFiles\Serv-U\，此路径可从通用方式进行读取Serv_ 的安装目录,因用户系统路径不同，安装位置可能不同）</param>
        /// <returns>true操作成功，false操作失败</returns>
        public static bool CreateUser(ServUser user, string servUPath)
        {
            // Rejects names or directories that would break the '|'-separated entries or the
            // "USER=name|1" section header.
            if (HasIniDelimiter(user.UserName, true) || HasIniDelimiter(user.HomeDir, false))
            {
                return false;
            }
            string servUFile = servUPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);
            int i = 0;
            string uInfo = string.Empty;

            // When the loop ends, i is the first free number. With User1 to User3 filled, i is 4
            // and the new entry becomes User4; a name already listed returns false before anything
            // is written.
            while (true)
            {
                i++;
                uInfo = a.IniReadValue("Domain1", "User" + i.ToString());
                if (uInfo.Length == 0)
                    break;
                if (uInfo.StartsWith(user.UserName + "|"))
                {
                    return false;
                }
            }
            // Every method that changes users sets GLOBAL ReloadSettings=True along with its
            // edits.
            a.IniWriteValue("GLOBAL", "ReloadSettings", "True");
            //添加用户领域
            a.IniWriteValue("Domain1", "User" + i.ToString(), user.UserName + "|1|0");
            string key = string.Format("USER={0}|1", user.UserName);
            a.IniWriteValue(key, "Password", user.Password);
            a.IniWriteValue(key, "HomeDir", user.HomeDir);
            a.IniWriteValue(key, "MaxNrUsers", "5");
            a.IniWriteValue(key, "RelPaths", "1");
            a.IniWriteValue(key, "ChangePassword", "1");
            // Quota is "1|bytes|616995". SpaceSize returns 1000000000000 when no size was set, so
            // spaceSize 0 gives "1|1000000000000|616995".
            a.IniWriteValue(key, "DiskQuota", string.Format("1|{0}|616995", user.SpaceSize));//设置空间大小
            a.IniWriteValue(key, "SpeedLimitUp", "204800");

            a.IniWriteValue(key, "SpeedLimitDown", "204800");

            a.IniWriteValue(key, "Timeout", "1800");
            a.IniWriteValue(key, "SessionTimeOut", "1800");
            a.IniWriteValue(key, "Access1", String.Format("{0}|RWAMLCDP", user.HomeDir));

            return true;
        }

        /// <summary>
        /// Section names also exclude '[' and ']' because the user name sits inside the section
        /// header. CR, LF and NUL would split or end a line. A null value counts as clean.
        /// </summary>
        private static bool HasIniDelimiter(string value, bool usedInSectionName)
        {
            char[] delimiters = usedInSectionName
                ? new char[] { '|', '[', ']', '\r', '\n', '\0' }
                : new char[] { '|', '\r', '\n', '\0' };
            return value != null && value.IndexOfAny(delimiters) >= 0;
        }
        /// <summary>
        /// 判断某个用户是否存在
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="servUPath"></param>
        /// <returns></returns>
        public static bool IsExists(string userName, string servUPath)
        {
            string servUFile = servUPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);
            int i = 0;
            string uInfo = string.Empty;
            while (true)
            {
                i++;
                uInfo = a.IniReadValue("Domain1", "User" + i.ToString());
                if (uInfo.Length == 0)
                    return false;
                // Appending "|" stops "bob" from matching "bobby|1|0", because the name must end
                // exactly at the first field separator.
                if (uInfo.StartsWith(userName + "|"))
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// 读取某个用户的密码
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="servUPath">路径</param>
        /// <returns></returns>
        public static string ReadPassword(string userName, string servUPath)
        {
            string servUFile = servUPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);
            // Returns the stored form, a two-letter prefix followed by the hash, not the plain
            // password; a missing user yields "".
            string key = "USER={0}|1";
            key = string.Format(key, userName);
            return a.IniReadValue(key, "Password");
        }
        /// <summary>
        /// 转换用户密码
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="sysPath">Serv-U很目录绝对路径（这里是C:\ProgramFiles\Serv-U\，此路径可从通用方式进行读取）</param>
        /// <param name="newPWD">新密码</param>
        public static void ChangePassword(string name, string sysPath, string newPWD)
        {

            string servUFile = sysPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);

            string key = "USER={0}|1";
            key = string.Format(key, name);
            // A fresh random prefix is generated, so the same password stores a different string
            // each time.
            ServUser s = new ServUser();
            s.SetPasswordMD5(newPWD);
            a.IniWriteValue("GLOBAL", "ReloadSettings", "True");
            a.IniWriteValue(key, "Password", s.Password);
        }
        /// <summary>
        /// 更改用户空间大小
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="servUPath">Serv-U很目录绝对路径（这里是C:\ProgramFiles\Serv-U\，此路径可从通用方式进行读取）</param>
        /// <param name="size">空间大小 单位M</param>
        public static void ChangeSpaceSize(string name, string servUPath, string size)
        {
            string servUFile = servUPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);

            string key = "USER={0}|1";
            key = string.Format(key, name);
            string SpaceSize = a.IniReadValue(key, "DiskQuota");
            a.IniWriteValue("GLOBAL", "ReloadSettings", "True");
            // A missing or malformed DiskQuota becomes "1", "", "0", keeping quota enabled with 0
            // used.
            string[] spaces = SpaceSize.Split('|');
            if (spaces.Length < 3)
            {
                spaces = new string[] { "1", "", "0" };//没有DiskQuota时启用配额，已用空间为0
            }
            // Size is in MB: "50" gives 52428800 bytes. "0" becomes 1000000000000, and non-numeric
            // text makes long.Parse throw.
            long s = long.Parse(size) * 1024 * 1024;
            if (s == 0)
            {
                s = 1000000000000;
            }
            size = s.ToString();

            // Only the middle field changes: "1|104857600|616995" with size "50" becomes
            // "1|52428800|616995".
            size = spaces[0] + "|" + size + "|" + spaces[2];

            a.IniWriteValue(key, "DiskQuota", size);//设置空间大小
        }


        /// <summary>
        /// Collects all names from Domain1 first, then reads each user's section to fill a
        /// ServUser.
        /// </summary>
        public static List<ServUser> GetUsersInfo(string servUPath)
        {

            servUPath = servUPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUPath);


            List<string> Users = new List<string>();


            int i = 0;
            string uName = string.Empty;
            while (true)
            {
                i++;
                uName = a.IniReadValue("Domain1", "User" + i.ToString());
                if (uName.Length == 0)
                    break;
                // The name is everything before the first '|', so each Domain1 entry must contain
                // '|'.
                Users.Add(uName.Substring(0, uName.IndexOf('|')));
            }

            List<ServUser> sus = new List<ServUser>();

            foreach (string uu in Users)
            {
                ServUser su = new ServUser();
                su.UserName = uu;
                string key = string.Format("USER={0}|1", su.UserName);
                su.Password = a.IniReadValue(key, "Password");
                su.HomeDir = a.IniReadValue(key, "HomeDir");

                string sizeInfo = a.IniReadValue(key, "DiskQuota");
                if (sizeInfo.Length != 0)
                {
                    string[] spaces = sizeInfo.Split('|');
                    // The second DiskQuota field is the byte limit. An empty DiskQuota stores 0,
                    // which the SpaceSize getter reports as 1000000000000.
                    su.SpaceSize = long.Parse(spaces[1]);
                }
                else
                {
                    su.SpaceSize = 0;
                }


                sus.Add(su);
            }
            return sus;
        }
        /// <summary>
        /// 停用用户
        /// </summary>
        /// <param name="user">用户名</param>
        /// <param name="sysPath">Serv-U很目录绝对路径（这里是C:\ProgramFiles\Serv-U\，此路径可从通用方式进行读取）</param>
        public static void StopUser(string user, string sysPath)
        {
            // Sets the Domain1 flag to 0 and writes Enable=0 for the first entry whose name
            // matches; an unknown user changes only ReloadSettings.
            string servUFile = sysPath + "/ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);
            a.IniWriteValue("GLOBAL", "ReloadSettings", "True");
            int i = 0;
            string uInfo = string.Empty;
            while (true)
            {
                i++;
                uInfo = a.IniReadValue("Domain1", "User" + i.ToString());
                if (uInfo.Length == 0)
                    break;
                if (uInfo.StartsWith(user + "|"))
                {
                    a.IniWriteValue("Domain1", "User" + i.ToString(), user + "|0|0");
                    a.IniWriteValue(string.Format("USER={0}|1", user), "Enable", "0");
                    break;
                }
            }
        }

        public static void StartUser(string user, string sysPath)
        {
            // Reverses StopUser by setting the flag back to 1 and deleting the Enable key rather
            // than writing a value.
            string servUFile = sysPath + "/ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);
            a.IniWriteValue("GLOBAL", "ReloadSettings", "True");
            int i = 0;
            string uInfo = string.Empty;
            while (true)
            {
                i++;
                uInfo = a.IniReadValue("Domain1", "User" + i.ToString());
                if (uInfo.Length == 0)
                    break;
                if (uInfo.StartsWith(user + "|"))
                {
                    a.IniWriteValue("Domain1", "User" + i.ToString(), user + "|1|0");
                    a.IniWriteValue(string.Format("USER={0}|1", user), "Enable", null);
                    break;
                }
            }
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="UserName">用户名</param>
        /// <param name="servUPath">Serv-U很目录绝对路径（这里是C:\ProgramFiles\Serv-U\，此路径可从通用方式进行读取）</param>
        /// <returns>true操作成功，false操作失败</returns>
        public static bool DeleteUser(string UserName, string servUPath)
        {
            // Returns true after removing the first matching user, or false if the scan reaches an
            // empty User key first.
            string servUFile = servUPath + "\\ServUDaemon.ini";
            IniFile a = new IniFile(servUFile);
            int i = 0;
            string uInfo = string.Empty;

            while (true)
            {
                i++;
                uInfo = a.IniReadValue("Domain1", "User" + i.ToString());
                // Each scanned entry is printed to the console, followed by a notice for the one
                // being removed.
                System.Console.WriteLine(uInfo);
                if (uInfo.Length == 0)
                    break;
                if (uInfo.StartsWith(UserName + "|"))
                {
                    System.Console.WriteLine(uInfo + " will be delete");
                    a.IniWriteValue("GLOBAL", "ReloadSettings", "True");

                    // The Domain1 entry and each known key of the user's section are deleted
                    // through null writes.
                    a.IniWriteValue("Domain1", "User" + i.ToString(), null);
                    string key = string.Format("USER={0}|1", UserName);
                    a.IniWriteValue(key, "Password", null);
                    a.IniWriteValue(key, "HomeDir", null);
                    a.IniWriteValue(key, "MaxNrUsers", null);
                    a.IniWriteValue(key, "RelPaths", null);
                    a.IniWriteValue(key, "ChangePassword", null);
                    a.IniWriteValue(key, "DiskQuota", null);
                    a.IniWriteValue(key, "SpeedLimitUp", null);
                    a.IniWriteValue(key, "SpeedLimitDown", null);
                    a.IniWriteValue(key, "Timeout", null);
                    a.IniWriteValue(key, "SessionTimeOut", null);
                    a.IniWriteValue(key, "Access1", null);
                    a.IniWriteValue(key, "Enable", null);

                    // Later entries move down one number so the list has no gap. With User1 to
                    // User4 and User2 deleted, User3 goes to User2, User4 goes to User3, and User4
                    // is removed.
                    for (; ; )
                    {
                        i++;
                        int b = i - 1;
                        uInfo = a.IniReadValue("Domain1", "User" + i.ToString());
                        if (uInfo.Length == 0)
                        {
                            break;
                        }
                        a.IniWriteValue("Domain1", "User" + b.ToString(), uInfo);
                        a.IniWriteValue("Domain1", "User" + i.ToString(), null);
                    }
                    return true;
                }


            }

            return false;
        }

        /// <summary>
        /// Plain holder for one user's values. Password is meant to be set through SetPasswordMD5
        /// and quota through SetSpaceSizeMB when creating users.
        /// </summary>
        public class ServUser
        {
            private string _UserName;
            private string _Password;
            private string _HomeDir;
            private long _SpaceSize;

            /// <summary>
            /// 用户空间大小 如果用户没有填写此项指，系统默认为1000000000000
            /// </summary>
            public long SpaceSize
            {
                get
                {
                    // A stored 0 is reported as 1000000000000, so unset quotas are written as that
                    // value.
                    return (_SpaceSize == 0 ? 1000000000000 : _SpaceSize);
                }
                set
                {
                    _SpaceSize = value;
                }
            }
            /// <summary>
            /// 用户主目录 required
            /// </summary>
            public string HomeDir
            {
                get
                {
                    return _HomeDir;
                }
                set
                {
                    _HomeDir = value;
                }
            }
            /// <summary>
            /// 用户名 required
            /// </summary>
            public string UserName
            {
                get
                {
                    return _UserName;
                }
                set
                {
                    _UserName = value;
                }
            }
            /// <summary>
            /// 用户密码 required
            /// </summary>
            public string Password
            {
                get
                {
                    return _Password;
                }
                set
                {
                    _Password = value;
                }
            }

            /// <summary>
            /// 指定空间大小 指定大小为M 
            /// </summary>
            /// <param name="value">指定空间大小 指定为M</param>
            public void SetSpaceSizeMB(int value)
            {
                // The cast to long comes before the multiplications, so large inputs do not
                // overflow int: 100 MB becomes 104857600.
                _SpaceSize = (long)value * 1024 * 1024;
            }
            /// <summary>
            /// 设置用户密码
            /// </summary>
            /// <param name="value"></param>
            public void SetPasswordMD5(string value)
            {
                // Stores a random two-letter prefix plus the uppercase MD5 of prefix and password.
                _Password = CreateCryPassword(ServUser.GetRandomString(), value);
            }

            #region 构造随机字符串生成函数
            /// <summary>
            /// MD5 Serv-U 加密方式
            /// </summary>
            /// <param name="strContent"></param>
            /// <returns></returns>
            private static string MD5(string strContent)
            {
                //用MD5加密字符串，返回加密后的32位大写十六进制字符串
                System.Security.Cryptography.MD5 MD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] b = System.Text.Encoding.UTF8.GetBytes(strContent);
                b = MD5.ComputeHash(b);
                MD5.Clear();

                string ret = string.Empty;
                for (int i = 0; i < b.Length; i++)
                {
                    ret += System.Convert.ToString(b[i], 16).PadLeft(2, '0');
                }
                // Each byte becomes two lowercase hex digits, giving 32 characters, which are then
                // uppercased.
                return ret.PadLeft(32, '0').ToUpper();
            }
            /// <summary>
            /// 用户密码生成中的随机字符串
            /// </summary>
            /// <returns></returns>
            private static string GetRandomString()
            {
                string Str = string.Empty;
                Random r = new Random();
                // r.Next(26) + 97 gives codes 97 to 122, a lowercase letter from a to z.
                Str += System.Convert.ToChar((r.Next(26) + 97)).ToString();

                Str += System.Convert.ToChar((r.Next(26) + 97)).ToString();

                return Str;
            }
            /// <summary>
            /// 根据随机字符串和密码生成加密密码
            /// </summary>
            /// <param name="strFrontChars"></param>
            /// <param name="strPassword"></param>
            /// <returns></returns>
            private static string CreateCryPassword(string strFrontChars, string strPassword)
            {
                // The result is the two prefix letters followed by 32 hex digits, 34 characters in
                // all.
                return (strFrontChars + ServUser.MD5(strFrontChars + strPassword).ToUpper()).Trim();
            }
            #endregion
        }
    }
}
