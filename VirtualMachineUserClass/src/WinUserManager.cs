/*
 * Manages local Windows accounts and group membership through three routes: net.exe command lines,
 * the WinNT directory provider, and direct netapi32 calls declared below. The Win API methods fill
 * sequential Unicode structs that mirror the native records and pass null as the server, so each
 * call targets this machine. The add, delete, add-member, get-info, set-info and password methods
 * turn a nonzero status into an exception with a fixed message. The enumeration methods walk the
 * returned native buffer one struct at a time by Marshal.SizeOf, copy out the strings and free the
 * buffer after reading. The nested User class carries name, password, comment and flags between
 * callers and these methods.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Management;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace VirtualMachine.UserClass
{
    /// <summary>
    /// Static helpers that manage local accounts on this machine in three ways: by running net.exe,
    /// through the WinNT directory provider, or through netapi32 calls. The net.exe methods other
    /// than CreateWinUserByDos never read the exit code, so a failed command is not reported.
    /// </summary>
    public sealed class WinUserManager
    {

        //创建用户结构
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct USER_INFO_1
        {
            /// <summary>
            /// Field order and types mirror the native level-1 user record that NetUserAdd reads
            /// and GetUserInfoByWinAPI reads back; moving or retyping one field shifts every field
            /// after it. The field named comment sits where the native comment belongs.
            /// </summary>
            public string usri1_name;
            public string usri1_password;
            public int usri1_password_age;
            public int usri1_priv;
            public string usri1_home_dir;
            public string comment;

            public UInt32 usri1_flags;
            public string usri1_script_path;
        }
        //修改用户备注的结构
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct USER_INFO_1007
        {
            /// <summary>
            /// A single-field record matching the native level-1007 layout, used only with the
            /// NetUserSetInfo overload that takes it.
            /// </summary>
            public string usri1007_comment;
        }
        //目录服务。。。。。
        public enum UserFlags : uint
        {
            /// <summary>
            /// These are bit flags meant to be OR-ed together; for example, User defaults to
            /// 0x10000 | 0x0040 = 0x10040.
            /// </summary>
            ADS_UF_SCRIPT = 0x0001,
            ADS_UF_ACCOUNTDISABLE = 0x0002,
            ADS_UF_HOMEDIR_REQUIRED = 0x0008,
            ADS_UF_LOCKOUT = 0x0010,
            ADS_UF_PASSWD_NOTREQD = 0x0020,
            ADS_UF_PASSWD_CANT_CHANGE = 0x0040,
            ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED = 0x0080,
            ADS_UF_TEMP_DUPLICATE_ACCOUNT = 0x0100,
            ADS_UF_NORMAL_ACCOUNT = 0x0200,
            ADS_UF_INTERDOMAIN_TRUST_ACCOUNT = 0x0800,
            ADS_UF_WORKSTATION_TRUST_ACCOUNT = 0x1000,
            ADS_UF_SERVER_TRUST_ACCOUNT = 0x2000,
            ADS_UF_DONT_EXPIRE_PASSWD = 0x10000,
            ADS_UF_MNS_LOGON_ACCOUNT = 0x20000,
            ADS_UF_SMARTCARD_REQUIRED = 0x40000,
            ADS_UF_TRUSTED_FOR_DELEGATION = 0x80000,
            ADS_UF_NOT_DELEGATED = 0x100000,
            ADS_UF_USE_DES_KEY_ONLY = 0x200000,
            ADS_UF_DONT_REQUIRE_PREAUTH = 0x400000,
            ADS_UF_PASSWORD_EXPIRED = 0x800000,
            ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 0x1000000
        }

        //添加组的方法
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LOCALGROUP_MEMBERS_INFO_3
        {
            /// <summary>
            /// Level-3 member record holding one wide-string name; IncludeUserToGroupByWinAPI fills
            /// it with the bare user name.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lgrmi3_domainandname;

        }

        /// <summary>
        /// 获取用户的结构（全）
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct USER_INFO_0
        {
            /// <summary>
            /// Level-0 user record with only the name. Its marshaled size is one pointer, which
            /// sets the stride through an enumeration buffer: on a 64-bit process that is 8 bytes,
            /// so entry 3 starts at bufptr + 24.
            /// </summary>
            public string Username;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_USERS_INFO_0
        {
            /// <summary>
            /// Same one-pointer layout as USER_INFO_0, read from the buffer that
            /// NetUserGetLocalGroups returns.
            /// </summary>
            public string groupname;
        }

        #region DLL调用

        /// <summary>
        /// Only called with level 1, matching USER_INFO_1; parm_err is passed as 0 and no error
        /// index is read back.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetUserAdd([MarshalAs(UnmanagedType.LPWStr)] string servername, int level, ref USER_INFO_1 buf, int parm_err);

        /// <summary>
        /// This declaration sets no CharSet, but the returned strings are read through USER_INFO_0,
        /// whose CharSet is Unicode. The buffer in bufptr has to be released with NetApiBufferFree.
        /// </summary>
        [DllImport("netapi32.dll")]
        private static extern int NetUserEnum([MarshalAs(UnmanagedType.LPWStr)] string servername, int level, int filter,
            out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, out int resume_handle);

        [DllImport("netapi32.dll", SetLastError = true)]
        private static extern int NetApiBufferFree(IntPtr Buffer);
        
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetLocalGroupAddMembers([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname, int level, ref LOCALGROUP_MEMBERS_INFO_3 buf, int totalentries);
                
        [DllImport("Netapi32.dll")]
        private static extern int NetUserDel([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username);

        [DllImport("Netapi32.dll")]
        private static extern int NetUserGetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, out IntPtr bufptr);

        /// <summary>
        /// Two overloads of one export differ only in the struct passed by reference; the struct
        /// type must match the level argument, 1 or 1007.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetUserSetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, ref USER_INFO_1 buf, int error);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetUserSetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, ref USER_INFO_1007 buf, int error);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetUserChangePassword([MarshalAs(UnmanagedType.LPWStr)] string domainname, [MarshalAs(UnmanagedType.LPWStr)] string username,
                                                [MarshalAs(UnmanagedType.LPWStr)] string oldpassword, [MarshalAs(UnmanagedType.LPWStr)] string newpassword);

        /// <summary>
        /// Level 0 fills an array of LOCALGROUP_USERS_INFO_0 records, which GetGroupsByWinAPI
        /// walks.
        /// </summary>
        [DllImport("Netapi32.dll")]
        public static extern int NetUserGetLocalGroups([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, int flags, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries);

        #endregion

        #region 用户创建

        /// <summary>
        /// 将参数加上引号，防止命令行参数注入
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteArgument(string value)
        {
            // Null becomes an empty quoted argument.
            string text = value ?? "";
            // Follows the usual Windows argument rules, where backslashes are literal unless they
            // precede a quote. Each run of backslashes before a quote is doubled and the quote is
            // escaped, so a\"b becomes a\\\"b.
            text = Regex.Replace(text, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote added next:
            // C:\dir\ becomes "C:\dir\\".
            text = Regex.Replace(text, @"(\\+)$", @"$1$1");
            return "\"" + text + "\"";
        }

        /// <summary>
        /// 使用DOS方式创建用户
        /// </summary>
        /// <param name="user"></param>
        public static void CreateWinUserByDos(User user)
        {

            Process m_Process = new Process();
            m_Process.StartInfo.FileName = "net.exe";
            // The user name appears twice, once as the account name and once as /FULLNAME; all
            // three values go through QuoteArgument.
            m_Process.StartInfo.Arguments = string.Format(@"user {0} {1} /add /COMMENT:{2} /PASSWORDCHG:NO /FULLNAME:{0} /EXPIRES:NEVER", new object[] { QuoteArgument(user.UserName), QuoteArgument(user.Password), QuoteArgument(user.Comment) });
            m_Process.StartInfo.CreateNoWindow = true;
            m_Process.Start();
            m_Process.WaitForExit();
            // ExitCode has to be read before Close, which releases the process information the
            // property relies on.
            int exitCode = m_Process.ExitCode;
            m_Process.Close();
            if (exitCode != 0)
                throw new Exception("用户创建失败");

            // Only after a zero exit code are the Win32_UserAccount instances scanned for the new
            // name, so that its PasswordExpires property can be cleared.
            ManagementClass classUserInfo = new ManagementClass("Win32_UserAccount");

            ManagementObjectCollection entlist = classUserInfo.GetInstances();

            // Names are compared lower-cased, so Bob matches bob; the first match is updated and
            // the scan stops. If nothing matches, nothing is changed and no error is raised.
            foreach (ManagementObject admin in entlist)
            {    if (admin.Properties["Name"].Value.ToString().ToLower() == user.UserName.ToLower())
                 {
                    // The change lives only in this local object until Put writes it back.
                    admin.SetPropertyValue("PasswordExpires", false);
                     //保存更改
                    admin.Put();
                     break;
                  }   
            }

        }

        /// <summary>
        /// 删除win用户使用DOS方式
        /// </summary>
        public static void DeleteWinUserByDos(string userName)
        {

            Process m_Process = new Process();
            m_Process.StartInfo.FileName = "net.exe";
            m_Process.StartInfo.Arguments = string.Format(@"user {0} /delete ", QuoteArgument(userName));
            m_Process.StartInfo.CreateNoWindow = true;
            m_Process.Start();
            m_Process.WaitForExit();
            m_Process.Close();

        }

        /// <summary>
        /// 激活某个用户
        /// </summary>
        /// <param name="userName"></param>
        public static void ActiveUserByDos(string userName)
        {
            Process m_Process = new Process();
            m_Process.StartInfo.FileName = "net.exe";
            m_Process.StartInfo.Arguments = string.Format(@"user {0} /ACTIVE:YES", QuoteArgument(userName));
            m_Process.StartInfo.CreateNoWindow = true;
            m_Process.Start();
            m_Process.WaitForExit();
            m_Process.Close(); 
                     
        }

        /// <summary>
        /// 禁用某个用户
        /// </summary>
        /// <param name="userName"></param>
        public static void StopUserByDos(string userName)
        {
            Process m_Process = new Process();
            m_Process.StartInfo.FileName = "net.exe";
            m_Process.StartInfo.Arguments = string.Format(@"user {0} /ACTIVE:NO", QuoteArgument(userName));
            m_Process.StartInfo.CreateNoWindow = true;
            m_Process.Start();
            m_Process.WaitForExit();
            m_Process.Close(); 

        }

        /// <summary>
        /// 将用户转到某个组，使用DOS方式
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="userName"></param>
        public static void IncludeUserToGroupByDos(string groupName, string userName)
        {
            Process m_Process = new Process();
            m_Process.StartInfo.FileName = "net.exe";
            m_Process.StartInfo.Arguments = string.Format(@"localgroup {0} {1} /add", QuoteArgument(groupName), QuoteArgument(userName));
            m_Process.StartInfo.CreateNoWindow = true;
            m_Process.Start();
            m_Process.WaitForExit();
            m_Process.Close();

        }

        /// <summary>
        /// 将用户用组中移除
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="userName"></param>
        public static void RemoveUserFromGroupByDos(string groupName, string userName)
        {
            Process m_Process = new Process();
            m_Process.StartInfo.FileName = "net.exe";
            m_Process.StartInfo.Arguments = string.Format(@"localgroup {0} {1} /delete", QuoteArgument(groupName), QuoteArgument(userName));
            m_Process.StartInfo.CreateNoWindow = true;
            m_Process.Start();
            m_Process.WaitForExit();
            m_Process.Close();

        }

        /// <summary>
        /// 使用ADSI添加用户
        /// </summary>
        /// <param name="user"></param>
        public static void CreateWinUserByADSI(User user)
        {
            // The WinNT path with ",computer" binds to this machine's local account container;
            // Children.Add only builds the new entry in memory.
            DirectoryEntry AD = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
            DirectoryEntry NewUser = AD.Children.Add(user.UserName, "user");
            NewUser.Invoke("SetPassword", new object[] { user.Password }); //先设置密码
            NewUser.Invoke("Put", new object[] { "Description", user.Comment }); //设置描述
            // The same default the User class uses.
            NewUser.Invoke("Put", new object[] { "UserFlags", (int)(UserFlags.ADS_UF_DONT_EXPIRE_PASSWD | UserFlags.ADS_UF_PASSWD_CANT_CHANGE) });

            // Saves the new entry together with its cached Description and UserFlags.
            NewUser.CommitChanges();
        }

        /// <summary>
        /// 将用户转到某个组，使用ADSI方式
        /// </summary>
        /// <param name="GroupName"></param>
        /// <param name="userName"></param>
        public static void IncludeUserToGroupByADSI(string groupName, string userName)
        {

            DirectoryEntry AD = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
            // Find throws when a name is absent, so a missing user or group ends the method with
            // an exception before Add is reached.
            DirectoryEntry NewUser = AD.Children.Find(userName, "user");
            DirectoryEntry grp = AD.Children.Find(groupName, "group");
            // The group's Add takes the user's full ADsPath, not the bare name.
            grp.Invoke("Add", new object[] { NewUser.Path });
        }


        /// <summary>
        /// 判断是否存在该用户，使用ADSI方式
        /// </summary>
        /// <param name="userName"></param>
        public static bool IsExistsByADSI(string userName)
        {
            DirectoryEntry AD = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
            try
            {
                if (AD.Children.Find(userName, "user") != null)
                    return true;
                else
                    return false;
            }
            catch (Exception ae)
            {
                // Only an exception whose message contains this text counts as not found; any
                // other exception is rethrown.
                if (ae.Message.IndexOf("找不到用户名") >= 0)
                    return false;
                else
                    throw ae;
            }
        }


        /// <summary>
        /// 创建用户,使用Win API方式
        /// </summary>
        /// <param name="user"></param>
        public static void CreateWinUserByWinAPI(User user)
        {
            // When the exact name already exists, this method adds no account and raises no
            // exception.
            if (IsExistsByWinAPI(user.UserName) == false)
            {
                USER_INFO_1 userInfo = new USER_INFO_1();
                userInfo.usri1_name = user.UserName;
                userInfo.usri1_password = user.Password;
                userInfo.usri1_priv = 1;
                userInfo.usri1_home_dir = null;
                userInfo.comment = user.Comment;
                userInfo.usri1_script_path = null;
                // The User's Flags are cast straight into the native flags field; CreateUser sets
                // them to 0x10000 before this runs.
                userInfo.usri1_flags = (uint)user.Flags;
                // A nonzero status becomes an exception with a fixed text, so the status code
                // itself is not passed on.
                if (NetUserAdd(null, 1, ref userInfo, 0) != 0)
                    throw new Exception("用户创建失败");
            }
        }

        /// <summary>
        /// 删除Win用户，使用Win API方式
        /// </summary>
        /// <param name="userName"></param>
        public static void DeleteWinUserByWinAPI(string userName)
        {
            if (NetUserDel(null, userName) != 0)
                throw new Exception("删除用户失败");
        }

        /// <summary>
        /// 判断是否存在该用户，使用Win API方式
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static bool IsExistsByWinAPI(string userName)
        {
            int entriesread;
            int totalentries;
            int resume_handle;
            bool exists = false;

            IntPtr bufptr = new IntPtr();
            // Level 0 returns names only. With -1 as the preferred length the call is made once
            // and resume_handle is not used again. The status is ignored; only entriesread decides
            // whether the buffer is read.
            NetUserEnum(null, 0, 2, out bufptr, -1, out entriesread, out totalentries, out resume_handle);


            if (entriesread > 0)
            {
                USER_INFO_0[] userInfo = new USER_INFO_0[entriesread];
                IntPtr iter = bufptr;
                for (int i = 0; i < entriesread; i++)
                {
                    userInfo[i] = (USER_INFO_0)Marshal.PtrToStructure(iter, typeof(USER_INFO_0));
                    iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(USER_INFO_0)));

                    // The comparison is exact and case-sensitive, so Guest does not match guest.
                    // The loop keeps going after a match, so every entry is copied before the
                    // buffer is freed.
                    if (userInfo[i].Username == userName)
                    {
                        exists = true;
                    }
                }

                NetApiBufferFree(bufptr);
            }
            return exists;

        }

        /// <summary>
        /// 将用户转入组，使用Win API方式
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="userName"></param>
        public static void IncludeUserToGroupByWinAPI(string groupName, string userName)
        {

            LOCALGROUP_MEMBERS_INFO_3 member;
            // The bare name is sent without a domain prefix; the final argument 1 says the buffer
            // holds one record.
            member.lgrmi3_domainandname = userName;
            if (NetLocalGroupAddMembers(null, groupName, 3, ref member, 1) != 0)
                throw new Exception("加入组失败");
        }


        /// <summary>
        /// 获取用户的详细信息
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static User GetUserInfoByWinAPI(string userName)
        {
            IntPtr iter;
            USER_INFO_1 user = new USER_INFO_1();

            // Level 1 matches USER_INFO_1, and the buffer is read and freed only when the status
            // is zero.
            if (NetUserGetInfo(null, userName, 1, out iter) != 0)
                throw new Exception("获取用户信息失败");

            // The strings are copied out before the buffer is freed. The password field is not
            // filled in by this call, so Password comes back empty.
            user = (USER_INFO_1)Marshal.PtrToStructure(iter, typeof(USER_INFO_1));
            NetApiBufferFree(iter);

            // Flags are not copied from usri1_flags, so the returned User carries the class
            // default 0x10040 rather than the account's own flags.
            User us = new User();
            us.Comment = user.comment;
            us.UserName = user.usri1_name;
            us.Password = user.usri1_password;
            return us;
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="user"></param>
        public static void ChangeUserInfoByWinAPI(string userName, User user)
        {
            // Level 1007 sets only the comment; the account's other fields stay as they are.
            USER_INFO_1007 userInfo = new USER_INFO_1007();
            userInfo.usri1007_comment = user.Comment;
            if (NetUserSetInfo(null, userName, 1007, ref userInfo, 0) != 0)
                throw new Exception("信息修改失败");            
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="oldPWD"></param>
        /// <param name="newPWD"></param>
        public static void ChangePasswordByWinAPI(string userName, string oldPWD, string newPWD)
        {
            // The native call takes the old password before the new one.
            if (NetUserChangePassword(null, userName, oldPWD, newPWD) != 0)
                throw new Exception("密码修改失败");
        }

        /// <summary>
        /// 获取所有的用户信息
        /// </summary>
        /// <returns>列出了用户的名字</returns>
        public static List<User> GetUsersByWinAPI()
        {
            List<User> list = new List<User>();

            int entriesread;
            int totalentries;
            int resume_handle;

            IntPtr bufptr = new IntPtr();
            // This is the same single-call enumeration as in IsExistsByWinAPI, but every name
            // becomes a User. Password and Comment are left unset, and Flags keep their default.
            NetUserEnum(null, 0, 2, out bufptr, -1, out entriesread, out totalentries, out resume_handle);


            if (entriesread > 0)
            {
                USER_INFO_0[] userInfo = new USER_INFO_0[entriesread];
                IntPtr iter = bufptr;
                for (int i = 0; i < entriesread; i++)
                {
                    userInfo[i] = (USER_INFO_0)Marshal.PtrToStructure(iter, typeof(USER_INFO_0));
                    iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(USER_INFO_0)));

                    User user = new User();
                    user.UserName = userInfo[i].Username;
                    list.Add(user);
                }

                NetApiBufferFree(bufptr);
            }

            return list;
        }

        /// <summary>
        /// 获取指定用户所在的组
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static List<string> GetGroupsByWinAPI(string userName)
        {
            int entriesread;
            int totalentries;
            IntPtr bufptr;
            List<string> list = new List<string>();

            // -1 asks for every entry in one buffer. The returned status is not checked. Only the
            // entries that were read are used.
            NetUserGetLocalGroups(null, userName, 0,0,out bufptr, -1, out entriesread, out totalentries);
            
            if (entriesread > 0)
            {
                LOCALGROUP_USERS_INFO_0[] userInfo = new LOCALGROUP_USERS_INFO_0[entriesread];
                IntPtr iter = bufptr;
                for (int i = 0; i < entriesread; i++)
                {
                    // Each step copies one group name and then advances by the struct's marshaled
                    // size.
                    userInfo[i] = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(iter, typeof(LOCALGROUP_USERS_INFO_0));
                    iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0)));

                    list.Add(userInfo[i].groupname); 
                }

                NetApiBufferFree(bufptr);
            }

            return list;
        }

        #endregion

        #region 包装结构 用户信息

        /// <summary>
        /// 包装用户结构
        /// </summary>
        public class User
        {
            private string _UserName;
            private string _Password;
            private string _Comment;
            /// <summary>
            /// The default 0x10000 | 0x0040 = 0x10040 sets both the password-never-expires and the
            /// cannot-change flags. CreateWinUserByWinAPI sends whatever value is here, while
            /// CreateWinUserByADSI writes the same constant without reading this field.
            /// </summary>
            private UserFlags _Flags = UserFlags.ADS_UF_DONT_EXPIRE_PASSWD | UserFlags.ADS_UF_PASSWD_CANT_CHANGE;

            public UserFlags Flags
            {
                get { return _Flags; }
                set { _Flags = value; }
            }

            public string Comment
            {
                get { return _Comment; }
                set { _Comment = value; }
            }
            

            public string Password
            {
                get { return _Password; }
                set { _Password = value; }
            }
           

            public string UserName
            {
                get { return _UserName; }
                set { _UserName = value; }
            }
            
        }

        #endregion
    }
}
