/*
 * Validates requests to create, change, enable, disable and delete Serv-U FTP users, then passes
 * them to the static ServUManager, which edits ServUDaemon.ini under the directory given to the
 * constructor. Each user operation first clears its own error field. It then runs its checks in a
 * fixed order and stops at the first one that fails, storing a Chinese message and returning
 * false. Only after every check passes does it call ServUManager. StartServU and StopServU launch
 * ServUTray.exe from the same directory instead of touching the INI file.
 */
using System;

namespace VirtualMachine.ServUControlClass
{
    /// <summary>
    /// 支持以下功能 创建服务器FTP用户、删除FTP用户、更改服务器用户空间大小、重启Serv-U
    /// </summary>
    public class ServUControl
    {
        /// <summary>
        /// Each operation owns one of these message fields and resets it to "" at its start, so a
        /// field only describes the most recent call of that operation; after a successful call it
        /// stays "".
        /// </summary>
        private string _error_CreateUserMessage = "";
        private string _error_DeleteUserMessage = "";
        private string _error_ChangePassword = "";
        private string _error_ChangeSpaceSize = "";
        private string _error_StartUser = "";
        private string _error_StopUser = "";
        private string _error_StartServU = "";
        private string _error_StopServU = "";
        /// <summary>
        /// Set once by the constructor and read by every call. A backslash and file name are
        /// appended to it, so "C:\Serv-U" yields "C:\Serv-U\ServUDaemon.ini".
        /// </summary>
        private string _servUPath = "";
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="servPath">Serv-U安装目录绝对路径</param>
        public ServUControl(string servPath)
        {
            _servUPath = servPath;
        }
        /// <summary>
        /// 启动ServU错误信息
        /// </summary>
        public string Error_StartServU
        {
            get { return _error_StartServU; }
        }
        /// <summary>
        /// 停止ServU错误信息
        /// </summary>
        public string Error_StopServU
        {
            get { return _error_StopServU; }
        }
        /// <summary>
        /// 创建用户错误信息
        /// </summary>
        public string Error_CreateMessage
        {
            get { return _error_CreateUserMessage; }
        }
        /// <summary>
        /// 删除用户错误信息
        /// </summary>
        public string Error_DeleteUserMessage
        {
            get { return _error_DeleteUserMessage; }
        }
        /// <summary>
        /// 转换用户密码错误信息
        /// </summary>
        public string Error_ChangePassword
        {
            get { return _error_ChangePassword; }
        }
        /// <summary>
        /// 转换用户空间大小错误信息
        /// </summary>
        public string Error_ChangeSpaceSize
        {
            get { return _error_ChangeSpaceSize; }
        }

        public string servUPath
        {
            get { return _servUPath; }
        }
        /// <summary>
        /// 创建FTP用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="passWord">用户密码</param>
        /// <param name="homeDir">用户主目录（不同用户的主目录不能相同）</param>
        /// <param name="spaceSize">用户空间大小 单位M</param>
        /// <returns>true操作成功，false操作失败</returns>
        public bool CreateUser(string name, string passWord, string homeDir, int spaceSize)
        { 
            
            // Checks run in order: name, password, home directory, negative size, then existence.
            // A size of 0 passes and ends up as the 1000000000000 default through
            // ServUser.SpaceSize.
            bool returnValue = false;
            _error_CreateUserMessage = "";
            if (name == null || name == "")
            {
                _error_CreateUserMessage = "用户名为空";
                return returnValue;
            }
            if (passWord == null || passWord == "")
            {
                _error_CreateUserMessage = "密码为空";
                return returnValue;
            }
            if (homeDir == null || homeDir == "")
            {
                _error_CreateUserMessage = "用户主目录为空";
                return returnValue;
            }
            if (spaceSize < 0)
            {
                _error_CreateUserMessage = "请确认用户空间大小";
                return returnValue;
            }
            if (ServUManager.IsExists(name, _servUPath))
            {
                _error_CreateUserMessage = "该用户已经存在";
                return returnValue;
            }

            // Existence was checked just above, so a false result here is reported as a format
            // problem. ServUManager.CreateUser rejects names or home directories containing
            // delimiter characters.
            bool created = CreateUser(name, passWord, homeDir, spaceSize,false);
            if (!created)
            {
                _error_CreateUserMessage = "用户名或用户主目录格式不正确";
            }
            return created;
        }
        /// <summary>
        /// Skips every check done by the four-argument overload and returns
        /// ServUManager.CreateUser's result directly. Before that it hashes the password with a
        /// random prefix and converts the size from MB to bytes.
        /// </summary>
        public bool CreateUser(string name, string passWord, string homeDir, int spaceSize,bool bSave)
        {
            ServUManager.ServUser user = new ServUManager.ServUser();
            user.UserName = name;
            user.SetPasswordMD5(passWord);
            user.HomeDir = homeDir;
            user.SetSpaceSizeMB(spaceSize);

            return ServUManager.CreateUser(user, _servUPath);
        }
        /// <summary>
        /// 转换用户密码
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="newPW">新密码</param>
        /// <returns>true操作成功，false操作失败</returns>
        public bool ChangePassWord(string name, string newPW)
        {
            // Rejects an empty name or password and an unknown user before rewriting the stored
            // hash.
            bool returnValue = false;
            _error_ChangePassword = "";
            if (name == null || name == "")
            {
                _error_ChangePassword = "用户名为空";
                return returnValue;
            }
            if (newPW == null || newPW == "")
            {
                _error_ChangePassword = "密码为空";
                return returnValue;
            }                            
            if (!ServUManager.IsExists(name, _servUPath))
            {
                _error_ChangePassword = "用户不存在";
                return returnValue;
            }
            ServUManager.ChangePassword(name, _servUPath, newPW);
            // ServUManager.ChangePassword returns nothing, so true here means only that the checks
            // passed and the write was issued.
            returnValue = true;
            return returnValue;
        }
        /// <summary>
        /// 转换用户空间大小
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="size">用户空间大小 单位M</param>
        /// <returns>true操作成功，false操作失败</returns>
        public bool ChangeSpaceSize(string name, string size)
        {
            // The size stays text here. ServUManager parses it as megabytes with long.Parse, so
            // non-numeric text throws instead of returning false, and "0" becomes the large
            // default quota.
            bool returnValue = false;
            _error_ChangeSpaceSize = "";
            if (name == null || name == "")
            {
                _error_ChangeSpaceSize = "用户名为空";
                return returnValue;
            }
            if (size == null || size == "")
            {
                _error_ChangeSpaceSize = "用户空间大小不正确";
                return returnValue;
            }
            if (!ServUManager.IsExists(name, _servUPath))
            {
                _error_ChangeSpaceSize = "用户不存在";
                return returnValue;
            }
            ServUManager.ChangeSpaceSize(name, _servUPath, size);
            returnValue = true;
            return returnValue;
        }
        /// <summary>
        /// 启用用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns>true操作成功，false操作失败</returns>
        public bool StartUser(string name)
        {
            // After the checks, the Domain1 entry flag is set to 1 and the user's Enable key is
            // removed.
            bool result = false;
            _error_StartUser = "";
            if (name == null || name == "")
            {
                _error_StartUser = "用户名为空";
                return result;
            }            
            if (!ServUManager.IsExists(name, _servUPath))
            {
                _error_StartUser = "用户不存在";
                return result;
            }
            ServUManager.StartUser(name, _servUPath);
            result = true;
            return result;
        }
        /// <summary>
        /// 停用用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns>true操作成功，false操作失败</returns>
        public bool StopUser(string name)
        {
            // After the checks, the Domain1 entry flag is set to 0 and Enable=0 is written to the
            // user's section.
            bool result = false;
            _error_StopUser = "";
            if (name == null || name == "")
            {
                _error_StopUser = "用户名为空";
                return result;
            }
            if (!ServUManager.IsExists(name, _servUPath))
            {
                _error_StopUser = "用户不存在";
                return result;
            }
            ServUManager.StopUser(name, _servUPath);
            result = true;
            return result;
        }

        /// <summary>
        /// ServUManager.DeleteUser also shifts later User entries down, so the list stays
        /// contiguous.
        /// </summary>
        public bool DeleteUser(string name)
        {
            bool result = false;
            _error_DeleteUserMessage = "";
            if (name == null || name == "")
            {
                _error_DeleteUserMessage = "用户名为空";
                return result;
            }            
            if (!ServUManager.IsExists(name, _servUPath))
            {
                _error_DeleteUserMessage = "用户不存在";
                return result;
            }
            return ServUManager.DeleteUser(name, _servUPath);
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns>true操作成功，false操作失败</returns>
        public bool DeleteUser(string name,bool bSave)
        {

            // Goes straight to ServUManager.DeleteUser without the empty-name and existence
            // checks; an unknown name simply yields false.
            return ServUManager.DeleteUser(name, _servUPath);
        }
        /// <summary>
        /// 启动Serv_U 程序中均以静默方式启动，启动时会出现控制台窗口，启动完成后自动消失。
        /// </summary>
        /// <returns>true操作成功，false操作失败</returns>
        public bool StartServU()
        {
            // true means only that Process.Start returned without throwing. The method does not
            // wait for ServUTray.exe or check what it does. Any exception's message goes to
            // Error_StartServU.
            bool result = false;
            _error_StartServU = "";
            try
            {
                System.Diagnostics.Process.Start(_servUPath + "\\ServUTray.exe", "/g");
                result = true;
            }
            catch (Exception e)
            {
                _error_StartServU = e.Message;
            }
            return result;
        }
        /// <summary>
        /// 停止Serv_U 程序中均以静默方式启动，启动时会出现控制台窗口，启动完成后自动消失。
        /// </summary>
        /// <returns>true操作成功，false操作失败</returns>
        public bool StopServU()
        {
            bool result = false;
            _error_StopServU = "";
            try
            {
                // Same pattern as StartServU with the "/s" switch; failures are recorded in
                // Error_StopServU.
                System.Diagnostics.Process.Start(_servUPath + "\\ServUTray.exe", "/s");
                result = true;
            }
            catch (Exception e)
            {
                _error_StopServU = e.Message;
            }
            return result;
        }
        /// <summary>
        /// 用户是否存在
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns>true用户存在，false用户不存在</returns>
        public bool IsExist(string name)
        {
            // Does no empty-name check; the lookup walks the Domain1 User entries directly.
            return ServUManager.IsExists(name, _servUPath);
        }
    }
}
