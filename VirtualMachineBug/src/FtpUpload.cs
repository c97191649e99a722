/*
 * Uploads one local file over FTP. A caller builds an FtpInfo with CreateFtpinfo, gets an
 * IFtpUpload from FtpControl.CreateFtpUpload and calls Upload. Upload puts the file at the server
 * root under its own name. It reports failure through a false result and the message written to
 * the ref error argument.
 */
using System;
using System.IO;
using System.Net;

namespace VirtualMachine.Bug
{
    public enum FtpMethod
    {
        ASCII,
        Binary
    }

    /// <summary>
    /// FTP 服务器地址、用户和传输方式
    /// </summary>
    public class FtpInfo
    {
        public string IP;
        public string User;
        public string Password;
        public FtpMethod Method;

        public static FtpInfo CreateFtpinfo(string ip, string user, string password, FtpMethod method)
        {
            FtpInfo info = new FtpInfo();
            // Only the address is trimmed, because it is pasted into the URL; a null ip throws
            // NullReferenceException here.
            info.IP = ip.Trim();
            info.User = user;
            info.Password = password;
            info.Method = method;
            return info;
        }
    }

    public interface IFtpUpload
    {
        bool Upload(FtpInfo ftp, string path, ref string error);
    }

    public class FtpControl : IFtpUpload
    {
        public static IFtpUpload CreateFtpUpload()
        {
            return new FtpControl();
        }

        /// <summary>
        /// 上传文件到 FTP 服务器根目录, 文件名不变
        /// </summary>
        public bool Upload(FtpInfo ftp, string path, ref string error)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftp.IP + "/" + Path.GetFileName(path));
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(ftp.User, ftp.Password);
                request.UseBinary = ftp.Method == FtpMethod.Binary;
                // The whole file is read into memory before the request stream opens, so the file
                // size is bounded by available memory.
                byte[] data = File.ReadAllBytes(path);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    // A completed upload answers 226 (ClosingData) or 250 (FileActionOK). Any
                    // other status gives false and leaves error unchanged.
                    return response.StatusCode == FtpStatusCode.ClosingData || response.StatusCode == FtpStatusCode.FileActionOK;
                }
            }
            catch (Exception e)
            {
                // Every exception ends here, including a missing local file and an FTP error reply
                // raised as WebException; error is written only on this path.
                error = e.Message;
                return false;
            }
        }
    }
}
