using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// The Create MySQL dialog (VirtualMachine.exe) in a real window under Xvfb, driven by xdotool
	/// as a user would: keys into the fields, a click on 创建, Return on the message box.
	/// </summary>
	public class DialogTests : IDisposable
	{
		/// <summary>
		/// Starts an Xvfb server on display :97 when none answers there, then drives the dialog
		/// program with xdotool and checks the outcome through the web service and the mariadb
		/// client. Create launches the program under mono, waits for its window, types the three
		/// fields and clicks the button, recording the window count just before the click.
		/// MessageBoxShown then waits for that count to grow. Dispose stops only an Xvfb this class
		/// started itself.
		/// </summary>
		const string Display = ":97";
		readonly Process xvfb;

		public DialogTests()
		{
			// xdpyinfo exits non-zero when no X server answers on the display, and only then is
			// Xvfb started.
			if (Run("xdpyinfo", "") == null)
				xvfb = Process.Start(new ProcessStartInfo("Xvfb", Display + " -screen 0 1024x768x24") { UseShellExecute = false });
			Thread.Sleep(1000);
		}

		public void Dispose()
		{
			if (xvfb != null && !xvfb.HasExited)
				xvfb.Kill();
		}

		static string Run(string file, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			start.EnvironmentVariables["DISPLAY"] = Display;
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode == 0 ? output.Trim() : null;
			}
		}

		static int Windows()
		{
			// Counts the lines of xdotool's window list. A failure or no match gives "", which
			// still splits into one entry, so the count is never below 1.
			return (Run("xdotool", "search --onlyvisible --name .*") ?? "").Split('\n').Length;
		}

		/// <summary>Waits for a message box: one more window than before.</summary>
		static bool MessageBoxShown(int windowsBefore)
		{
			// Polls up to 30 times at 500 ms intervals, about 15 seconds, for the count to pass
			// the earlier one.
			for (int i = 0; i < 30 && Windows() <= windowsBefore; i++)
				Thread.Sleep(500);
			return Windows() > windowsBefore;
		}

		/// <summary>Opens the dialog, types the fields (Tab between them) and clicks 创建.</summary>
		static Process Create(string name, string password, string again, out int windowsBefore)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../VirtualMachine/bin/Debug/VirtualMachine.exe") + " 1") { UseShellExecute = false };
			start.EnvironmentVariables["DISPLAY"] = Display;
			Process dialog = Process.Start(start);
			// --sync blocks until a window titled "My SQL" exists, and the first id found is used.
			string window = Run("xdotool", "search --sync --name \"My SQL\"").Split('\n')[0];
			Thread.Sleep(2000);
			Run("xdotool", "windowfocus --sync " + window);
			foreach (string text in new[] { name, password, again })
			{
				// An empty field is left untyped, but Tab still moves on, so each value lands in
				// its intended field.
				if (text != "")
					Run("xdotool", "type --delay 30 " + text);
				Run("xdotool", "key Tab");
			}
			windowsBefore = Windows();
			Run("xdotool", "mousemove --window " + window + " 171 374 click 1");
			return dialog;
		}

		[Fact]
		public void DatabaseIsCreatedAndStartedFromTheDialog()
		{
			string name = "dlg" + ServiceTests.Unique;
			int before;
			using (Process dialog = Create(name, "pw1", "pw1", out before))
			{
				Assert.True(MessageBoxShown(before));
				Run("xdotool", "key Return");
				// A successful creation closes the dialog within 10 seconds once the message box
				// is dismissed. The new user can then log in with pw1 and see its database.
				Assert.True(dialog.WaitForExit(10000));
			}
			WebReference.VirtualMachineService service = ServiceTests.Service();
			Assert.True(ServiceTests.HasRow(service.GetDataBase(), "DBName", name));
			Assert.Equal("1", service.GetDataBase().Tables[0].Select("DBName = '" + name + "'")[0]["DBState"].ToString());
			Assert.Contains(name, Run("mariadb", "--no-defaults -h 127.0.0.1 -N -u " + name + " -ppw1 -e \"show databases\""));
		}

		[Fact]
		public void EmptyFieldsAndDifferentPasswordsAreRefused()
		{
			string name = "dlg" + ServiceTests.Unique + "x";
			foreach (string[] fields in new[] { new[] { name, "", "" }, new[] { name, "pw1", "pw2" } })
			{
				int before;
				using (Process dialog = Create(fields[0], fields[1], fields[2], out before))
				{
					Assert.True(MessageBoxShown(before));
					Run("xdotool", "key Return");
					Thread.Sleep(1000);
					// A refused input leaves the dialog open after its message box, so it is
					// killed here. No row with that name may exist.
					Assert.False(dialog.HasExited);
					dialog.Kill();
				}
				Assert.False(ServiceTests.HasRow(ServiceTests.Service().GetDataBase(), "DBName", name));
			}
		}
	}
}
