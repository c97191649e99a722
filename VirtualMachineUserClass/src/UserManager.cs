/*
 * Wraps the static account calls of WinUserManager in instance methods that return true or false
 * instead of throwing. The create, delete, group-add and password-change methods each clear their
 * own message field first. They then check their inputs where they do, make one Win API call
 * inside a try block, and copy any exception's text into that field. A caller checks the bool,
 * then reads the matching error_ property, which reflects only the latest call of that kind.
 * GetUserInfo and IsExistUser return the lower-level result directly and use no message field.
 */
using System;
using VirtualMachine.UserClass;

namespace VirtualMachine.UserClass
{
    public class UserManager
    {
        /// <summary>
        /// 创建用户的过程是否出错，错误信息，错误过程
        /// </summary>
        public string error_CreateUserMessage
        {
            get { return _error_CreateUserMessage; }
        }
        /// <summary>
        /// 删除用户的过程是否出错，错误信息，错误过程
        /// </summary>
        public string error_DeleteUserMessage
        {
            get { return _error_DeleteUserMessage; }
        }
        /// <summary>
        /// flag 判断该函数是否执行成功  msg 返回错误信息  
        /// </summary>
        public string error_MoveUserMessage
        {
            get { return _error_MoveUserMessage; }
        }
        /// <summary>
        /// 修改用户密码的过程是否出错，错误信息，错误过程 
        /// </summary>
        /// 修改出错的时候  ，调用error_ChangeUserPassword判断具体是那个位置出错了
        public string error_ChangeUserPassword
        {
            get { return _error_ChangeUserPassword; }
        }

        /// <summary>
        /// Each backing field starts empty and is reset to empty when its method starts, so an
        /// empty value after a true return means no error was recorded.
        /// </summary>
        private string _error_CreateUserMessage = "";
        private string _error_DeleteUserMessage = "";
        private string _error_MoveUserMessage = "";
        private string _error_ChangeUserPassword = "";


        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="name">创建用户名称</param>
        /// <param name="comment">备注内容</param>
        /// <param name="passWord">用户密码</param>
        /// <returns>出错的时候  ，调用error_xxx判断具体是那个位置出错了</returns>
        public bool CreateUser(string name, string passWord, string comment)
        {
            bool flag = false;
            _error_CreateUserMessage = "";
            // The order decides which message is stored when both name and password are missing:
            // the name message is the one reported.
            if (name == "" || name == null)
            {
                _error_CreateUserMessage = "用户名为空";
                return flag;
            }
            if (passWord == "" || passWord == null)
            {
                _error_CreateUserMessage = "密码为空";
                return flag;
            }
            WinUserManager.User user = new WinUserManager.User();
            user.UserName = name;
            user.Password = passWord;
            user.Comment = comment;
            // Replaces the User default of 0x10000 | 0x0040 = 0x10040 with 0x10000 alone, so the
            // password never expires and the cannot-change flag is not set.
            user.Flags = WinUserManager.UserFlags.ADS_UF_DONT_EXPIRE_PASSWD;
            try
            {
                // If an account with this name already exists, the callee adds nothing and throws
                // nothing, so this method still returns true.
                WinUserManager.CreateWinUserByWinAPI(user);
                flag = true;
            }
            catch (Exception ex)
            {
                // The callee throws with a fixed text for a nonzero status, so the numeric status
                // is not available here.
                _error_CreateUserMessage = ex.Message;
                return flag;
            }
            return flag;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="name">要删除的用户名称</param>
        /// <returns>出错的时候  ，调用error_xxx判断具体是那个位置出错了</returns>
        public bool DeleteUser(string name)
        {
            bool flag = false;
            _error_DeleteUserMessage = "";
            if (name == "" || name == null)
            {
                _error_DeleteUserMessage = "用户名为空";
                return flag;
            }
            // Existence is checked by scanning the enumerated names with an exact, case-sensitive
            // match, so a missing account gets its own message instead of the delete call's
            // generic failure text.
            if (WinUserManager.IsExistsByWinAPI(name) == false)
            {
                _error_DeleteUserMessage = "用户不存在";
                return flag;
            }
            try
            {
                WinUserManager.DeleteWinUserByWinAPI(name);
                flag = true;
            }
            catch (Exception ex)
            {
                _error_DeleteUserMessage = ex.Message;
                return flag;
            }
            return flag;
        }

        /// <summary>
        /// 获取用户信息;
        /// </summary>
        /// <param name="name">查询用户的名称</param>
        /// <returns></returns>
        public WinUserManager.User GetUserInfo(string name)
        {
            if (name == null || name == "")
            {
                // Empty input gives null; a failed lookup throws from GetUserInfoByWinAPI instead,
                // since this method has no try block.
                return null;
            }

            return WinUserManager.GetUserInfoByWinAPI(name);
        }

        /// <summary>
        /// 将用户移动到指定的用户组里
        /// </summary>
        /// <param name="groupName">组名称</param>
        /// <param name="name">用户名称</param>
        /// <returns>flag 判断该函数是否执行成功  msg 返回错误信息  </returns>
        public bool IncludeUserToGroup(string groupName, string name)
        {
            bool flag = false;
            _error_MoveUserMessage = "";

            if (groupName == null || groupName == "")
            {
                _error_MoveUserMessage = "用户组名为空";
                return flag;
            }
            if (name == null || name == "")
            {
                _error_MoveUserMessage = "用户名为空";
            }
            try
            {
                // The name is sent without a domain prefix; a nonzero status comes back as an
                // exception whose text is stored below.
                WinUserManager.IncludeUserToGroupByWinAPI(groupName, name);
                flag = true;
            }
            catch (Exception ex)
            {
                _error_MoveUserMessage = ex.Message;
                return flag;
            }
            return flag;
        }
        /// <summary>
        /// 修改用户的密码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="newpassword"></param>
        /// <param name="oldpassword"></param>
        /// <returns>flag 判断该函数是否执行成功  msg 返回错误信息  </returns>
        ///修改出错的时候  ，调用error_ChangeUserPassword判断具体是那个位置出错了
        public bool ChangeUserPassword(string name, string newpassword, string oldpassword)
        {
            bool flag = false;

            _error_ChangeUserPassword = "";

            try
            {
                // This method takes the new password before the old one, while the callee takes
                // old then new, so the arguments are swapped here.
                WinUserManager.ChangePasswordByWinAPI(name, oldpassword, newpassword);
                flag = true;
            }
            catch (Exception ex)
            {
                _error_ChangeUserPassword = ex.Message;
                return flag;
            }
            return flag;

        }

        /// <summary>
        /// 判断用户是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns>返回bool</returns>
        public bool IsExistUser(string name)
        {
            // No input check; the answer comes straight from the enumeration scan.
            return WinUserManager.IsExistsByWinAPI(name);
        }


    }
}
