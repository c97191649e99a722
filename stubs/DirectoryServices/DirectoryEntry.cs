// Stand-in for System.DirectoryServices on "IIS://localhost/..." paths (the IIS metabase), with only
// the members that IIsControlClass and StupClass use. The metabase is one XML file: the
// VM_METABASE environment variable, else metabase.xml in the working folder, made with a small
// default tree when missing. A key is <key n="NAME">, a property <p n="NAME"> holding one <string>,
// <int> or <bool> element per value; KeyType is the schema class. Key and property names match
// without regard to case, as in the metabase. Each entry reads the file when first used and keeps
// its own property cache; CommitChanges/SetInfo write that cache back to the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private const string DefaultTree =
            "<key n=\"localhost\"><p n=\"KeyType\"><string>IIsComputer</string></p>" +
            "<key n=\"W3SVC\"><p n=\"KeyType\"><string>IIsWebService</string></p>" +
            "<p n=\"WebSvcExtRestrictionList\"><string>0,*.dll</string><string>0,*.exe</string>" +
            "<string>0,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,0,ASP.NET v2.0.50727,ASP.NET v2.0.50727</string></p>" +
            "<key n=\"INFO\"><p n=\"KeyType\"><string>IIsWebInfo</string></p><p n=\"MajorIISVersionNumber\"><int>6</int></p></key>" +
            "<key n=\"AppPools\"><p n=\"KeyType\"><string>IIsApplicationPools</string></p>" +
            "<key n=\"DefaultAppPool\"><p n=\"KeyType\"><string>IIsApplicationPool</string></p></key></key></key></key>";

        internal static readonly object Sync = new object();

        internal readonly string path;
        private XmlElement node;
        private bool isNew;

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        internal DirectoryEntry(string path, XmlElement node, bool isNew)
        {
            this.path = path;
            this.node = node;
            this.isNew = isNew;
        }

        public string Name
        {
            get { return Node.GetAttribute("n"); }
        }

        public string SchemaClassName
        {
            get
            {
                object type = Properties["KeyType"].Value;
                return type == null ? "IIsObject" : type.ToString();
            }
        }

        public PropertyCollection Properties
        {
            get { return new PropertyCollection(Node); }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(this); }
        }

        internal XmlElement Node
        {
            get
            {
                if (node == null)
                {
                    node = Locate(Load(), path);
                    if (node == null)
                        throw NotFound();
                }
                return node;
            }
        }

        /// <summary>
        /// The body is empty here, so nothing is released, whereas the Close of
        /// System.DirectoryServices releases the underlying ADSI object. An entry in this stub
        /// keeps only its XML element, and unsaved property changes stay in it.
        /// </summary>
        public void Close()
        {
        }

        public void CommitChanges()
        {
            lock (Sync)
            {
                XmlDocument doc = Load();
                XmlElement target;
                if (isNew)
                {
                    XmlElement parent = Locate(doc, path.Substring(0, path.LastIndexOf('/')));
                    if (parent == null)
                        throw NotFound();
                    if (Child(parent, Name) != null)
                        throw new COMException("Cannot create a file when that file already exists.", unchecked((int)0x800700B7));
                    target = (XmlElement)parent.AppendChild(doc.CreateElement("key"));
                    target.SetAttribute("n", Name);
                }
                else
                {
                    target = Locate(doc, path);
                    if (target == null)
                        throw NotFound();
                }
                foreach (XmlNode p in target.SelectNodes("p"))
                    target.RemoveChild(p);
                XmlNode firstKey = target.SelectSingleNode("key");
                foreach (XmlNode p in Node.SelectNodes("p"))
                    target.InsertBefore(doc.ImportNode(p, true), firstKey);
                Save(doc);
                isNew = false;
            }
        }

        /// <summary>
        /// Only the names below are handled here, and any other name throws COMException
        /// 0x80020006; the real Invoke calls whatever method the ADSI object behind the entry
        /// exposes.
        /// </summary>
        public object Invoke(string methodName, params object[] args)
        {
            switch (methodName.ToLowerInvariant())
            {
                case "create":
                    return NewChild(path, Convert.ToString(args[1], CultureInfo.InvariantCulture), (string)args[0]);
                case "put":
                    Properties[(string)args[0]].Value = args[1];
                    return null;
                case "setinfo":
                    CommitChanges();
                    return null;
                case "start":
                case "stop":
                    // ServerState: 2 started, 4 stopped.
                    Properties["ServerState"].Value = methodName.ToLowerInvariant() == "start" ? 2 : 4;
                    CommitChanges();
                    return null;
                case "appcreate3":
                    // args: application mode, pool name, create the pool if missing.
                    Properties["AppIsolated"].Value = args[0];
                    Properties["AppPoolId"].Value = args[1];
                    Properties["AppRoot"].Value = "/LM" + path.Substring(path.IndexOf('/', 6));
                    CommitChanges();
                    DirectoryEntries pools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools").Children;
                    if (Convert.ToBoolean(args[2]) && Child(pools.Fresh(), (string)args[1]) == null)
                        pools.Add((string)args[1], "IIsApplicationPool").CommitChanges();
                    return null;
                case "backup":
                    // args: backup name, version (0xFFFFFFFF: next free), flags (1: overwrite).
                    lock (Sync)
                    {
                        Load();
                        string file = BackupFile(args[0], args[1]);
                        if (File.Exists(file) && (Convert.ToUInt32(args[2]) & 1) == 0)
                            throw new COMException("Cannot create a file when that file already exists.", unchecked((int)0x800700B7));
                        File.Copy(MetabaseFile(), file, true);
                    }
                    return null;
                case "restore":
                    // args: backup name, version (0xFFFFFFFE: highest), flags.
                    lock (Sync)
                    {
                        string file = BackupFile(args[0], args[1]);
                        if (!File.Exists(file))
                            throw new COMException("The system cannot find the file specified.", unchecked((int)0x80070002));
                        XmlDocument doc = new XmlDocument();
                        doc.Load(file);
                        Save(doc);
                    }
                    return null;
                default:
                    throw new COMException("Unknown name.", unchecked((int)0x80020006));
            }
        }

        internal static DirectoryEntry NewChild(string parentPath, string name, string schemaClassName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement key = (XmlElement)doc.AppendChild(doc.CreateElement("key"));
            key.SetAttribute("n", name);
            DirectoryEntry entry = new DirectoryEntry(parentPath.TrimEnd('/') + "/" + name, key, true);
            entry.Properties["KeyType"].Value = schemaClassName;
            return entry;
        }

        /// <summary>
        /// Backups are MetaBack\NAME.MDversion beside the metabase file.
        /// </summary>
        private static string BackupFile(object name, object version)
        {
            string n = Convert.ToString(name);
            if (n == "" || n == "." || n == ".." || n.IndexOfAny(new char[] { '/', '\\', '*', '?' }) >= 0)
                throw new COMException("The parameter is incorrect.", unchecked((int)0x80070057));
            string dir = Path.Combine(Path.GetDirectoryName(MetabaseFile()), "MetaBack");
            Directory.CreateDirectory(dir);
            long v = Convert.ToInt64(version);
            if (v >= 0xFFFFFFFE)
            {
                long highest = -1;
                foreach (string f in Directory.GetFiles(dir, n + ".MD*"))
                {
                    long x;
                    if (long.TryParse(Path.GetExtension(f).Substring(3), NumberStyles.None, CultureInfo.InvariantCulture, out x) && x > highest)
                        highest = x;
                }
                v = v == 0xFFFFFFFF ? highest + 1 : Math.Max(highest, 0);
            }
            return Path.Combine(dir, n + ".MD" + v.ToString(CultureInfo.InvariantCulture));
        }

        internal static string MetabaseFile()
        {
            string file = Environment.GetEnvironmentVariable("VM_METABASE");
            return Path.GetFullPath(string.IsNullOrEmpty(file) ? "metabase.xml" : file);
        }

        internal static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            lock (Sync)
            {
                if (File.Exists(MetabaseFile()))
                {
                    doc.Load(MetabaseFile());
                }
                else
                {
                    doc.LoadXml(DefaultTree);
                    Save(doc);
                }
            }
            return doc;
        }

        internal static void Save(XmlDocument doc)
        {
            // Written beside and renamed over, so another process never reads half a file.
            string file = MetabaseFile();
            string temp = file + "." + Guid.NewGuid().ToString("N");
            doc.Save(temp);
            if (File.Exists(file))
                File.Replace(temp, file, null);
            else
                File.Move(temp, file);
        }

        /// <summary>
        /// path is "IIS://localhost/KEY/KEY/..."; the machine part names the root key.
        /// </summary>
        internal static XmlElement Locate(XmlDocument doc, string path)
        {
            string[] parts = path.Split('/');
            XmlElement key = doc.DocumentElement;
            for (int i = 3; i < parts.Length && key != null; i++)
            {
                if (parts[i] != "")
                    key = Child(key, parts[i]);
            }
            return key;
        }

        internal static XmlElement Child(XmlElement parent, string name)
        {
            foreach (XmlElement key in parent.SelectNodes("key"))
            {
                if (string.Equals(key.GetAttribute("n"), name, StringComparison.OrdinalIgnoreCase))
                    return key;
            }
            return null;
        }

        internal static COMException NotFound()
        {
            return new COMException("The system cannot find the path specified.", unchecked((int)0x80070003));
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        private readonly DirectoryEntry container;

        internal DirectoryEntries(DirectoryEntry container)
        {
            this.container = container;
        }

        internal XmlElement Fresh()
        {
            XmlElement key = DirectoryEntry.Locate(DirectoryEntry.Load(), container.path);
            if (key == null)
                throw DirectoryEntry.NotFound();
            return key;
        }

        public IEnumerator GetEnumerator()
        {
            List<DirectoryEntry> children = new List<DirectoryEntry>();
            foreach (XmlElement key in Fresh().SelectNodes("key"))
                children.Add(new DirectoryEntry(container.path.TrimEnd('/') + "/" + key.GetAttribute("n"), key, false));
            return children.GetEnumerator();
        }

        public DirectoryEntry Find(string name, string schemaClassName)
        {
            XmlElement key = DirectoryEntry.Child(Fresh(), name);
            if (key == null)
                throw DirectoryEntry.NotFound();
            DirectoryEntry entry = new DirectoryEntry(container.path.TrimEnd('/') + "/" + key.GetAttribute("n"), key, false);
            if (schemaClassName != null && !string.Equals(entry.SchemaClassName, schemaClassName, StringComparison.OrdinalIgnoreCase))
                throw DirectoryEntry.NotFound();
            return entry;
        }

        public DirectoryEntry Add(string name, string schemaClassName)
        {
            return DirectoryEntry.NewChild(container.path, name, schemaClassName);
        }

        public void Remove(DirectoryEntry entry)
        {
            lock (DirectoryEntry.Sync)
            {
                XmlElement parent = Fresh();
                XmlElement key = DirectoryEntry.Child(parent, entry.Name);
                if (key == null)
                    throw DirectoryEntry.NotFound();
                parent.RemoveChild(key);
                DirectoryEntry.Save(parent.OwnerDocument);
            }
        }
    }

    public class PropertyCollection
    {
        private readonly XmlElement node;

        internal PropertyCollection(XmlElement node)
        {
            this.node = node;
        }

        public PropertyValueCollection this[string propertyName]
        {
            get { return new PropertyValueCollection(node, propertyName); }
        }
    }

    /// <summary>
    /// Numbers (enums too) are kept as int, as the metabase keeps DWORDs; bool as bool; the rest as
    /// string. Value is null for no value, the value itself for one, object[] for several.
    /// </summary>
    public class PropertyValueCollection
    {
        private readonly XmlElement node;
        private readonly string name;

        internal PropertyValueCollection(XmlElement node, string name)
        {
            this.node = node;
            this.name = name;
        }

        public int Count
        {
            get { return Values().Count; }
        }

        public object Value
        {
            get
            {
                List<object> values = Values();
                if (values.Count == 0)
                    return null;
                return values.Count == 1 ? values[0] : values.ToArray();
            }
            set
            {
                List<object> values = new List<object>();
                if (value is Array)
                {
                    foreach (object o in (Array)value)
                        values.Add(o);
                }
                else if (value != null)
                {
                    values.Add(value);
                }
                Write(values);
            }
        }

        public object this[int index]
        {
            get { return Values()[index]; }
            // An index equal to Count appends a value here, whereas the real
            // PropertyValueCollection throws ArgumentOutOfRangeException for any index outside the
            // list.
            set
            {
                List<object> values = Values();
                if (index == values.Count)
                    values.Add(value);
                else
                    values[index] = value;
                Write(values);
            }
        }

        private XmlElement Element()
        {
            foreach (XmlElement p in node.SelectNodes("p"))
            {
                if (string.Equals(p.GetAttribute("n"), name, StringComparison.OrdinalIgnoreCase))
                    return p;
            }
            return null;
        }

        private List<object> Values()
        {
            List<object> values = new List<object>();
            XmlElement p = Element();
            if (p != null)
            {
                foreach (XmlElement v in p.SelectNodes("*"))
                {
                    if (v.Name == "int")
                        values.Add(int.Parse(v.InnerText, CultureInfo.InvariantCulture));
                    else if (v.Name == "bool")
                        values.Add(bool.Parse(v.InnerText));
                    else
                        values.Add(v.InnerText);
                }
            }
            return values;
        }

        private void Write(List<object> values)
        {
            XmlElement p = Element();
            if (p != null)
                node.RemoveChild(p);
            if (values.Count == 0)
                return;
            p = node.OwnerDocument.CreateElement("p");
            p.SetAttribute("n", name);
            foreach (object o in values)
            {
                TypeCode type = o == null ? TypeCode.Empty : Type.GetTypeCode(o.GetType());
                XmlElement v;
                if (type == TypeCode.Boolean)
                {
                    v = node.OwnerDocument.CreateElement("bool");
                    v.InnerText = (bool)o ? "true" : "false";
                }
                else if (type >= TypeCode.SByte && type <= TypeCode.UInt64)
                {
                    v = node.OwnerDocument.CreateElement("int");
                    v.InnerText = unchecked((int)Convert.ToInt64(o)).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    v = node.OwnerDocument.CreateElement("string");
                    v.InnerText = Convert.ToString(o, CultureInfo.InvariantCulture);
                }
                p.AppendChild(v);
            }
            node.InsertBefore(p, node.SelectSingleNode("key"));
        }
    }
}
