/*
 * Turns a provider name into a factory that returns new, unconfigured OLE DB connection, command,
 * adapter and parameter objects typed as the provider-neutral ADO.NET interfaces.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VirtualMachine.DBControlClass
{
    public class OledbControl : IDBControl
    {
        public IDbConnection GetDBConnection()
        {
            return new OleDbConnection();
        }

        public IDbCommand GetDBCommand()
        {
            return new OleDbCommand();
        }

        public IDbDataAdapter GetDataAdapter()
        {
            return new OleDbDataAdapter();
        }

        public IDataParameter GetDataParameter()
        {
            return new OleDbParameter();
        }
    }

    public class DBType
    {
        string _Type = "";

        public DBType(string type)
        {
            // Lower-casing here lets GetIDBControl match "OleDb" or "OLEDB" against its lowercase
            // cases; a null type throws before the field is set.
            _Type = type.ToLower();
        }

        public string Type
        {
            get
            {
                return _Type;
            }
        }

        public IDBControl GetIDBControl()
        {
            // Only "oledb" yields a factory; "sql", "odbc" and any other name return null, so
            // callers must check the result.
            switch (_Type)
            {
                case "oledb":
                    return new OledbControl();

                case "sql":
                    return null;

                case "odbc":
                    return null;
            }

            return null;
        }
    }

    public interface IDBControl
    {
        IDbConnection GetDBConnection();

        IDbCommand GetDBCommand();

        IDbDataAdapter GetDataAdapter();

        IDataParameter GetDataParameter();
    }
}
