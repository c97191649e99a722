/*
 * Reads and writes single settings and short lists in one XML configuration file whose path is
 * fixed when the object is built. Every public method clears the error message, checks that the
 * file exists, reloads the whole file into the shared document, walks a fixed path of child
 * elements below the Config root, and then either returns the node's text or replaces it and saves
 * the entire document back. A missing file sets Error_Message and returns false, "" or null,
 * depending on the return type. Because each call reloads first, calls need no order, and edits
 * made to the file between calls are picked up. The two passwords pass through SymmetricCryption:
 * Encrypt on write, Decrypt on read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using VirtualMachine.CryptionClass;

/*
 * 用于解析和修改SystemConfig.xml文件的类
 */

namespace VirtualMachine.XMLControlClass
{
    public class XMLControl
    {
        /// <summary>
        /// One document instance is shared by every method and is overwritten by each Load. With
        /// XmlResolver set to null, loading does not fetch external resources such as DTDs or
        /// entities that the file refers to.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };        // XML文档对象
        /// <summary>
        /// Set once by the constructor and never changed; each method checks it with File.Exists
        /// just before loading.
        /// </summary>
        private string filePath = "";                           // 被修改文件的路径
        /// <summary>
        /// Cleared at the start of every method and set only when the file is missing, so it always
        /// describes the most recent call and nothing earlier.
        /// </summary>
        private string _error_Message = "";                     // 函数执行发生错误的错误信息

        // 构造函数
        public XMLControl(string filePath)
        {
            // The path is only stored here, not checked, so the file may be created after
            // construction and the first call will still find it.
            this.filePath = filePath;
        }

        // 返回执行函数的错误信息
        public string Error_Message
        {
            // Callers need this to tell a missing file apart from an element that really is empty,
            // because both cases can return "".
            get { return _error_Message; }
        }

        #region SystemSet 系统设置的相关属性

        /// <summary>
        /// 设置机器IP
        /// </summary>
        public bool SetIP(string IP)
        {
            // Clearing first keeps a message from an earlier failed call from being reported for
            // this one.
            _error_Message = "";
            // Reloading before the edit means the save below writes the file's current content
            // plus this one change, not a copy held from an earlier call.
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            // On the document, SelectSingleNode("Config") matches only a root element named
            // Config; the next two steps go to Config/SystemSet/IP.
            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode SystemSet = Config.SelectSingleNode("SystemSet");           // 当前选择的子节点
            XmlNode IPNode = SystemSet.SelectSingleNode("IP");
            // Setting InnerText replaces every child of the IP element with a single text node.
            IPNode.InnerText = IP;
            // Save rewrites the whole file from the in-memory document, not just the changed
            // element.
            xmlDoc.Save(filePath);
            // True means the file existed and was saved; the value is not checked or validated in
            // any way.
            return true;
        }

        /// <summary>
        /// 返回机器IP
        /// </summary>
        public string GetIP()
        {
            // Same reset, existence check and reload pattern as SetIP, but nothing is saved.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode SystemSet = Config.SelectSingleNode("SystemSet");           // 当前选择的子节点
            XmlNode IPNode = SystemSet.SelectSingleNode("IP");
            // InnerText joins the text of all descendants, so an IP element with nested children
            // would return their texts run together.
            return IPNode.InnerText;
        }

        /// <summary>
        /// 设置服务器组名
        /// </summary>
        /// <param name="newGroupName">新的服务器组名</param>
        public bool SetGroupName(string newGroupName)
        {
            // Follows SetIP step for step, but writes the GroupName element under SystemSet
            // instead.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode SystemSet = Config.SelectSingleNode("SystemSet");           // 当前选择的子节点
            XmlNode GroupNameNode = SystemSet.SelectSingleNode("GroupName");    // 当前选择的节点的字节点
            GroupNameNode.InnerText = newGroupName;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// 返回服务器组名
        /// </summary>
        public string GetGroupName()
        {
            // Reads Config/SystemSet/GroupName; on a missing file the "" returned is only told
            // apart from an empty name through Error_Message.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode SystemSet = Config.SelectSingleNode("SystemSet");           // 当前选择的子节点
            XmlNode GroupNameNode = SystemSet.SelectSingleNode("GroupName");    // 当前选择的节点的字节点
            return GroupNameNode.InnerText;
        }
        #endregion

        #region VirtualMachineSet IIS设置的相关信息

        /// <summary>
        /// Returns the text of each child of Config/VirtualMachineSet/Index in document order. It
        /// gives null when the file is missing and an empty list when Index has no children.
        /// </summary>
        public List<string> GetIndex()
        {
            // 创一个返回储存所有index的列表
            List<string> indexs = new List<string>();

            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return null;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet");           // 当前选择的子节点
            XmlNode IndexNode = VirtualMachineSet.SelectSingleNode("Index");

            // Every child node is visited, not only elements, so a comment inside Index would add
            // its text as an entry. Example: <Index><a>x</a><b>y</b></Index> gives ["x", "y"].
            XmlNode scripts = IndexNode.FirstChild;
            if (scripts != null)
            {
                // The first child is taken here, and the while loop below carries on from its next
                // sibling.
                indexs.Add(scripts.InnerText);
                scripts = scripts.NextSibling;
            }

            // The loop ends when NextSibling returns null after the last child of Index.
            while (scripts != null)
            {
                indexs.Add(scripts.InnerText);
                scripts = scripts.NextSibling;
            }

            return indexs;
        }

        /// <summary>
        /// The whole list is written back in one save; with an empty Index or an empty list
        /// nothing is written and the file is saved unchanged.
        /// </summary>
        public bool SetIndex(List<string> scripts)
        {
            // Same reset, existence check and reload as the other setters.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet");           // 当前选择的子节点
            XmlNode IndexNode = VirtualMachineSet.SelectSingleNode("Index");

            // Existing children are overwritten in place; no child is ever added or removed, so
            // the number of entries in Index stays the same.
            XmlNode scriptNode = IndexNode.FirstChild;
            if (scriptNode != null && scripts.Count > 0)
            {
                // The first list entry goes to the first child; the loop below starts at index 1
                // to match the node that was just advanced to.
                scriptNode.InnerText = scripts[0];
                scriptNode = scriptNode.NextSibling;
            }

            // The loop runs until the nodes or the list run out: a shorter list leaves the later
            // children as they are, and extra entries are ignored. Example: with 3 children,
            // entries 0 to 2 are written and a 4th entry is never read.
            for (int i = 1; scriptNode != null && i < scripts.Count; i++)
            {
                scriptNode.InnerText = scripts[i];
                scriptNode = scriptNode.NextSibling;
            }

            // The save happens even when nothing was written.
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// Delegates to ChooseScripts, so it has the same null and empty-list results as GetIndex.
        /// </summary>
        public List<string> GetScripts()
        {
            // The scripts section holds six script maps, in the order that SetScripts writes them.
            return ChooseScripts("scripts");
        }

        /// <summary>
        /// Shared reader for any child of VirtualMachineSet, chosen by element name. It collects
        /// the text of that element's children in document order, giving null for a missing file
        /// and an empty list for an element with no children.
        /// </summary>
        private List<string> ChooseScripts(string node)
        {
            // 创一个返回储存该节点下所有值的列表
            List<string> indexs = new List<string>();

            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return null;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet");           // 当前选择的子节点
            // The name passed in becomes the XPath step, so it must match the element name
            // exactly, including case.
            XmlNode IndexNode = VirtualMachineSet.SelectSingleNode(node);

            // As in GetIndex, every child node counts, and text comes from InnerText.
            XmlNode scripts = IndexNode.FirstChild;
            if (scripts != null)
            {
                indexs.Add(scripts.InnerText);
                scripts = scripts.NextSibling;
            }

            while (scripts != null)
            {
                indexs.Add(scripts.InnerText);
                scripts = scripts.NextSibling;
            }

            return indexs;
        }

        /// <summary>
        /// No method in this class writes the DefaultScripts section, so through this class it can
        /// only be read.
        /// </summary>
        public List<string> GetDefaultScripts()
        {
            return ChooseScripts("DefaultScripts");
        }

        /// <summary>
        /// Writes the six entries of the list to fixed, named children of
        /// VirtualMachineSet/scripts.
        /// </summary>
        public bool SetScripts(List<string> scripts)
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet");           // 当前选择的子节点
            XmlNode scriptNode = VirtualMachineSet.SelectSingleNode("scripts");

            // Only a list of exactly six entries is applied. A null list or any other count leaves
            // every element unchanged, yet the file is still saved and true is returned; for
            // example, a five-entry list changes nothing.
            if (scripts != null && scripts.Count == 6)
            {
                // Elements are found by name, not by position, so their order in the file does not
                // matter. List index 0 maps to BanDownland, 1 to Asp, 2 to Cgi, 3 to Php, 4 to
                // Asp.net1 and 5 to Asp.net2.
                XmlNode temp = scriptNode.SelectSingleNode("BanDownland");
                temp.InnerText = scripts[0];

                temp = scriptNode.SelectSingleNode("Asp");
                temp.InnerText = scripts[1];

                temp = scriptNode.SelectSingleNode("Cgi");
                temp.InnerText = scripts[2];

                temp = scriptNode.SelectSingleNode("Php");
                temp.InnerText = scripts[3];

                // A dot is allowed in an XML name, so "Asp.net1" is a plain name step here, not an
                // XPath operator.
                temp = scriptNode.SelectSingleNode("Asp.net1");
                temp.InnerText = scripts[4];

                temp = scriptNode.SelectSingleNode("Asp.net2");
                temp.InnerText = scripts[5];
            }

            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// Reads the AppPool children in the same way GetIndex reads Index, with the same null and
        /// empty-list results.
        /// </summary>
        public List<string> GetPool()
        {
            // 创一个返回储存所有应用程序池的列表
            List<string> indexs = new List<string>();

            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return null;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet");           // 当前选择的子节点
            XmlNode IndexNode = VirtualMachineSet.SelectSingleNode("AppPool");

            XmlNode scripts = IndexNode.FirstChild;
            if (scripts != null)
            {
                indexs.Add(scripts.InnerText);
                scripts = scripts.NextSibling;
            }

            while (scripts != null)
            {
                indexs.Add(scripts.InnerText);
                scripts = scripts.NextSibling;
            }

            return indexs;
        }

        /// <summary>
        /// Unlike SetIndex, this replaces the whole AppPool contents, so the list passed in becomes
        /// the complete new set of entries.
        /// </summary>
        public bool SetPool(List<string> pool)
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet");           // 当前选择的子节点
            XmlNode IndexNode = VirtualMachineSet.SelectSingleNode("AppPool");

            // RemoveAll on an element removes both its children and its attributes, so any
            // attributes on AppPool are lost too.
            IndexNode.RemoveAll();

            // A null list leaves AppPool empty, and the empty element is still saved; an empty
            // list has the same result.
            if (pool != null)
            {
                foreach (var item in pool)
                {
                    // Each entry becomes its own item element, and duplicate entries are kept.
                    // Example: ["A", "B"] is written as
                    // <AppPool><item>A</item><item>B</item></AppPool>, and GetPool then returns
                    // ["A", "B"].
                    XmlElement xe = xmlDoc.CreateElement("item");
                    xe.InnerText = item;
                    IndexNode.AppendChild(xe);
                }
            }

            xmlDoc.Save(filePath);
            return true;
        }
        /// <summary>
        /// 返回系统中自动开启IIS的状态
        /// </summary>
        public string GetIISState()
        {
            // Reads VirtualMachineSet/VitrualMachineState; the element name in the path must keep
            // that exact spelling to match the file.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet"); // 当前选择的子节点
            XmlNode VitrualMachineStateNode = VirtualMachineSet.SelectSingleNode("VitrualMachineState");
            return VitrualMachineStateNode.InnerText;
        }

        /// <summary>
        /// 设置系统自动开启IIS
        /// </summary>
        /// <param name="state">开启状态</param>
        public bool SetIISState(string state)
        {
            // The state is stored as any string, with no check on its value.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet"); // 当前选择的子节点
            XmlNode VitrualMachineStateNode = VirtualMachineSet.SelectSingleNode("VitrualMachineState");
            VitrualMachineStateNode.InnerText = state;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// 返回默认的FTP文件路径
        /// </summary>
        public string GetFtpFilePath()
        {
            // The FTP path is read from FtpSet/FilePath, a section separate from
            // VirtualMachineSet.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode FtpSet = Config.SelectSingleNode("FtpSet"); // 当前选择的子节点
            XmlNode FilePathNode = FtpSet.SelectSingleNode("FilePath");
            return FilePathNode.InnerText;
        }

        /// <summary>
        /// 设置FTP地址
        /// </summary>
        /// <param name="path">FTP地址</param>
        public bool SetFtpFilePath(string path)
        {
            // Overwrites FtpSet/FilePath with the path exactly as given; the path is not checked
            // against the disk.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode FtpSet = Config.SelectSingleNode("FtpSet"); // 当前选择的子节点
            XmlNode FilePathNode = FtpSet.SelectSingleNode("FilePath");
            FilePathNode.InnerText = path;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// 返回Web文件路径
        /// </summary>
        public string GetWebFilePath()
        {
            // The Web path lives under VirtualMachineSet/WebFilePath, not under FtpSet.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet"); // 当前选择的子节点
            XmlNode WebFilePathNode = VirtualMachineSet.SelectSingleNode("WebFilePath");
            return WebFilePathNode.InnerText;
        }

        /// <summary>
        /// 设置Web文件路径
        /// </summary>
        /// <param name="Path">文件路径</param>
        public bool SetWebFilePath(string Path)
        {
            // Same write pattern as SetFtpFilePath, aimed at VirtualMachineSet/WebFilePath
            // instead.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode VirtualMachineSet = Config.SelectSingleNode("VirtualMachineSet"); // 当前选择的子节点
            XmlNode WebFilePathNode = VirtualMachineSet.SelectSingleNode("WebFilePath");
            WebFilePathNode.InnerText = Path;
            xmlDoc.Save(filePath);
            return true;
        }

        #endregion

        #region FtpSet DBSet PlanTast LogData

        /// <summary>
        /// 返回系统中自动开启Ftp的状态
        /// </summary>
        public string GetFtpState()
        {
            // Reads FtpSet/FtpState as a plain string, with no parsing.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode FtpSet = Config.SelectSingleNode("FtpSet"); // 当前选择的子节点
            XmlNode FtpStateNode = FtpSet.SelectSingleNode("FtpState");
            return FtpStateNode.InnerText;
        }

        /// <summary>
        /// 设置Ftp开启状态
        /// </summary>
        /// <param name="state">开启状态</param>
        public bool SetFtpState(string state)
        {
            // Stores the state string under FtpSet/FtpState as given.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode FtpSet = Config.SelectSingleNode("FtpSet"); // 当前选择的子节点
            XmlNode FtpStateNode = FtpSet.SelectSingleNode("FtpState");
            FtpStateNode.InnerText = state;
            xmlDoc.Save(filePath);
            return true;
        }


        /// <summary>
        /// 返回默认的替换数据库的文件路径
        /// </summary>
        public string GetDBFilePath()
        {
            // Reads DBSet/DBFilePath; this and the MYDBFilePath element are separate siblings
            // under DBSet.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode DBFilePathNode = DBSet.SelectSingleNode("DBFilePath");
            return DBFilePathNode.InnerText;
        }

        /// <summary>
        /// 设置默认的替换数据库的文件路径
        /// </summary>
        /// <param name="path">文件路径</param>
        public bool SetDBFilePath(string path)
        {
            // Writes DBSet/DBFilePath and leaves MYDBFilePath untouched.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode DBFilePathNode = DBSet.SelectSingleNode("DBFilePath");
            DBFilePathNode.InnerText = path;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// 返回默认的替换数据库的文件路径（Mysql）
        /// </summary>
        public string GetMYDBFilePath()
        {
            // Reads DBSet/MYDBFilePath, separate from DBFilePath.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode MYDBFilePathNode = DBSet.SelectSingleNode("MYDBFilePath");
            return MYDBFilePathNode.InnerText;
        }


        /// <summary>
        /// 设置默认的替换数据库的文件路径（Mysql）
        /// </summary>
        /// <param name="path">文件路径</param>
        public bool SetMYDBFilePath(string path)
        {
            // Writes DBSet/MYDBFilePath only.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode MYDBFilePathNode = DBSet.SelectSingleNode("MYDBFilePath");
            MYDBFilePathNode.InnerText = path;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// 返回默认的sa密码
        /// </summary>
        public string GetSaPassword()
        {
            // The file holds only the encrypted form of this password, and the decrypted text is
            // what gets returned.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode SaPasswordNode = DBSet.SelectSingleNode("SaPassword");
            // A new SymmetricCryption is created on each call, so this value round-trips only if a
            // fresh instance can decrypt what another instance encrypted in SetSaPassword.
            ICryption c = new SymmetricCryption();
            return c.Decrypt(SaPasswordNode.InnerText);
        }

        /// <summary>
        /// 设置默认的sa密码
        /// </summary>
        /// <param name="password">sa密码</param>
        public bool SetSaPassword(string password)
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode SaPasswordNode = DBSet.SelectSingleNode("SaPassword");
            ICryption c = new SymmetricCryption();
            // The password is encrypted before it is placed in the document, so the saved file
            // holds the Encrypt output rather than the text passed in.
            SaPasswordNode.InnerText = c.Encrypt(password);
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// 返回默认的root密码
        /// </summary>
        public string GetRootPassword()
        {
            // Works like GetSaPassword but reads DBSet/RootPassword.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode RootPassWordNode = DBSet.SelectSingleNode("RootPassword");
            ICryption c = new SymmetricCryption();
            // Decrypt gets the element's full InnerText, so that text must be exactly what Encrypt
            // produced.
            return c.Decrypt(RootPassWordNode.InnerText);
        }

        /// <summary>
        /// 设置默认的root密码
        /// </summary>
        /// <param name="password">root密码</param>
        public bool SetRootPassword(string password)
        {
            // Works like SetSaPassword but writes DBSet/RootPassword.
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode DBSet = Config.SelectSingleNode("DBSet"); // 当前选择的子节点
            XmlNode RootPassWordNode = DBSet.SelectSingleNode("RootPassword");
            ICryption c = new SymmetricCryption();
            // Encryption happens before the save, as for the sa password.
            RootPassWordNode.InnerText = c.Encrypt(password);
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// PlanTast is read as a direct child of Config, with no intermediate section, and its
        /// whole InnerText is returned as the time string.
        /// </summary>
        public string GetPlanTime()
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode PlanTastNode = Config.SelectSingleNode("PlanTast"); // 当前选择的子节点
            return PlanTastNode.InnerText;
        }

        /// <summary>
        /// The time string is stored as given, with no format check.
        /// </summary>
        public bool SetPlanTime(string time)
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode PlanTastNode = Config.SelectSingleNode("PlanTast"); // 当前选择的子节点
            PlanTastNode.InnerText = time;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// PlanTastState is a separate sibling of PlanTast under Config, so changing the time does
        /// not change the state, and the reverse.
        /// </summary>
        public string GetPlanTimeState()
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode PlanTastStateNode = Config.SelectSingleNode("PlanTastState"); // 当前选择的子节点
            return PlanTastStateNode.InnerText;
        }

        /// <summary>
        /// Writes Config/PlanTastState as given.
        /// </summary>
        public bool SetPlanTimeState(string state)
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode PlanTastStateNode = Config.SelectSingleNode("PlanTastState"); // 当前选择的子节点
            PlanTastStateNode.InnerText = state;
            xmlDoc.Save(filePath);
            return true;
        }

        /// <summary>
        /// The number of days is kept as text in Config/LogData and returned without being parsed.
        /// </summary>
        public string GetLogDeleteDays()
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return "";
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode LogDataNode = Config.SelectSingleNode("LogData"); // 当前选择的子节点
            return LogDataNode.InnerText;
        }

        /// <summary>
        /// The day value is stored as a string, so any text is accepted and saved.
        /// </summary>
        public bool SetLogDeleteDays(string day)
        {
            _error_Message = "";
            if (File.Exists(filePath))
                xmlDoc.Load(filePath);
            else
            {
                _error_Message = "SystemConfig.xml 文件不存在";
                return false;
            }

            XmlNode Config = xmlDoc.SelectSingleNode("Config");                 // 当前选择的根节点
            XmlNode LogDataNode = Config.SelectSingleNode("LogData"); // 当前选择的子节点
            LogDataNode.InnerText = day;
            xmlDoc.Save(filePath);
            return true;
        }

        #endregion
    }
}
