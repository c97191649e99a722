/*
 * Wraps an OLE DB database of manager accounts, IIS site records, application pools, database
 * records, logs and backups, with one method per query. Each public operation builds positional
 * parameters through GetDataParameter and hands its SQL to one of four private runners:
 * ExecuteNonQuery for writes, ExecuteScalar for COUNT(*) checks, GetData for DataSet reads and
 * GetReader for streamed reads. All runners share one connection and one data adapter owned by the
 * instance. Each runner leaves the connection closed when it returns, except GetReader on success.
 * Most database failures come back as a false or null return, with the message left in the
 * matching Error_ property.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.Data;
using VirtualMachine.CryptionClass;

namespace VirtualMachine.DBControlClass
{
	/// <summary>
	/// An instance is bound to the connection string given at construction. It keeps state between
	/// calls: the shared connection and the last error text of each operation. Callers read that
	/// text right after the call that set it, and one instance should serve one call at a time.
	/// </summary>
	class DBFunctionClass
	{
		/// <summary>
		/// Every runner uses this connection. Opening a connection that is already open throws, so
		/// a runner must close it before it returns. A reader from GetReader must be closed
		/// together with this connection before the next call.
		/// </summary>
		private IDbConnection Connection;
		/// <summary>
		/// Reused by GetData, which puts a fresh SelectCommand on it for each call.
		/// </summary>
		private IDbDataAdapter DataAdapter;
		/// <summary>
		/// Factory for the connection, adapter, command and parameter objects, so the rest of the
		/// class works only through the System.Data interfaces.
		/// </summary>
		private IDBControl dbControl;
		/// <summary>
		/// Manager passwords go through Encrypt before they are stored or compared. Login, password
		/// change and account edits must therefore use the same kind of ICryption, or the stored
		/// values will never match.
		/// </summary>
		ICryption cryption = new SymmetricCryption();

		/// <summary>
		/// The provider kind is fixed by the string passed to DBType. The connection is only
		/// configured here, not opened.
		/// </summary>
		public DBFunctionClass(string connectionString)
		{
			DBType dbType = new DBType("Oledb");
			dbControl = dbType.GetIDBControl();
			Connection = dbControl.GetDBConnection();
			Connection.ConnectionString = connectionString;
			DataAdapter = dbControl.GetDataAdapter();
		}

		/// <summary>
		/// OLE DB binds "?" marks by position, not by name, so the name given here is only a label.
		/// The order of the array passed to a runner must match the order of the "?" marks in its
		/// SQL. Every value arrives as a string, and the DbType tells the provider how to convert
		/// it; for example, "25" with DbType.Int64 is sent as a number.
		/// </summary>
		private IDataParameter GetDataParameter(string PName, String Pvalue, ParameterDirection Pdirection, DbType Ptype)
		{
			IDataParameter parameter = dbControl.GetDataParameter();
			parameter.ParameterName = PName;
			parameter.Value = Pvalue;
			parameter.Direction = Pdirection;
			parameter.DbType = Ptype;
			return parameter;
		}

		/// <summary>
		/// Reports success only when at least one row was affected. Zero rows counts as failure and
		/// stores a fixed message, so an update whose WHERE clause matches nothing (unknown ID,
		/// wrong old password) returns false even though nothing threw. An exception becomes its
		/// message, and the finally block closes the connection on every path.
		/// </summary>
		private bool ExecuteNonQuery(string commandText, IDataParameter[] parameters, ref string Error_Message)
		{
			bool operationResult = false;
			IDbCommand command = dbControl.GetDBCommand();
			command.Connection = Connection;
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;

			// A null array stands for SQL with no "?" marks, as in DeleteAllAppPool.
			if (parameters != null)
			{
				// Parameters are attached in array order, which is the order the provider binds
				// them to the "?" marks.
				foreach (IDataParameter parameter in parameters)
				{
					command.Parameters.Add(parameter);
				}
			}

			try
			{
				Connection.Open();
				int rows = command.ExecuteNonQuery();
				if (rows > 0)
				{
					operationResult = true;
				}
				else
				{
					Error_Message = "执行条数为 0";
				}
			}
			catch (Exception e)
			{
				Error_Message = e.Message;
			}
			finally
			{
				Connection.Close();
			}

			return operationResult;
		}

		/// <summary>
		/// Runs a single-value query, which in this class is always a SELECT COUNT(*), and returns
		/// true when the value is above zero. The result is cast straight to int, so any other type
		/// throws into the catch and gives false. A zero count stores a fixed not-found message,
		/// which every Check method inherits.
		/// </summary>
		private bool ExecuteScalar(string commandText, IDataParameter[] parameters, ref string Error_Message)
		{
			bool operationResult = false;
			IDbCommand command = dbControl.GetDBCommand();
			command.Connection = Connection;
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;
			if (parameters != null)
			{
				foreach (IDataParameter parameter in parameters)
				{
					command.Parameters.Add(parameter);
				}
			}

			try
			{
				Connection.Open();
				int rows = (int)command.ExecuteScalar();
				if (rows > 0)
				{
					operationResult = true;
				}
				else
				{
					Error_Message = "用户不存在";
				}
			}
			catch (Exception e)
			{
				Error_Message = e.Message;
			}
			finally
			{
				Connection.Close();
			}
			return operationResult;
		}

		/// <summary>
		/// Fills a new DataSet through the shared adapter without opening the connection here: Fill
		/// opens a closed connection itself and leaves it in the state it found it. On failure the
		/// message is stored and null is returned. On success the set holds one table, possibly
		/// with zero rows, so callers test both for null and for Rows.Count.
		/// </summary>
		private DataSet GetData(string commandText, IDataParameter[] parameters, ref string Error_Message)
		{
			IDbCommand command = dbControl.GetDBCommand();
			command.Connection = Connection;
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;
			// SelectCommand is replaced on each call, so no command carries over from one query to
			// the next.
			DataAdapter.SelectCommand = command;
			DataSet dataSet = new DataSet();
			if (parameters != null)
			{
				foreach (IDataParameter parameter in parameters)
				{
					command.Parameters.Add(parameter);
				}
			}
			try
			{
				DataAdapter.Fill(dataSet);
			}
			catch (Exception e)
			{
				Error_Message = e.Message;
				dataSet = null;
			}

			return dataSet;
		}

		/// <summary>
		/// Opens the connection and returns a live reader, leaving the connection open on success.
		/// The caller must close both the reader and Connection before any other method of this
		/// instance runs, as UserLogin does. On failure the message is stored and null is returned.
		/// </summary>
		public IDataReader GetReader(string commandText, IDataParameter[] parameters, ref string Error_Message)
		{
			IDbCommand command = dbControl.GetDBCommand();
			command.Connection = Connection;
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;
			if (parameters != null)
			{
				foreach (IDataParameter parameter in parameters)
				{
					command.Parameters.Add(parameter);
				}
			}

			IDataReader reader;
			try
			{
				Connection.Open();
				reader = command.ExecuteReader();
			}
			catch (Exception e)
			{
				// Open may have succeeded before ExecuteReader threw, so the shared connection is
				// closed here to keep later calls working.
				Connection.Close();
				Error_Message = e.Message;
				reader = null;
			}
			return reader;
		}

		/// <summary>
		/// Each public operation clears a message field like this one, and the runner fills it by
		/// ref. The property therefore holds the text of that operation's latest failure, or ""
		/// after a success.
		/// </summary>
		private string _Error_UserLogin = "";
		public string Error_UserLogin
		{
			get { return _Error_UserLogin; }
		}

		/// <summary>
		/// Logs a manager in with three queries. First a COUNT(*) on name and encrypted password,
		/// then a select of the matching row to read its ID into uid, then an update of the login
		/// counter, last login time and IP for that ID. The return value is the result of the last
		/// step that ran, so true means the account matched and the login record was updated.
		/// </summary>
		public bool UserLogin(string name, string password, string IP, ref string uid)
		{
			_Error_UserLogin = "";
			// Stored passwords are in encrypted form, so the plain one is replaced before binding.
			// The same encrypted value is reused by the second query.
			password = cryption.Encrypt(password);
			string commandText = "Select COUNT(*) from ManagerTable where MName = ? and MPassword = ? ";
			IDataParameter name_parameter = GetDataParameter("@MName", name, ParameterDirection.Input, DbType.String);
			IDataParameter password_parameter = GetDataParameter("@MPassword", password, ParameterDirection.Input, DbType.String);
			// The order name, password matches the two "?" marks of the WHERE clause.
			IDataParameter[] parameters = new IDataParameter[2] { name_parameter, password_parameter };
			bool result = ExecuteScalar(commandText, parameters, ref _Error_UserLogin);
			if (result)
			{
				// A parameter object can belong to only one command's collection, so fresh objects
				// are built for the second query.
				IDataParameter mname = GetDataParameter("@MName", name, ParameterDirection.Input, DbType.String);
				IDataParameter mpassword = GetDataParameter("@MPassword", password, ParameterDirection.Input, DbType.String);
				IDataParameter[] para = new IDataParameter[2] { mname, mpassword };
				commandText = "Select * from ManagerTable where MName = ? and MPassword = ?";
				IDataReader reader = GetReader(commandText, para, ref _Error_UserLogin);
				if (reader != null)
				{
					// If several rows match, uid ends up holding column 0 of the last row read.
					// That value is what the update below binds to MID.
					while (reader.Read())
					{
						uid = reader[0].ToString();
					}
					reader.Close();
					// The reader kept the shared connection open, and closing it here lets
					// ExecuteNonQuery open it again.
					Connection.Close();
					commandText = "UPDATE ManagerTable set LoginTimes=LoginTimes+1, LastLoginDate = ?,LastLoginIP=? where MID=?";
					// The current time is sent as text formatted by the process's current culture
					// and converted by the provider under DbType.DateTime.
					IDataParameter loginDate = GetDataParameter("@LastLoginDate", DateTime.Now.ToLocalTime().ToString(), ParameterDirection.Input, DbType.DateTime);
					IDataParameter loginIP = GetDataParameter("@LastLoginIP", IP, ParameterDirection.Input, DbType.String);
					// uid is bound as Int64; if no row was read it still holds whatever the caller
					// passed in.
					IDataParameter dataParameter = GetDataParameter("@MID", uid, ParameterDirection.Input, DbType.Int64);
					IDataParameter[] dataPara = new IDataParameter[3] { loginDate, loginIP, dataParameter };
					result = ExecuteNonQuery(commandText, dataPara, ref _Error_UserLogin);
				}
				else
				{
					// reader is null only when GetReader failed, and that message is already in
					// _Error_UserLogin.
					result = false;
				}
			}
			return result;
		}

		private string _Error_ChangePW = "";
		public string Error_ChangePW
		{
			get { return _Error_ChangePW; }
		}

		/// <summary>
		/// Both passwords are encrypted before binding, and the array order (new, MID, old) follows
		/// the three "?" marks. A wrong old password or an unknown MID returns false with the
		/// zero-rows message, not an exception. Mid must be non-null because its ToString call runs
		/// outside the runner's try block.
		/// </summary>
		public bool ChangePassword(string newPassword, string oldPassword, string Mid)
		{
			_Error_ChangePW = "";
			// Only the holder of the current password changes it: otherwise no row matches.
			string commandText = "update ManagerTable set MPassword = ? where MID = ? and MPassword = ?";
			IDataParameter password = GetDataParameter("@MPassword", cryption.Encrypt(newPassword), ParameterDirection.Input, DbType.String);
			IDataParameter mid = GetDataParameter("@Mid", Mid.ToString(), ParameterDirection.Input, DbType.Int32);
			IDataParameter oldpassword = GetDataParameter("@OldPassword", cryption.Encrypt(oldPassword), ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[3] { password, mid, oldpassword };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangePW);
		}

		private string _Error_GetUsers = "";
		public string Error_GetUsers
		{
			get { return _Error_GetUsers; }
		}
		/// <summary>
		/// Returns every manager row, with MPassword in its encrypted form, or null on failure.
		/// </summary>
		public DataSet GetUsers()
		{
			_Error_GetUsers = "";
			string commandText = "select * from ManagerTable";
			return GetData(commandText, null, ref _Error_GetUsers);
		}

		private string _Error_CreateUser = "";
		public string Error_CreateUser
		{
			get { return _Error_CreateUser; }
		}
		/// <summary>
		/// Inserts a manager whose LoginTimes starts at 0 and whose LastLoginDate equals the
		/// creation date. There are eleven parameters for eleven "?" marks, in column order.
		/// Nothing here checks for an existing MName; CheckUserExist does that separately.
		/// </summary>
		public bool CreateUser(string rname, string name, string password, string phone, string Email, string Address, string CreateDate, string LastLoginIP, string remark)
		{
			_Error_CreateUser = "";
			string commandText = "Insert into ManagerTable (RName,MName,MPassword,Phone,Email,Address,CreateDate,LoginTimes,LastLoginDate,LastLoginIP,Remark)  values (?,?,?,?,?,?,?,?,?,?,?)";
			IDataParameter RName = GetDataParameter("@RName", rname, ParameterDirection.Input, DbType.String);
			IDataParameter Mname = GetDataParameter("@MName", name, ParameterDirection.Input, DbType.String);
			IDataParameter Mpassword = GetDataParameter("@MPassword", cryption.Encrypt(password), ParameterDirection.Input, DbType.String);
			IDataParameter Mphone = GetDataParameter("@Phone", phone, ParameterDirection.Input, DbType.String);
			IDataParameter Memail = GetDataParameter("@Email", Email, ParameterDirection.Input, DbType.String);
			IDataParameter Maddress = GetDataParameter("@Address", Address, ParameterDirection.Input, DbType.String);
			IDataParameter Mcreatedate = GetDataParameter("@CreateDate", CreateDate, ParameterDirection.Input, DbType.Date);
			IDataParameter logintimes = GetDataParameter("@LoginTimes", "0", ParameterDirection.Input, DbType.Int64);
			IDataParameter logindate = GetDataParameter("@LastLoginDate", CreateDate, ParameterDirection.Input, DbType.Date);
			IDataParameter loginip = GetDataParameter("@LastLoginIP", LastLoginIP, ParameterDirection.Input, DbType.String);
			IDataParameter mremark = GetDataParameter("@Remark", remark, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[11] { RName, Mname, Mpassword, Mphone, Memail, Maddress, Mcreatedate, logintimes, logindate, loginip, mremark };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateUser);
		}

		private string _Error_ChangeUserInfo = "";
		public string Error_ChangeUserInfo
		{
			get { return _Error_ChangeUserInfo; }
		}
		/// <summary>
		/// Updates a manager by MID. A non-empty password is stored encrypted along with the other
		/// fields.
		/// </summary>
		public bool ChangeUserInfo(string ID, string rname, string name, string password, string phone, string Email, string address, string remark)
		{
			_Error_ChangeUserInfo = "";
			IDataParameter RName = GetDataParameter("@RName", rname, ParameterDirection.Input, DbType.String);
			IDataParameter Mname = GetDataParameter("@MName", name, ParameterDirection.Input, DbType.String);
			IDataParameter Mpassword = GetDataParameter("@MPassword", cryption.Encrypt(password), ParameterDirection.Input, DbType.String);
			IDataParameter Mphone = GetDataParameter("@Phone", phone, ParameterDirection.Input, DbType.String);
			IDataParameter Memail = GetDataParameter("@Email", Email, ParameterDirection.Input, DbType.String);
			IDataParameter Maddress = GetDataParameter("@Address", address, ParameterDirection.Input, DbType.String);
			IDataParameter Mremark = GetDataParameter("@LastLoginIP", remark, ParameterDirection.Input, DbType.String);
			IDataParameter mid = GetDataParameter("@MID", ID, ParameterDirection.Input, DbType.Int32);
			IDataParameter[] parameters = new IDataParameter[8] { RName, Mname, Mpassword, Mphone, Memail, Maddress, Mremark, mid };
			string commandText = "UPDATE ManagerTable set RName=?,MName=?,MPassword=?,Phone=?,Email=?, Address=?,Remark=? where MID=?";
			// A null or empty password switches to the statement that leaves MPassword untouched.
			// The password parameter is dropped from the array, so the remaining seven still line
			// up with the seven "?" marks.
			if (password == null || password == "")
			{
				commandText = "UPDATE ManagerTable set RName=?,MName=?,Phone=?,Email=?, Address=?,Remark=? where MID=?";
				parameters = new IDataParameter[7] { RName, Mname, Mphone, Memail, Maddress, Mremark, mid };
			}
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeUserInfo);
		}

		private string _Error_DeleteUser = "";
		public string Error_DeleteUser
		{
			get { return _Error_DeleteUser; }
		}
		/// <summary>
		/// Deletes one manager by MID. Site, database and log rows that refer to that MID are not
		/// touched by this statement.
		/// </summary>
		public bool DeleteUser(string ID)
		{
			_Error_DeleteUser = "";
			string commandText = "Delete from ManagerTable where MID=?";
			IDataParameter mid = GetDataParameter("@MID", ID, ParameterDirection.Input, DbType.Int32);
			IDataParameter[] parameters = new IDataParameter[1] { mid };
			return ExecuteNonQuery(commandText, parameters, ref _Error_DeleteUser);
		}

		private string _Error_CreateIISSite = "";
		public string Error_CreateIISSite
		{
			get { return _Error_CreateIISSite; }
		}
		/// <summary>
		/// Inserts one site row with sixteen values in the listed column order; the square brackets
		/// quote those column names in the SQL. The site password is stored as given, without going
		/// through cryption. Numeric and date values arrive as strings and are converted by the
		/// provider under their DbType.
		/// </summary>
		public bool CreateIISSite(string MID, string SiteID, string name, string password, string size, string connects, string domain, string createDate, string stopDate, string script, string banonymous, string state, string filePath, string remark, string Sindex, string AppPoolID)
		{
			_Error_CreateIISSite = "";
			string commandText = "Insert into IISSiteTable (MID,SiteID,SName,SPassword,[SSize],[SConnects],[SDomain],CreateDate,StopDate,Script,BAnonymous,[SState],[SFilePath],Remark,SIndex,AppPoolID)  values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
			IDataParameter mid = GetDataParameter("@MID", MID, ParameterDirection.Input, DbType.Int64);
			IDataParameter siteid = GetDataParameter("@SiteID", SiteID, ParameterDirection.Input, DbType.Int64);
			IDataParameter sname = GetDataParameter("@SName", name, ParameterDirection.Input, DbType.String);
			IDataParameter spassword = GetDataParameter("@SPassword", password, ParameterDirection.Input, DbType.String);
			IDataParameter size_ = GetDataParameter("@Size", size, ParameterDirection.Input, DbType.Int32);
			IDataParameter connects_ = GetDataParameter("@Connects", connects, ParameterDirection.Input, DbType.Int32);
			IDataParameter domain_ = GetDataParameter("@Domain", domain, ParameterDirection.Input, DbType.String);
			IDataParameter createdate = GetDataParameter("@CreateDate", createDate, ParameterDirection.Input, DbType.Date);
			IDataParameter stopdate = GetDataParameter("@StopDate", stopDate, ParameterDirection.Input, DbType.Date);
			IDataParameter script_ = GetDataParameter("@Script", script, ParameterDirection.Input, DbType.String);
			IDataParameter anonymous = GetDataParameter("@BAnonymous", banonymous, ParameterDirection.Input, DbType.Int32);
			IDataParameter state_ = GetDataParameter("@State", state, ParameterDirection.Input, DbType.Int32);
			IDataParameter filepath = GetDataParameter("@FilePath", filePath, ParameterDirection.Input, DbType.String);
			IDataParameter remark_ = GetDataParameter("@Remark", remark, ParameterDirection.Input, DbType.String);
			IDataParameter index = GetDataParameter("@Sindex", Sindex, ParameterDirection.Input, DbType.String);
			IDataParameter appid = GetDataParameter("@AppPoolID", AppPoolID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[16] { mid, siteid, sname, spassword, size_, connects_, domain_, createdate, stopdate, script_, anonymous, state_, filepath, remark_, index, appid };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateIISSite);
		}

		private string _Error_GetIISSite = "";
		public string Error_GetIISSite
		{
			get { return _Error_GetIISSite; }
		}
		/// <summary>
		/// Returns all site rows, highest SID first, or null on failure.
		/// </summary>
		public DataSet GetIISSite()
		{
			_Error_GetIISSite = "";
			string commandText = "Select * from IISSiteTable ORDER BY SID desc";
			return GetData(commandText, null, ref _Error_GetIISSite);
		}

		private string _Error_ChangeIISState = "";
		public string Error_ChangeIISState
		{
			get { return _Error_ChangeIISState; }
		}

		/// <summary>
		/// Sets SState for one site chosen by SID; ChangeIISSiteState does the same by SName.
		/// </summary>
		public bool ChangeIISState(string SID, string state)
		{
			_Error_ChangeIISState = "";
			string commandText = "update IISSiteTable set SState=? where SID=? ";
			IDataParameter state_ = GetDataParameter("@SState", state, ParameterDirection.Input, DbType.Int32);
			IDataParameter sid = GetDataParameter("@SID", SID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[2] { state_, sid };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeIISState);

		}
		/// <summary>
		/// Rewrites the SiteID column of one row. Failures land in Error_ChangeIISState, the field
		/// ChangeIISState also uses.
		/// </summary>
		public bool ChangeIISSiteID(string SID, string SiteID)
		{
			_Error_ChangeIISState = "";
			string commandText = "update IISSiteTable set SiteID=? where SID=? ";
			IDataParameter siteID = GetDataParameter("@SiteID", SiteID, ParameterDirection.Input, DbType.Int64);
			IDataParameter sid = GetDataParameter("@SID", SID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[2] { siteID, sid };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeIISState);
		}

		private string _Error_GetIISSiteID = "";
		/// <summary>
		/// Looks up a site by SName and returns the first row, or null when the query failed or
		/// matched nothing. The error text is kept only in _Error_GetIISSiteID.
		/// </summary>
		public DataRow GetIISSiteId(string sName)
		{
			_Error_GetIISSiteID = "";
			string commandText = "select * from IISSiteTable where SName = ?";
			IDataParameter sname = GetDataParameter("@SName", sName, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[1] { sname };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetIISSiteID);
			if (ds != null)
			{
				// A successful fill always yields a first table, so only its row count needs
				// testing.
				if (ds.Tables[0].Rows.Count > 0)
				{
					return ds.Tables[0].Rows[0];
				}
				return null;
			}
			return null;
		}

		private string _Error_ChangeIISSite = "";
		public string Error_ChangeIISSite
		{
			get { return _Error_ChangeIISSite; }
		}
		/// <summary>
		/// Updates the editable columns of one site by SID. The array follows the eleven SET
		/// columns and then SID, twelve in all. MID, SiteID, CreateDate, SFilePath and AppPoolID
		/// are not changed here.
		/// </summary>
		public bool ChangeIISSite(string SID, string name, string password, string size, string connects, string domain, string stopDate, string script, string anonymous, string state, string SIndex, string remark)
		{
			_Error_ChangeIISSite = "";
			string commandText = "update IISSiteTable set SName=?,SPassword=?,SSize=?,SConnects=?,SDomain=?,StopDate=?,Script=?,BAnonymous=?,SState=?,SIndex=?,Remark=?  where SID=?";
			IDataParameter sname = GetDataParameter("@SName", name, ParameterDirection.Input, DbType.String);
			IDataParameter spassword = GetDataParameter("@SPassword", password, ParameterDirection.Input, DbType.String);
			IDataParameter size_ = GetDataParameter("@Size", size, ParameterDirection.Input, DbType.Int32);
			IDataParameter connects_ = GetDataParameter("@Connects", connects, ParameterDirection.Input, DbType.Int32);
			IDataParameter domain_ = GetDataParameter("@Domain", domain, ParameterDirection.Input, DbType.String);
			IDataParameter stopdate = GetDataParameter("@StopDate", stopDate, ParameterDirection.Input, DbType.Date);
			IDataParameter script_ = GetDataParameter("@Script", script, ParameterDirection.Input, DbType.String);
			IDataParameter anonymous_ = GetDataParameter("@BAnonymous", anonymous, ParameterDirection.Input, DbType.Int32);
			IDataParameter state_ = GetDataParameter("@State", state, ParameterDirection.Input, DbType.Int32);
			IDataParameter sindex = GetDataParameter("@FilePath", SIndex, ParameterDirection.Input, DbType.String);
			IDataParameter remark_ = GetDataParameter("@Remark", remark, ParameterDirection.Input, DbType.String);
			IDataParameter sid_ = GetDataParameter("@SID", SID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[12] { sname, spassword, size_, connects_, domain_, stopdate, script_, anonymous_, state_, sindex, remark_, sid_ };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeIISSite);
		}

		private string _Error_ChangeIISSiteState = "";
		public string Error_ChangeIISSiteState
		{
			get { return _Error_ChangeIISSiteState; }
		}
		/// <summary>
		/// Changes SState on every row whose SName matches. The state parameter comes first because
		/// its "?" precedes the WHERE clause.
		/// </summary>
		public bool ChangeIISSiteState(string Sname, string State)
		{
			_Error_ChangeIISSiteState = "";
			string commandText = "update IISSiteTable set SState=? where SName=?";
			IDataParameter sname = GetDataParameter("@SName", Sname, ParameterDirection.Input, DbType.String);
			IDataParameter statei = GetDataParameter("@State", State, ParameterDirection.Input, DbType.Int32);
			IDataParameter[] parameters = new IDataParameter[2] { statei, sname };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeIISSiteState);
		}

		private string _Error_GetIISSingleSite = "";
		public string Error_GetIISSingleSite
		{
			get { return _Error_GetIISSingleSite; }
		}

		/// <summary>
		/// Returns the site row with this SID, or null. After a query that ran but matched nothing,
		/// Error_GetIISSingleSite stays "", which tells that case apart from a failure.
		/// </summary>
		public DataRow GetIISSingleSite(string SID)
		{
			_Error_GetIISSingleSite = "";
			string commandText = "Select * from IISSiteTable where SID = ?";
			IDataParameter sid = GetDataParameter("@SID", SID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { sid };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetIISSingleSite);
			if (ds != null)
			{
				if (ds.Tables[0].Rows.Count > 0)
				{
					return ds.Tables[0].Rows[0];
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// 获取指定站点信息，按SID查询
		/// </summary>
		public DataSet GetIISSingleSite(string SID, string name)
		{
			// Unlike the DataRow overload, this returns the whole DataSet even when it has zero
			// rows; null means only that the query failed.
			_Error_GetIISSingleSite = "";
			string commandText = "Select * from IISSiteTable where SID = ?";
			IDataParameter sid = GetDataParameter("@SID", SID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { sid };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetIISSingleSite);
			if (ds != null)
			{
				return ds;
			}
			return null;
		}

		private string _Error_DeleteIISSite = "";
		public string Error_DeleteIISSite
		{
			get { return _Error_DeleteIISSite; }
		}
		/// <summary>
		/// Deletes the site row by SID. It returns false with the zero-rows message when no row had
		/// that SID.
		/// </summary>
		public bool DeleteIISSite(string SID)
		{
			_Error_DeleteIISSite = "";
			bool result = false;
			string commandText = "Delete from IISSiteTable where SID = ?";
			IDataParameter sid = GetDataParameter("@SID", SID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] dataPara = new IDataParameter[1] { sid };
			result = ExecuteNonQuery(commandText, dataPara, ref _Error_DeleteIISSite);
			return result;
		}

		private string _Error_ChangeAllSitesIp = "";
		public string Error_ChangeAllSitesIP
		{
			get { return _Error_ChangeAllSitesIp; }
		}
		/// <summary>
		/// 批量修改站点的IP
		/// </summary>
		public bool ChangeAllSitesIP(string IP)
		{
			// Rewrites the SDomain of every site so that each binding uses the new IP. An empty or
			// null IP is rejected first, before anything is read or written.
			_Error_ChangeAllSitesIp = "";
			bool result = false;
			if (IP == "" || IP == null)
			{
				_Error_ChangeAllSitesIp = "IP为空";
				return result;
			}

			// Only SID and SDomain are loaded. The rows are edited in memory and written back one
			// by one below; the table is never saved through the adapter.
			string commandText = "select SID,SDomain from IISSiteTable";
			DataSet ds = GetData(commandText, null, ref _Error_ChangeAllSitesIp);
			if (ds == null)
				return result;
			DataTable table = ds.Tables[0];
			for (int count = 0; count < table.Rows.Count; count++)
			{
				string Sdomain = table.Rows[count]["SDomain"].ToString();
				// SDomain holds bindings separated by ';'. From each binding only the text after
				// its last comma is kept.
				string[] domains = Sdomain.Split(';');
				StringBuilder build = new StringBuilder();
				foreach (string domain in domains)
				{
					// Pieces of ten characters or fewer are dropped, which also removes the empty
					// piece after a trailing ';'. Each kept piece becomes IP,80,<text after last
					// comma>; with IP "X", the piece "old,8080,host.name" becomes
					// "X,80,host.name;", so the port becomes 80 whatever it was.
					if (domain.Length > 10)
					{
						build.Append(IP + ",80," + domain.Substring((domain.LastIndexOf(',') + 1)) + ";");
					}
				}
				// The rebuilt string replaces the value only in the in-memory row; it reaches the
				// database in the loop below.
				table.Rows[count]["SDomain"] = build.ToString();
			}

			try
			{
				commandText = "update IISSiteTable set SDomain=? where SID=?";
				// The connection is opened once for the whole loop, and no transaction is used. If
				// one update throws, rows already written keep their new SDomain, the rest keep
				// the old one, and false is returned.
				Connection.Open();
				foreach (DataRow row in table.Rows)
				{
					IDbCommand command = dbControl.GetDBCommand();
					command.Connection = Connection;
					command.CommandText = commandText;
					command.CommandType = CommandType.Text;
					
					IDataParameter Sdomain_ = GetDataParameter("@Domain", row["SDomain"].ToString(), ParameterDirection.Input, DbType.String);
					IDataParameter Sid = GetDataParameter("@SID", row["SID"].ToString(), ParameterDirection.Input, DbType.Int64);
					command.Parameters.Add(Sdomain_);
					command.Parameters.Add(Sid);
					// Affected-row counts are not checked, so a row that matches nothing does not
					// make the call fail.
					command.ExecuteNonQuery();
				}
				result = true;
			}
			catch (Exception e)
			{
				_Error_ChangeAllSitesIp = e.Message;
			}
			finally
			{
				Connection.Close();
			}

			return result;
		}

		private string _Error_CreateAppPool = "";
		public string Error_CreateAppPool
		{
			get { return _Error_CreateAppPool; }
		}

		/// <summary>
		/// Adds a pool whose PCount starts at "0"; the name and remark are stored as given.
		/// </summary>
		public bool CreateAppPool(string name, string remark)
		{
			_Error_CreateAppPool = "";
			string commandText = "Insert into AppPoolTable (PName,PCount,Remark)  values (?,?,?)";
			IDataParameter pname = GetDataParameter("@PName", name, ParameterDirection.Input, DbType.String);
			IDataParameter pcount = GetDataParameter("@PCount", "0", ParameterDirection.Input, DbType.String);
			IDataParameter premark = GetDataParameter("@Remark", remark, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[3] { pname, pcount, premark };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateAppPool);
		}

		/// <summary>
		/// 获取AppPool的总数
		/// </summary>
		public int GetAppCount()
		{
			// Counts pools. Any exception, including a failed cast of the COUNT(*) value, is
			// caught and 0 is returned with no error text, so 0 means either no pools or a
			// failure.
			string commandText = "select count(*) from AppPoolTable";
			IDbCommand command = dbControl.GetDBCommand();
			command.Connection = Connection;
			command.CommandText = commandText;
			command.CommandType = CommandType.Text;
			int count = 0;
			try
			{
				Connection.Open();
				count = (int)command.ExecuteScalar();
			}
			catch
			{
			}
			finally
			{
				Connection.Close();
			}
			return count;			
		}

		/// <summary>
		/// 获取AppPool。如果没有或者都已经达到25个则返回null
		/// </summary>
		public DataRow GetAppPool()
		{
			// The limit 25 is bound as a parameter. The first row the provider returns is taken,
			// with no ORDER BY, so which of several open pools is picked depends on the database.
			// Errors land in Error_GetIISSite, shared with GetAllAppPool and GetSingleAppPool.
			string commandText = "select * from AppPoolTable where PCount < ?";
			IDataParameter pcount = GetDataParameter("@PCount", "25", ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { pcount };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetIISSite);
			if (ds != null && ds.Tables[0].Rows.Count > 0)
			{
				return ds.Tables[0].Rows[0];
			}
			return null;
		}

		public DataSet GetAllAppPool()
		{
			string commandText = "select * from AppPoolTable";
			// A successful fill always has a table, so an empty pool table comes back as a DataSet
			// with zero rows; null means only that the query failed.
			DataSet ds = GetData(commandText, null, ref _Error_GetIISSite);
			if (ds != null && ds.Tables.Count > 0)
			{
				return ds;
			}
			return null;
		}

		public bool ChangeAppPoolCount(string ID ,string count)
		{
			// Stores the given value as PCount, so the caller works out the new count itself.
			// Errors go to Error_CreateAppPool.
			string commandText = "update AppPoolTable set PCount = ? where AppPoolID = ?";
			IDataParameter pcount = GetDataParameter("@PCount", count, ParameterDirection.Input, DbType.Int32);
			IDataParameter Id = GetDataParameter("@AppPoolID", ID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[2] { pcount,Id };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateAppPool);
		}
		
		/// <summary>
		/// 指定AppPoolID的值，返回相应的集合
		/// </summary>
		/// <param name="ID">AppPoolID</param>
		/// <returns>DataRow[0]</returns>
		public DataRow GetSingleAppPool(string ID)
		{
			// Null covers both a failed query and no match; only a failure leaves text in
			// Error_GetIISSite.
			string commandText = "select * from AppPoolTable where AppPoolID=?";
			IDataParameter appPoolID = GetDataParameter("@AppPoolID", ID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { appPoolID };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetIISSite);
			if (ds != null && ds.Tables[0].Rows.Count > 0)
			{
				return ds.Tables[0].Rows[0];
			}
			return null;
		}

		private string _Error_DeleteAppPool = "";
		public string Error_DeleteAppPool
		{
			get { return _Error_DeleteAppPool; }
		}

		/// <summary>
		/// Deletes one pool by AppPoolID. Site rows whose AppPoolID refers to it are not changed
		/// here.
		/// </summary>
		public bool DeleteAppPool(string ID)
		{
			_Error_DeleteAppPool = "";
			string commandText = "Delete from AppPoolTable where AppPoolID=?";
			IDataParameter AppPoolID = GetDataParameter("@AppPoolID", ID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { AppPoolID };
			return ExecuteNonQuery(commandText, parameters, ref _Error_DeleteAppPool);
		}

		/// <summary>
		/// Empties AppPoolTable with no WHERE clause. On an already empty table the zero-rows rule
		/// makes this return false.
		/// </summary>
		public bool DeleteAllAppPool()
		{
			string commandText = "Delete from AppPoolTable";
			return ExecuteNonQuery(commandText, null, ref _Error_DeleteAppPool);
		}

		private string _Error_CreateDB = "";
		public string Error_CreateDB
		{
			get { return _Error_CreateDB; }
		}
		/// <summary>
		/// Inserts a database record whose DBState starts at "0". The ten parameters follow the ten
		/// listed columns by position, which is what binding uses, whatever their labels. The
		/// password is stored as given.
		/// </summary>
		public bool CreateDB(string MID, string name, string password, string type, string size, string createdate, string stopdate, string filepath, string remark)
		{
			_Error_CreateDB = "";
			string commandText = "Insert into DataBaseTable (MID,DBName,DBPassword,DBType,DBSize,CreateDate,StopDate,DBState,DBFilePath,Remark) values (?,?,?,?,?,?,?,?,?,?)";
			IDataParameter mid = GetDataParameter("@MID", MID, ParameterDirection.Input, DbType.Int64);
			IDataParameter mname = GetDataParameter("@MName", name, ParameterDirection.Input, DbType.String);
			IDataParameter mpassword = GetDataParameter("@MPassword", password, ParameterDirection.Input, DbType.String);
			IDataParameter mtype = GetDataParameter("@Phone", type, ParameterDirection.Input, DbType.String);
			IDataParameter msize = GetDataParameter("@Size", size, ParameterDirection.Input, DbType.Int32);
			IDataParameter mcreatedate = GetDataParameter("@CreateDate", createdate, ParameterDirection.Input, DbType.Date);
			IDataParameter mstopdate = GetDataParameter("@LastLoginDate", stopdate, ParameterDirection.Input, DbType.Date);
			IDataParameter mstate = GetDataParameter("@State", "0", ParameterDirection.Input, DbType.Int32);
			IDataParameter mfilepath = GetDataParameter("@LastLoginIP", filepath, ParameterDirection.Input, DbType.String);
			IDataParameter mremark = GetDataParameter("@Remark", remark, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[10] { mid, mname, mpassword, mtype, msize, mcreatedate, mstopdate, mstate, mfilepath, mremark };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateDB);
		}

		private string _Error_GetDB = "";
		public string Error_GetDB
		{
			get { return _Error_GetDB; }
		}
		/// <summary>
		/// 获取所有DB数据
		/// </summary>
		public DataSet GetDB()
		{
			// The left join adds the owner's MName to each database row and keeps rows whose MID
			// has no manager, where MName is DBNull. Rows come newest DBID first.
			_Error_GetDB = "";
			string commandText = "select DataBaseTable.* , MName  from DataBaseTable left join ManagerTable on DataBaseTable.mid=ManagerTable.mid ORDER BY DataBaseTable.DBID DESC";
			return GetData(commandText, null, ref _Error_GetDB);
		}

		/// <summary>
		/// Returns the row with this DBID, or null. Failures go to Error_GetDB, which every lookup
		/// of a single database record shares.
		/// </summary>
		public DataRow GetSingleDB(string DBID)
		{
			_Error_GetDB = "";
			string commandText = "select * from DataBaseTable where DBID =?";
			IDataParameter dbid = GetDataParameter("@DBID", DBID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { dbid };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetDB);
			if (ds == null || ds.Tables[0].Rows.Count == 0)
				return null;
			return ds.Tables[0].Rows[0];
		}
		/// <summary>
		/// Same lookup by DBName. If several rows share the name, the first one returned is used.
		/// </summary>
		public DataRow GetSingleDBByName(string dbName)
		{
			_Error_GetDB = "";
			string commandText = "select * from DataBaseTable where DBName =?";
			IDataParameter dbName_ = GetDataParameter("@DBName", dbName, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[1] { dbName_ };
			DataSet ds = GetData(commandText, parameters, ref _Error_GetDB);
			if (ds == null || ds.Tables[0].Rows.Count == 0)
				return null;
			return ds.Tables[0].Rows[0];
		}

		/// <summary>
		/// Returns the DataSet as filled, which may have zero rows; null means only that the query
		/// failed.
		/// </summary>
		public DataSet GetSingleDB(string DBID,string name)
		{
			_Error_GetDB = "";
			string commandText = "select * from DataBaseTable where DBID =?";
			IDataParameter dbid = GetDataParameter("@DBID", DBID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { dbid };
			return GetData(commandText, parameters, ref _Error_GetDB);
		}

		private string _Error_ChangeDBInfo = "";
		public string Error_ChangeDBInfo
		{
			get { return _Error_ChangeDBInfo; }
		}
		/// <summary>
		/// Rewrites seven columns of one database record by DBID. The array follows the SET list
		/// and then DBID.
		/// </summary>
		public bool ChangeDB(string DBID, string name, string password, string stopdate, string size, string filepath, string remark, string state)
		{
			_Error_ChangeDBInfo = "";
			string commandText = "update DataBaseTable set DBName=?,DBPassword=?,StopDate=?,DBSize=?,DBFilePath=?,Remark=?,DBState=?  where DBID=?";
			IDataParameter dbname = GetDataParameter("@DBName", name, ParameterDirection.Input, DbType.String);
			IDataParameter dbpassword = GetDataParameter("@DBPassword", password, ParameterDirection.Input, DbType.String);
			IDataParameter stopdate_ = GetDataParameter("@Stopdate", stopdate, ParameterDirection.Input, DbType.Date);
			IDataParameter dbsize = GetDataParameter("@DBSize", size, ParameterDirection.Input, DbType.Int32);
			IDataParameter dbfilepath = GetDataParameter("@DBfilePath", filepath, ParameterDirection.Input, DbType.String);
			IDataParameter dbremark = GetDataParameter("@Remark", remark, ParameterDirection.Input, DbType.String);
			IDataParameter dbstate = GetDataParameter("@State", state, ParameterDirection.Input, DbType.String);
			IDataParameter dbid = GetDataParameter("@DBID", DBID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[8] { dbname, dbpassword, stopdate_, dbsize, dbfilepath, dbremark, dbstate, dbid };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeDBInfo);

		}

		private string _Error_ChangeDBState = "";
		public string Error_ChangeDBState
		{
			get { return _Error_ChangeDBState; }
		}
		/// <summary>
		/// Sets DBState on every record with this DBName.
		/// </summary>
		public bool ChangeDBState(string name, string state)
		{
			_Error_ChangeDBState = "";
			string commandText = "update DataBaseTable set DBState=?  where DBName=?";
			IDataParameter statei = GetDataParameter("@State", state, ParameterDirection.Input, DbType.String);
			IDataParameter dbname = GetDataParameter("@DBName", name, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[2] { statei, dbname };
			return ExecuteNonQuery(commandText, parameters, ref _Error_ChangeDBState);
		}

		private string _Error_DeleteDBUser = "";
		public string Error_DeleteDBUser
		{
			get { return _Error_DeleteDBUser; }
		}
		/// <summary>
		/// Deletes one database record by DBID; false with the zero-rows message if none had it.
		/// </summary>
		public bool DeleteDBUser(string DBID)
		{
			_Error_DeleteDBUser = "";
			string commandText = "Delete from DataBaseTable where DBID=?";
			IDataParameter dbid = GetDataParameter("@DBID", DBID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameters = new IDataParameter[1] { dbid };
			return ExecuteNonQuery(commandText, parameters, ref _Error_DeleteDBUser);
		}

		private string _Error_CreateLog = "";
		public string Error_CreateLog
		{
			get { return _Error_CreateLog; }
		}
		/// <summary>
		/// 创建日志，传入的参数为字符串。ltime格式为0000-00-00 00:00:00
		/// </summary>
		public bool CreateLog(string kind, string MID, string time, string levent)
		{
			// The four parameters follow LKind, MID, LTime and LEvent in that order. The time
			// string is converted under DbType.DateTime, so it must parse as a date. LogTabe is
			// the table name every log query uses.
			_Error_CreateLog = "";
			string commandText = "Insert into LogTabe (LKind, MID, LTime, LEvent) values (?,?,?,?) ";
			IDataParameter LKind = GetDataParameter("@LKind", kind, ParameterDirection.Input, DbType.String);
			IDataParameter mid = GetDataParameter("@MID", MID, ParameterDirection.Input, DbType.Int64);
			IDataParameter LTime = GetDataParameter("@LTime", time, ParameterDirection.Input, DbType.DateTime);
			IDataParameter LEvent = GetDataParameter("@MID", levent, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[4] { LKind, mid, LTime, LEvent };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateLog);
		}

		private string _Error_GetLog = "";
		public string Error_GetLog
		{
			get { return _Error_GetLog; }
		}
		/// <summary>
		/// Returns every log entry with the manager's MName joined in. Entries with no matching
		/// manager get a DBNull MName, and no ORDER BY is given.
		/// </summary>
		public DataSet GetLog()
		{
			_Error_GetLog = "";
			string commandText = "select lid,lkind,logTabe.mid,ltime,levent,mname from LogTabe left join ManagerTable on logtabe.mid=managerTable.mid ";
			return GetData(commandText, null, ref _Error_GetLog);

		}
		private string _Error_DeleteLog = "";
		public string Error_DeleteLog
		{
			get { return _Error_DeleteLog; }
		}
		/// <summary>
		/// Deletes every entry at or before the given time, including one stamped exactly at it. It
		/// returns false with the zero-rows message when no entry is that old.
		/// </summary>
		public bool DeleteLog(string time)
		{
			_Error_DeleteLog = "";
			string commandText = "Delete from LogTabe where LTime <= ?";
			IDataParameter ltime = GetDataParameter("@LTime", time, ParameterDirection.Input, DbType.DateTime);
			IDataParameter[] dataPara = new IDataParameter[1] { ltime };
			return ExecuteNonQuery(commandText, dataPara, ref _Error_DeleteLog);
		}

		private string _Error_CreateBackup = "";
		public string Error_CreateBackup
		{
			get { return _Error_CreateBackup; }
		}
		/// <summary>
		/// Inserts a backup row in which FilePath receives the same value as BName, and remark
		/// fills the last column.
		/// </summary>
		public bool CreateBackup(string MID, string name, string createdata, string remark)
		{
			_Error_CreateBackup = "";
			string commandText = "Insert into IISBackupTable (MID,BName,FilePath,CreateDate,Remark) values (?,?,?,?,?)";
			IDataParameter mid = GetDataParameter("@MID", MID, ParameterDirection.Input, DbType.Int64);
			IDataParameter bname = GetDataParameter("@BName", name, ParameterDirection.Input, DbType.String);
			IDataParameter filepath = GetDataParameter("@FilePath", name, ParameterDirection.Input, DbType.String);
			IDataParameter createdate = GetDataParameter("@CreateDate", createdata, ParameterDirection.Input, DbType.Date);
			IDataParameter bremark = GetDataParameter("@CreateDate", remark, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[5] { mid, bname, filepath, createdate, bremark };
			return ExecuteNonQuery(commandText, parameters, ref _Error_CreateBackup);

		}

		private string _Error_GetBackup = "";
		public string Error_GetBackup
		{
			get { return _Error_GetBackup; }
		}
		/// <summary>
		/// Returns all backup rows, or null on failure.
		/// </summary>
		public DataSet GetBackup()
		{
			_Error_GetBackup = "";
			string commandText = "select * from IISBackupTable";
			return GetData(commandText, null, ref _Error_GetBackup);

		}

		private string _Error_DeleteBackUpFile = "";
		public string Error_DeleteBackUpFile
		{
			get { return _Error_DeleteBackUpFile; }
		}
		/// <summary>
		/// Deletes one backup row by BID; this code does nothing to any file on disk.
		/// </summary>
		public bool DeleteBackUpFile(string BID)
		{
			_Error_DeleteBackUpFile = "";
			string commandText = "Delete from IISBackupTable where BID=?";
			IDataParameter bid = GetDataParameter("@BID", BID, ParameterDirection.Input, DbType.Int64);
			IDataParameter[] parameter = new IDataParameter[1] { bid };
			return ExecuteNonQuery(commandText, parameter, ref _Error_DeleteBackUpFile);
		}

		private string _Error_CheckUserExist = "";
		public string Error_CheckExist
		{
			get { return _Error_CheckUserExist; }

		}

		/// <summary>
		/// 创建用户前判断是否存在相同的用户名
		/// </summary>
		/// <returns>true 存在，false 不存在</returns>
		public bool CheckUserExist(string name)
		{
			// false comes back both for no match and for a failed query. Error_CheckExist tells
			// them apart: it holds the fixed not-found text in the first case and the exception
			// message in the second.
			_Error_CheckUserExist = "";
			bool result = false;
			string commandText = "Select COUNT(*) from ManagerTable where MName = ? ";
			IDataParameter mname = GetDataParameter("@MName", name, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[1] { mname };
			result = ExecuteScalar(commandText, parameters, ref _Error_CheckUserExist);
			return result;
		}

		private string _Error_CheckSiteExist = "";
		public string Error_CheckSiteExist
		{
			get { return _Error_CheckSiteExist; }
		}
		public bool CheckSiteExist(string name)
		{
			// Counts sites whose SName equals the name exactly; true when at least one exists.
			_Error_CheckSiteExist = "";
			bool result = false;
			string commandText = "Select COUNT(*) from IISSiteTable where SName = ? ";
			IDataParameter sname = GetDataParameter("@SName", name, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[1] { sname };
			result = ExecuteScalar(commandText, parameters, ref _Error_CheckSiteExist);
			return result;
		}

		private string _Error_CheckDBExist = "";
		public string Error_CheckDBExist
		{
			get { return _Error_CheckDBExist; }
		}
		public bool CheckDBExist(string name)
		{
			// Counts database records whose DBName equals the name exactly; true when at least one
			// exists.
			_Error_CheckDBExist = "";
			bool result = false;
			string commandText = "Select COUNT(*) from DataBaseTable where DBName = ? ";
			IDataParameter dbname = GetDataParameter("@DBName", name, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[1] { dbname };
			result = ExecuteScalar(commandText, parameters, ref _Error_CheckDBExist);
			return result;
		}

		private string _Error_CheckDomain = "";
		public string Error_CheckDomain
		{
			get { return _Error_CheckDomain; }
		}
		/// <summary>
		/// Example with domain "d": the four conditions match an SDomain of "d", "d;x", "x;d" or
		/// "x;d;y", while "dd;x" matches none of them. true means at least one site row matched.
		/// </summary>
		public bool CheckDomain(string domain)
		{
			_Error_CheckDomain = "";
			bool result = false;
			// A whole entry of the ;-separated list matches, not a part of a longer one.
			string commandText = "Select COUNT(*) from IISSiteTable where SDomain = ? or SDomain like ? or SDomain like ? or SDomain like ? ";
			IDataParameter SDomain = GetDataParameter("@Domain", domain, ParameterDirection.Input, DbType.String);
			IDataParameter first = GetDataParameter("@First", domain + ";%", ParameterDirection.Input, DbType.String);
			IDataParameter last = GetDataParameter("@Last", "%;" + domain, ParameterDirection.Input, DbType.String);
			IDataParameter inner = GetDataParameter("@Inner", "%;" + domain + ";%", ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[4] { SDomain, first, last, inner };
			result = ExecuteScalar(commandText, parameters, ref _Error_CheckDomain);
			return result;
		}

		private string _Error_CheckBackupExist = "";
		public string Error_CheckBackupExist
		{
			get { return _Error_CheckBackupExist; }
		}
		public bool CheckBackupName(string BName)
		{
			// Counts backups whose BName equals the name exactly; true when at least one exists.
			_Error_CheckBackupExist = "";
			bool result = false;
			string commandText = "Select COUNT(*) from IISBackupTable where BName = ? ";
			IDataParameter bname = GetDataParameter("@BName", BName, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[1] { bname };
			result = ExecuteScalar(commandText, parameters, ref _Error_CheckBackupExist);
			return result;
		}

		private string _Error_ClientSiteLogin = "";
		public string Error_ClientSiteLogin
		{
			get { return _Error_ClientSiteLogin; }
		}
		/// <summary>
		/// Returns the matching site rows only when at least one row matched, otherwise null. The
		/// password is compared as given. A null return with an empty Error_ClientSiteLogin means
		/// no match rather than a failure.
		/// </summary>
		public DataSet ClientSiteLogin(string name, string password)
		{
			DataSet result = null;
			_Error_ClientSiteLogin = "";
			string commandText = "Select * from IISSiteTable where SName = ? and SPassword = ? ";
			IDataParameter mname = GetDataParameter("@SName", name, ParameterDirection.Input, DbType.String);
			IDataParameter mpassword = GetDataParameter("@SPassword", password, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[2] { mname, mpassword };
			result = GetData(commandText, parameters, ref _Error_ClientSiteLogin);
			if (result != null && result.Tables[0].Rows.Count > 0)
			{
				return result;
			}
			return null;
		}

		private string _Error_ClientDBLogin = "";
		public string Error_ClientDBLogin
		{
			get { return _Error_ClientDBLogin; }
		}
		/// <summary>
		/// Same as the site login, but matches DBName and DBPassword in DataBaseTable and reports
		/// failures in Error_ClientDBLogin.
		/// </summary>
		public DataSet ClientDBLogin(string name, string password)
		{
			DataSet result = null;
			_Error_ClientDBLogin = "";
			string commandText = "Select * from DataBaseTable where DBName = ? and DBPassword = ? ";
			IDataParameter mname = GetDataParameter("@DBName", name, ParameterDirection.Input, DbType.String);
			IDataParameter mpassword = GetDataParameter("@DBPassword", password, ParameterDirection.Input, DbType.String);
			IDataParameter[] parameters = new IDataParameter[2] { mname, mpassword };
			result = GetData(commandText, parameters, ref _Error_ClientDBLogin);
			if (result != null && result.Tables[0].Rows.Count > 0)
			{
				return result;
			}
			return null;
		}
	}
}
