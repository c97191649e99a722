/*
 * Exercises the account classes directly against files in fresh temporary folders, and the group
 * name through the running web service. The Serv-U test copies a sample ServUDaemon.ini into its
 * folder and checks each ServUControl call by the text it leaves in that file. The local-account
 * test points VM_ACCOUNTS_DIR at its folder and reads accounts.txt back after each call. The
 * server test renames the group and sets the old name back in a finally block.
 */
using System;
using System.IO;
using VirtualMachine.ServUControlClass;
using VirtualMachine.UserClass;
using VirtualMachine.UserGroupClass;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// Local accounts (netapi32 stand-in) and Serv-U users (ServUDaemon.ini through the kernel32
	/// stand-in), through the classes the remoting service uses.
	/// </summary>
	public class AccountsAndServUTests
	{
		static string TempDir()
		{
			// A GUID in "N" form (32 hex digits, no hyphens) gives each call its own folder, so
			// two tests do not share an ini or an account store.
			string dir = Path.Combine(Path.GetTempPath(), "vmtest" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void ServUUsersAreKeptInTheIni()
		{
			string dir = TempDir();
			// The sample ini is found three directory levels above the test run's base directory,
			// under stubs/ServU.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/ServU/ServUDaemon.ini"), Path.Combine(dir, "ServUDaemon.ini"));
			string ini = Path.Combine(dir, "ServUDaemon.ini");
			ServUControl servU = new ServUControl(dir);

			Assert.True(servU.CreateUser("site1", "pw1", dir + "\\site1", 10));
			Assert.True(servU.CreateUser("site2", "pw2", dir + "\\site2", 20));
			// A second CreateUser with an existing name fails, even with a different home folder.
			Assert.False(servU.CreateUser("site1", "pw1", dir + "\\other", 10));
			Assert.True(servU.IsExist("site2"));
			// Users are listed as UserN=name|flag|flag. site2 is the second entry with its first
			// flag at 1, which StopUser and StartUser below switch to 0 and back.
			Assert.Contains("User2=site2|1|0", File.ReadAllText(ini));
			// a user whose section has no DiskQuota gets one
			File.WriteAllText(ini, File.ReadAllText(ini).Replace("DiskQuota=1|20971520|616995", ""));
			Assert.True(servU.ChangeSpaceSize("site2", "30"));
			// 30 is stored as 30 × 1048576 = 31457280 bytes, and the newly added quota line ends
			// in 0.
			Assert.Contains("DiskQuota=1|31457280|0", File.ReadAllText(ini));

			Assert.True(servU.ChangeSpaceSize("site1", "50"));
			// Only the prefix is checked: 50 × 1048576 = 52428800. The last field of site1's
			// existing quota line is not asserted.
			Assert.Contains("DiskQuota=1|52428800|", File.ReadAllText(ini));
			Assert.True(servU.StopUser("site1"));
			Assert.Contains("User1=site1|0|0", File.ReadAllText(ini));
			Assert.True(servU.StartUser("site1"));
			Assert.Contains("User1=site1|1|0", File.ReadAllText(ini));
			Assert.True(servU.ChangePassWord("site1", "new"));
			Assert.DoesNotContain("Password=pw1", File.ReadAllText(ini));

			Assert.True(servU.DeleteUser("site1"));
			Assert.False(servU.IsExist("site1"));
			// Deleting site1 renumbers the list, so site2 moves from User2 to User1, and site1's
			// home folder no longer appears anywhere in the ini.
			Assert.Contains("User1=site2|1|0", File.ReadAllText(ini));
			Assert.DoesNotContain(dir + "\\site1", File.ReadAllText(ini));
		}

		[Fact]
		public void LocalUsersAndGroups()
		{
			string dir = TempDir();
			// UserManager and GroupManager keep their data in accounts.txt under the folder named
			// by VM_ACCOUNTS_DIR, as the checks on store show.
			Environment.SetEnvironmentVariable("VM_ACCOUNTS_DIR", dir);
			string store = Path.Combine(dir, "accounts.txt");
			UserManager users = new UserManager();
			GroupManager groups = new GroupManager();

			Assert.True(groups.CreateGroup("webusers", "sites"));
			// Group names clash regardless of case: WEBUSERS is refused after webusers.
			Assert.False(groups.CreateGroup("WEBUSERS", "again"));
			// An empty password is refused, and no user is left behind.
			Assert.False(users.CreateUser("site1", "", "web anonymous user"));
			Assert.False(users.IsExistUser("site1"));
			Assert.True(users.CreateUser("site1", "pw", "web anonymous user"));
			Assert.True(users.IsExistUser("site1"));
			Assert.True(users.IncludeUserToGroup("webusers", "site1"));
			// Group lines are tab-separated: G, name, comment, then members.
			Assert.Contains("G\twebusers\tsites\tsite1", File.ReadAllText(store));

			// Renaming a group keeps its comment and its members.
			Assert.True(groups.ChangeGroupName("webusers", "hosts"));
			Assert.Contains("G\thosts\tsites\tsite1", File.ReadAllText(store));
			Assert.True(users.DeleteUser("site1"));
			Assert.False(users.IsExistUser("site1"));
			// Deleting the same user or group a second time reports false.
			Assert.False(users.DeleteUser("site1"));
			Assert.True(groups.DeleteGroup("hosts"));
			Assert.False(groups.DeleteGroup("hosts"));
		}

		[Fact]
		public void GroupNameIsChangedOnTheServer()
		{
			WebReference.VirtualMachineService service = ServiceTests.Service();
			string store = ServiceTests.Run("accounts/accounts.txt");
			string old = service.GetGroupName();
			Assert.Contains("G\t" + old + "\t", File.ReadAllText(store));
			try
			{
				Assert.True(service.SetGroupName("group" + ServiceTests.Unique));
				Assert.Equal("group" + ServiceTests.Unique, service.GetGroupName());
				Assert.Contains("G\tgroup" + ServiceTests.Unique + "\t", File.ReadAllText(store));
				// A name containing slashes is refused.
				Assert.False(service.SetGroupName("no/such\\name"));
			}
			finally
			{
				// Restores the original group name even when an assertion above fails.
				service.SetGroupName(old);
			}
		}
	}
}
