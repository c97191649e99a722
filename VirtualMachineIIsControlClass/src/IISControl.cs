/*
 * Wraps static IISManager operations (start and stop IIS, config backup and restore, app pool
 * create and delete) in instance methods that return a bool. Each bool method clears its own error
 * field, then rejects a null or empty name with a fixed message before calling IISManager. It
 * copies any exception's Message into that field, so after a false result the caller reads the
 * matching property. Start and stop catch nothing.
 */
using System;
using VirtualMachine.IIsControlClass;
namespace VirtualMachine.IIsControlClass
{
    public class IISControl
    {
        /// <summary>
        /// Failure text from the latest IISBackup call, or "" once a call succeeds, because the
        /// method clears it on entry.
        /// </summary>
        private string _error_IISBackupMessage = "";

        public string Error_IISBackupMessage
        {
            get
            {
                return _error_IISBackupMessage;
            }
        }

        /// <summary>
        /// Failure text from the latest IISRestore call; cleared on each call.
        /// </summary>
        private string _error_IISRestoreMessage = "";

        public string Error_IISRestoreMessage
        {
            get
            {
                return _error_IISRestoreMessage;
            }
        }

        /// <summary>
        /// Failure text from the latest CreateAppPool call; cleared on each call.
        /// </summary>
        private string _error_CreateAppPool = "";

        public string Error_CreateAppPool
        {
            get
            {
                return _error_CreateAppPool;
            }
        }

        /// <summary>
        /// Failure text from the latest DeleteAppPool call; cleared on each call.
        /// </summary>
        private string _error_DeleteAppPool = "";

        public string Error_DeleteAppPool
        {
            get
            {
                return _error_DeleteAppPool;
            }
        }


        /// <summary>
        /// 启动IIS
        /// </summary>
        public void IISStart()
        {
            // With no try/catch, an exception from StartIIS reaches the caller and no error
            // property is set.
            IISManager.StartIIS();
        }



        /// <summary>
        /// 停止IIS
        /// </summary>
        public void IISStop()
        {
            // As with IISStart, exceptions propagate and no error text is recorded.
            IISManager.StopIIS();
        }


        /// <summary>
        /// IIS配置备份
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>true:成功;false:失败</returns>
        public bool IISBackup(string fileName)
        {
            bool flag = false;
            // Reset first so a message from an earlier failed backup doesn't remain after this
            // call succeeds.
            _error_IISBackupMessage = "";
            if (fileName == null || fileName == "")
            {
                _error_IISBackupMessage = "用户名为空";
                return flag;
            }
            // The name goes inside a BackupFile object, whereas restore passes the name and
            // version directly.
            IISManager.BackupFile file = new IISManager.BackupFile();
            file.FileName = fileName;
            try
            {
                // The result is true only if this returns without throwing.
                IISManager.BackupIISConfig(file);
                flag = true;
                return flag;
            }
            catch (Exception ex)
            {
                // Only the exception's Message is kept; the method then returns false.
                _error_IISBackupMessage = ex.Message;

            }
            return flag;
        }


        /// <summary>
        /// IIS配置还原
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="version">版本号</param>
        /// <returns>true:成功;false:失败</returns>
        public bool IISRestore(string fileName, uint version)
        {
            // Cleared before validation so the property reflects only this call.
            _error_IISRestoreMessage = "";
            bool flag = false;
            if (fileName == null || fileName == "")
            {
                _error_IISRestoreMessage = "用户名为空";
                return flag;
            }
            if (version < 0)
            {
                _error_IISRestoreMessage = "版本有问题";
                return flag;
            }
            try
            {
                // For example, IISRestore("cfg", 3) passes "cfg" and 3 through unchanged.
                IISManager.RestoreIISConfig(fileName, version);
                flag = true;
                return flag;
            }
            catch (Exception e)
            {
                _error_IISRestoreMessage = e.Message;

            }
            return flag;
        }


        /// <summary>
        /// 创建应用程序池
        /// </summary>
        /// <param name="poolname">应用程序池名</param>
        /// <returns>true:成功;false:失败</returns>
        public bool CreateAppPool(string poolname)
        {
            bool flag=false;
            _error_CreateAppPool = "";
            // Either an empty or a null pool name returns false without calling IISManager.
            if (poolname == ""||poolname==null)
            {
                _error_CreateAppPool = "应用程序池为空";
                return false;
            }
            try
            {
                // IISManager.CreateAppPool swallows its own errors, so a non-empty name always
                // gives true.
                IISManager.CreateAppPool(poolname);
                flag = true;
                return flag;
            }
            catch (Exception e)
            {
                // Reached only if CreateAppPool throws; the text stays until the next
                // CreateAppPool call.
                _error_CreateAppPool = e.Message;
            }
            return flag;
        }


        /// <summary>
        /// 删除应用程序池
        /// </summary>
        /// <param name="poolname">应用程序池名</param>
        /// <returns>true:成功;false:失败</returns>
        public bool DeleteAppPool(string poolname)
        {
            bool flag = false;
            _error_DeleteAppPool = "";
            // Same early rejection as CreateAppPool, with its own error field.
            if (poolname == ""||poolname==null)
            {
                _error_DeleteAppPool = "应用程序池为空";
                return false;
            }
            try
            {
                // IISManager.DeleteAppPool swallows its own errors, so a non-empty name always
                // gives true.
                IISManager.DeleteAppPool(poolname);
                flag = true;
                return flag;
            }
            catch (Exception e)
            {
                // Reached only if DeleteAppPool throws; the method then returns false.
                _error_DeleteAppPool = e.Message;
            }
            return flag;
        }
    }

}
