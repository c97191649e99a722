// Stand-in for the .NET Framework's InstallUtil.exe, the host that runs an assembly's installer
// classes, as setup runs them: Mono's installutil gives the installers no Context (no
// "assemblypath") and with /u calls Install instead of Uninstall; Mono's InstallContext also
// lowercases command-line values, so the path is set as given.
// Usage: InstallUtil [/u] ASSEMBLY  (ASSEMBLY as a Windows path: dir\name.dll)
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class InstallUtil
{
	static int Main(string[] args)
	{
		bool uninstall = args[0] == "/u";
		string path = args[args.Length - 1];
		foreach (Type type in Assembly.LoadFrom(path.Replace('\\', '/')).GetTypes())
		{
			RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
			if (run == null || !run.RunInstaller)
				continue;
			Installer installer = (Installer)Activator.CreateInstance(type);
			installer.Context = new InstallContext();
			installer.Context.Parameters["assemblypath"] = path;
			Hashtable state = new Hashtable();
			try
			{
				if (uninstall)
					installer.Uninstall(state);
				else
				{
					installer.Install(state);
					installer.Commit(state);
				}
				Console.WriteLine((uninstall ? "Uninstall" : "Install") + " of " + type + " done.");
			}
			catch (Exception e)
			{
				Console.WriteLine((uninstall ? "Uninstall" : "Install") + " of " + type + " failed: " + e);
				if (!uninstall)
					installer.Rollback(state);
				return 1;
			}
		}
		return 0;
	}
}
