/*
 * Manages local Windows groups on this machine through netapi32 calls, with a second route that
 * runs net.exe for creating and deleting. GroupManager is the caller-facing layer: each method
 * clears its own error field, checks the name, asks WinGroupManager.IsExistsByWinAPI whether the
 * group exists where the operation needs it, then calls the matching static WinGroupManager
 * method. A thrown exception becomes false or null, and its message is kept in that method's error
 * field. WinGroupManager copies native buffers into managed structs and frees each buffer after
 * reading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using VirtualMachine;

namespace VirtualMachine.UserGroupClass
{
	/// <summary>
	/// Wraps WinGroupManager so that callers get a bool, string or list rather than an exception;
	/// after a failed call, the reason is read from the matching Error_ property.
	/// </summary>
	public class GroupManager
	{
		/// <summary>
		/// Each error field belongs to one method and is reset to "" when that method starts, so it
		/// only describes that method's most recent call.
		/// </summary>
		private string _error_Creategroup = "";
		// 错误属性
		public string Error_CreateGroup
		{
			get
			{
				return this._error_Creategroup;
			}
		}
		private string _error_Deletegroup = "";
		public string Error_DeleteGroup
		{
			get
			{
				return this._error_Deletegroup;
			}
		}
		private string _error_Getgroupinfo = "";
		public string Error_GetGroupInfo
		{
			get
			{
				return this._error_Getgroupinfo;
			}
		}
		private string _error_ChangeGroupInfo = "";
		public string Error_ChangeGroupInfo
		{
			get
			{
				return this._error_ChangeGroupInfo;
			}
		}
		private string _error_Getgroups = "";
		public string Error_GetGroups
		{
			get
			{
				return this._error_Getgroups;
			}
		}
		private string _error_Getgroupmember = "";
		public string Error_GetGroupMembers
		{
			get
			{
				return this._error_Getgroupmember;
			}
		}
		private string _error_ChangeGroupName = "";
		public string Error_ChangeGroupName
		{
			get
			{
				return this._error_ChangeGroupName;
			}
		}
		/// <summary>
		/// Returns false with a message for an empty name or an existing name; otherwise it builds
		/// a Group and lets the API call decide, and any exception message becomes the error.
		/// </summary>
		public bool CreateGroup(string groupName, string groupComment)
		{
			this._error_Creategroup = "";
			if (groupName == null || groupName == "")
			{
				this._error_Creategroup = "用户组名为空";
				return false;
			}
			// Checking first gives a duplicate name its own message instead of the generic failure
			// thrown on a nonzero API status.
			if (WinGroupManager.IsExistsByWinAPI(groupName))
			{
				this._error_Creategroup = "该用户组名已经存在";
				return false;
			}
			WinGroupManager.Group group = new WinGroupManager.Group();
			group.GroupName = groupName;
			group.Comment = groupComment;
			try
			{
				WinGroupManager.CreateWinGroupByWinAPI(group);
			}
			catch (Exception ex)
			{
				this._error_Creategroup = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// The group must exist before deletion is tried, so a missing name is reported with its
		/// own message rather than as an API failure.
		/// </summary>
		public bool DeleteGroup(string groupName)
		{
			this._error_Deletegroup = "";
			if (groupName == null || groupName == "")
			{
				this._error_Deletegroup = "用户组名为空";
				return false;
			}
			if (!WinGroupManager.IsExistsByWinAPI(groupName))
			{
				this._error_Deletegroup = "该用户组名不存在";
				return false;
			}
			try
			{
				WinGroupManager.DeleteWinGroupByWinAPI(groupName);
			}
			catch (Exception ex)
			{
				this._error_Deletegroup = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns only the group's comment; "" means the group has no comment, while null means
		/// failure with the reason in Error_GetGroupInfo.
		/// </summary>
		public string GetGroupInfo(string groupName)
		{
			this._error_Getgroupinfo = "";
			if (groupName == null || groupName == "")
			{
				this._error_Getgroupinfo = "用户组名为空";
				return null;
			}
			if (!WinGroupManager.IsExistsByWinAPI(groupName))
			{
				this._error_Getgroupinfo = "该用户组不存在";
				return null;
			}
			string result;
			try
			{
				WinGroupManager.Group groupInfoByWinAPI = WinGroupManager.GetGroupInfoByWinAPI(groupName);
				// Maps a null comment to "" so that null stays reserved for failure.
				if (groupInfoByWinAPI.Comment != null)
				{
					result = groupInfoByWinAPI.Comment;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this._error_Getgroupinfo = ex.Message;
				return null;
			}
			return result;
		}
		/// <summary>
		/// Only the existing name is checked here; groupComment, including null, goes to the API
		/// unchanged.
		/// </summary>
		public bool ChangeGroupInfo(string groupName, string groupComment)
		{
			this._error_ChangeGroupInfo = "";
			if (groupName == null || groupName == "")
			{
				this._error_ChangeGroupInfo = "用户组名为空";
				return false;
			}
			if (!WinGroupManager.IsExistsByWinAPI(groupName))
			{
				this._error_ChangeGroupInfo = "该用户组不存在";
				return false;
			}
			try
			{
				WinGroupManager.ChangeGroupInfoByWinAPI(groupName, groupComment);
			}
			catch (Exception ex)
			{
				this._error_ChangeGroupInfo = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Only the current name is validated; newName is passed on as is, and a rejection comes
		/// back as the exception message.
		/// </summary>
		public bool ChangeGroupName(string groupName, string newName)
		{
			this._error_ChangeGroupName = "";
			if (groupName == null || groupName == "")
			{
				this._error_ChangeGroupName = "用户组名为空";
				return false;
			}
			if (!WinGroupManager.IsExistsByWinAPI(groupName))
			{
				this._error_ChangeGroupName = "该用户组不存在";
				return false;
			}
			try
			{
				WinGroupManager.ChangeGroupNameByWinAPI(groupName, newName);
			}
			catch (Exception ex)
			{
				this._error_ChangeGroupName = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Null means failure.
		/// </summary>
		public List<WinGroupManager.Group> GetGroups()
		{
			// Takes no name, so the only failure is the enumeration itself; null means failure,
			// while an empty list means there are no groups.
			this._error_Getgroups = "";
			List<WinGroupManager.Group> groupsByWinAPI;
			try
			{
				groupsByWinAPI = WinGroupManager.GetGroupsByWinAPI();
			}
			catch (Exception ex)
			{
				this._error_Getgroups = ex.Message;
				return null;
			}
			return groupsByWinAPI;
		}
		/// <summary>
		/// Returns member names in the order the API lists them, or null with the reason in
		/// Error_GetGroupMembers.
		/// </summary>
		public List<string> GetGroupMembers(string groupName)
		{
			this._error_Getgroupmember = "";
			if (groupName == null || groupName == "")
			{
				this._error_Getgroupmember = "用户组名为空";
				return null;
			}
			if (!WinGroupManager.IsExistsByWinAPI(groupName))
			{
				this._error_Getgroupmember = "该用户组不存在";
				return null;
			}
			List<string> membersByWinAPI;
			try
			{
				membersByWinAPI = WinGroupManager.GetMembersByWinAPI(groupName);
			}
			catch (Exception ex)
			{
				this._error_Getgroupmember = ex.Message;
				return null;
			}
			return membersByWinAPI;
		}
	}
	/// <summary>
	/// The API-based methods report a nonzero status by throwing an Exception with a fixed message,
	/// and that message does not include the status code.
	/// </summary>
	public sealed class WinGroupManager
	{
		/// <summary>
		/// Plain name and comment holder used as input for creation and as output for the info and
		/// enumeration calls.
		/// </summary>
		public class Group
		{
			private string _GroupName;
			private string _Comment;
			public string Comment
			{
				get
				{
					return this._Comment;
				}
				set
				{
					this._Comment = value;
				}
			}
			public string GroupName
			{
				get
				{
					return this._GroupName;
				}
				set
				{
					this._GroupName = value;
				}
			}
		}
		// 结构定义
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct LOCALGROUP_INFO_0
		{
			/// <summary>
			/// Level-0 layout with just the name pointer; ChangeGroupNameByWinAPI passes it to set
			/// a new name.
			/// </summary>
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lgrpi0_name;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct LOCALGROUP_INFO_1
		{
			/// <summary>
			/// Field order must match the native level-1 layout, because the enumeration loops step
			/// through the buffer by Marshal.SizeOf of this struct.
			/// </summary>
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lgrpi1_name;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lgrpi1_comment;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct LOCALGROUP_MEMBERS_INFO_1
		{
			/// <summary>
			/// The SID pointer is pointer-sized. Its size decides where lgrmi1_name falls
			/// within each entry.
			/// </summary>
			public IntPtr lgrmi1_sid;
			/// <summary>
			/// Read only to keep lgrmi1_name at its native offset; its value is not used.
			/// </summary>
			public int lgrmi1_sidusage;
			public string lgrmi1_name;
		}

		// DllImport netapi32api
		[DllImport("netapi32.dll")]
		public static extern int NetLocalGroupAdd([MarshalAs(UnmanagedType.LPWStr)] string servername, int level, ref WinGroupManager.LOCALGROUP_INFO_1 buf, int parm_err);
		// 枚举主机上的组
		[DllImport("netapi32.dll")]
		public static extern int NetLocalGroupEnum([MarshalAs(UnmanagedType.LPWStr)] string servername, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, out int resumehandle);
		//API函数声明：删除缓存用的API
		[DllImport("netapi32.dll")]
		public static extern int NetApiBufferFree(IntPtr Buffer);
		// 删除组
		[DllImport("Netapi32.dll")]
		private static extern int NetLocalGroupDel([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname);
		// 获取组信息
		[DllImport("Netapi32.dll")]
		private static extern int NetLocalGroupGetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname, int level, out IntPtr bufptr);
		// 设置组信息
		[DllImport("Netapi32.dll")]
		private static extern int NetLocalGroupSetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname, int level, ref WinGroupManager.LOCALGROUP_INFO_1 buf, int parm_err);
		// 枚举组里成员
		[DllImport("Netapi32.dll")]
		private static extern int NetLocalGroupGetMembers([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string localgroupname, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, out int resumehandle);
		//修改组名的API
		[DllImport("Netapi32.dll")]
		private static extern int NetLocalGroupSetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname, int level, ref WinGroupManager.LOCALGROUP_INFO_0 buf, int parm_err);
		/// <summary>
		/// Removes double quotes so a value stays inside the quotes placed around it in net.exe
		/// arguments, and turns null into ""; for example a"b becomes ab.
		/// </summary>
		private static string SanitizeArgument(string value)
		{
			return value == null ? "" : value.Replace("\"", "");
		}
		// net.exe创建组
		public static void CreateWinGroupByDos(WinGroupManager.Group group)
		{
			// Builds a command such as localgroup "Staff" /add /COMMENT:"Team" and runs it without
			// a window.
			Process process = new Process();
			process.StartInfo.FileName = "net.exe";
			process.StartInfo.Arguments = string.Format("localgroup \"{0}\" /add /COMMENT:\"{1}\"", SanitizeArgument(group.GroupName), SanitizeArgument(group.Comment));
			process.StartInfo.CreateNoWindow = true;
			process.Start();
			// This waits for net.exe to finish; a non-zero exit code is a failure.
			process.WaitForExit();
			int exitCode = process.ExitCode;
			process.Close();
			// Exit code 0 is treated as success, and any other value throws.
			if (exitCode != 0)
			{
				throw new Exception("组创建失败");
			}
		}
		// 删除组
		public static void DeleteWinGroupByDos(string groupName)
		{
			// Runs net.exe localgroup with /delete and blocks until the process exits.
			Process process = new Process();
			process.StartInfo.FileName = "net.exe";
			process.StartInfo.Arguments = string.Format("localgroup \"{0}\" /delete", SanitizeArgument(groupName));
			process.StartInfo.CreateNoWindow = true;
			process.Start();
			process.WaitForExit();
			process.Close();
		}
		//创建组的API方法
		public static void CreateWinGroupByWinAPI(WinGroupManager.Group group)
		{
			// A null server name targets the local machine, and level 1 tells NetLocalGroupAdd to
			// read the buffer as LOCALGROUP_INFO_1 with both name and comment.
			WinGroupManager.LOCALGROUP_INFO_1 info = default(WinGroupManager.LOCALGROUP_INFO_1);
			info.lgrpi1_name = group.GroupName;
			info.lgrpi1_comment = group.Comment;
			if (WinGroupManager.NetLocalGroupAdd(null, 1, ref info, 0) != 0)
			{
				throw new Exception("组创建失败");
			}
		}
		//判断组是否存在
		public static bool IsExistsByWinAPI(string groupName)
		{
			// Enumerates every local group at level 1, with prefmaxlen -1 so all entries come back
			// in one buffer, and compares each name with ==, which is ordinal and case-sensitive;
			// with groups Administrators and Users, "Users" gives true and "users" gives false.
			int entriesRead;
			int totalEntries;
			int resumeHandle;
			IntPtr buffer;
			bool result = false;
			WinGroupManager.NetLocalGroupEnum(null, 1, out buffer, -1, out entriesRead, out totalEntries, out resumeHandle);
			if (entriesRead > 0)
			{
				WinGroupManager.LOCALGROUP_INFO_1[] array = new WinGroupManager.LOCALGROUP_INFO_1[entriesRead];
				IntPtr ptr = buffer;
				for (int i = 0; i < entriesRead; i++)
				{
					array[i] = (WinGroupManager.LOCALGROUP_INFO_1)Marshal.PtrToStructure(ptr, typeof(WinGroupManager.LOCALGROUP_INFO_1));
					// Moves the pointer to the next entry; the native entries are packed back to
					// back, so the stride is the struct size.
					ptr = IntPtr.Add(ptr, Marshal.SizeOf(typeof(WinGroupManager.LOCALGROUP_INFO_1)));
					if (array[i].lgrpi1_name == groupName)
					{
						result = true;
					}
				}
				// The buffer is freed once after the whole loop, because PtrToStructure has
				// already copied each name into a managed string.
				WinGroupManager.NetApiBufferFree(buffer);
			}
			return result;
		}
		//删除组的API方法
		public static void DeleteWinGroupByWinAPI(string groupName)
		{
			if (WinGroupManager.NetLocalGroupDel(null, groupName) != 0)
			{
				throw new Exception("删除组失败");
			}
		}
		//获取组信息的API方法
		public static WinGroupManager.Group GetGroupInfoByWinAPI(string groupName)
		{
			// Reads level 1 for one group by name and copies it into a new Group.
			IntPtr buffer;
			WinGroupManager.LOCALGROUP_INFO_1 info = default(WinGroupManager.LOCALGROUP_INFO_1);
			if (WinGroupManager.NetLocalGroupGetInfo(null, groupName, 1, out buffer) != 0)
			{
				throw new Exception("获取组信息失败");
			}
			// The struct is copied out before the buffer is freed, since the native string
			// pointers point into that buffer.
			info = (WinGroupManager.LOCALGROUP_INFO_1)Marshal.PtrToStructure(buffer, typeof(WinGroupManager.LOCALGROUP_INFO_1));
			WinGroupManager.NetApiBufferFree(buffer);
			return new WinGroupManager.Group
			{
				Comment = info.lgrpi1_comment,
				GroupName = info.lgrpi1_name
			};
		}
		//修改组信息
		public static void ChangeGroupInfoByWinAPI(string groupName, string comment)
		{
			// Only the comment member is set, and the group to change is chosen by the groupName
			// argument.
			WinGroupManager.LOCALGROUP_INFO_1 info = default(WinGroupManager.LOCALGROUP_INFO_1);
			info.lgrpi1_comment = comment;
			if (WinGroupManager.NetLocalGroupSetInfo(null, groupName, 1, ref info, 0) != 0)
			{
				throw new Exception("修改组信息失败");
			}
		}
		//修改组名方法
		public static void ChangeGroupNameByWinAPI(string oldGroupName, string newGroupName)
		{
			// Level 0 makes NetLocalGroupSetInfo read a LOCALGROUP_INFO_0, whose one name member
			// is the new name for the group named oldGroupName.
			WinGroupManager.LOCALGROUP_INFO_0 info = default(WinGroupManager.LOCALGROUP_INFO_0);
			info.lgrpi0_name = newGroupName;
			if (WinGroupManager.NetLocalGroupSetInfo(null, oldGroupName, 0, ref info, 0) != 0)
			{
				throw new Exception("修改组信息失败");
			}
		}
		//获取组的名方法
		public static List<WinGroupManager.Group> GetGroupsByWinAPI()
		{
			// Same enumeration as IsExistsByWinAPI, but every entry becomes a Group in native
			// order.
			int entriesRead;
			int totalEntries;
			int resumeHandle;
			IntPtr buffer;
			List<WinGroupManager.Group> list = new List<WinGroupManager.Group>();
			// An enumeration error throws, so it is not taken for a machine that has no groups.
			if (WinGroupManager.NetLocalGroupEnum(null, 1, out buffer, -1, out entriesRead, out totalEntries, out resumeHandle) != 0)
			{
				throw new Exception("获取组失败");
			}
			// With zero entries, no buffer is walked or freed and the empty list is returned.
			if (entriesRead > 0)
			{
				WinGroupManager.LOCALGROUP_INFO_1[] array = new WinGroupManager.LOCALGROUP_INFO_1[entriesRead];
				IntPtr ptr = buffer;
				for (int i = 0; i < entriesRead; i++)
				{
					array[i] = (WinGroupManager.LOCALGROUP_INFO_1)Marshal.PtrToStructure(ptr, typeof(WinGroupManager.LOCALGROUP_INFO_1));
					ptr = IntPtr.Add(ptr, Marshal.SizeOf(typeof(WinGroupManager.LOCALGROUP_INFO_1)));
					WinGroupManager.Group item = new WinGroupManager.Group
					{
						GroupName = array[i].lgrpi1_name,
						Comment = array[i].lgrpi1_comment
					};
					list.Add(item);
				}
				WinGroupManager.NetApiBufferFree(buffer);
			}
			return list;
		}
		//获取组的成员方法
		public static List<string> GetMembersByWinAPI(string groupName)
		{
			// Level 1 returns a SID pointer, a SID usage value and a name for each member; only
			// the names are kept.
			int entriesRead;
			int totalEntries;
			int resumeHandle;
			IntPtr buffer;
			List<string> list = new List<string>();
			// A failed call throws, so it is not taken for an empty group.
			if (WinGroupManager.NetLocalGroupGetMembers(null, groupName, 1, out buffer, -1, out entriesRead, out totalEntries, out resumeHandle) != 0)
			{
				throw new Exception("获取组成员失败");
			}
			if (entriesRead > 0)
			{
				// Entries are copied one by one into managed structs before the single buffer free
				// below.
				WinGroupManager.LOCALGROUP_MEMBERS_INFO_1[] array = new WinGroupManager.LOCALGROUP_MEMBERS_INFO_1[entriesRead];
				IntPtr ptr = buffer;
				// The stride is the managed size of LOCALGROUP_MEMBERS_INFO_1. Reading lgrmi1_name
				// depends on the offset that follows from the SID pointer and the int before it.
				for (int i = 0; i < entriesRead; i++)
				{
					array[i] = (WinGroupManager.LOCALGROUP_MEMBERS_INFO_1)Marshal.PtrToStructure(ptr, typeof(WinGroupManager.LOCALGROUP_MEMBERS_INFO_1));
					ptr = IntPtr.Add(ptr, Marshal.SizeOf(typeof(WinGroupManager.LOCALGROUP_MEMBERS_INFO_1)));
					// Names are added in the order the API returns them, and duplicates are not
					// filtered.
					list.Add(array[i].lgrmi1_name);
				}
				WinGroupManager.NetApiBufferFree(buffer);
			}
			return list;
		}
	}
}
