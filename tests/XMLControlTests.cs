/*
 * Checks XMLControl against a private temp copy of SystemConfig.xml from the test output folder,
 * so writes never touch the shipped file. Passwords read back unchanged yet do not appear as plain
 * text in the file, list setters overwrite entries by position, and a missing file gives empty
 * results, false from setters and an error message.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VirtualMachine.XMLControlClass;
using Xunit;

namespace VirtualMachine.Tests
{
	public class XMLControlTests
	{
		static XMLControl CopyOfConfig()
		{
			// GetTempFileName creates an empty file, so the copy has to overwrite it.
			string path = Path.GetTempFileName();
			File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SystemConfig.xml"), path, true);
			return new XMLControl(path);
		}

		[Fact]
		public void PasswordsRoundTripEncrypted()
		{
			XMLControl xml = CopyOfConfig();
			// The shipped config holds empty passwords.
			Assert.Equal("", xml.GetSaPassword());
			Assert.Equal("", xml.GetRootPassword());

			Assert.True(xml.SetSaPassword("sa-Secret1"));
			Assert.True(xml.SetRootPassword("根密码"));
			Assert.Equal("sa-Secret1", xml.GetSaPassword());
			Assert.Equal("根密码", xml.GetRootPassword());

			// An empty password round-trips as well.
			Assert.True(xml.SetSaPassword(""));
			Assert.Equal("", xml.GetSaPassword());
		}

		[Fact]
		public void PasswordIsNotStoredInPlainText()
		{
			XMLControl xml = CopyOfConfig();
			xml.SetSaPassword("sa-Secret1");
			Assert.DoesNotContain("sa-Secret1", File.ReadAllText(ConfigPath(xml)));
		}

		static string ConfigPath(XMLControl xml)
		{
			// Reads the private filePath field by reflection to learn which file the instance
			// writes.
			return (string)typeof(XMLControl).GetField("filePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(xml);
		}

		[Fact]
		public void ListsAreReadAndWrittenInOrder()
		{
			XMLControl xml = CopyOfConfig();
			List<string> index = xml.GetIndex();
			// The shipped config holds six index entries.
			Assert.Equal(6, index.Count);
			index[3] = "index.php,default.php";
			Assert.True(xml.SetIndex(index));
			Assert.Equal(index, xml.GetIndex());
			// a shorter list sets the first entries and keeps the rest
			Assert.True(xml.SetIndex(new List<string> { "home.htm" }));
			Assert.Equal(new[] { "home.htm" }.Concat(index.Skip(1)), xml.GetIndex());

			List<string> scripts = new List<string> { "a", "b", "c", "d", "e", "f" };
			Assert.True(xml.SetScripts(scripts));
			Assert.Equal(scripts, xml.GetScripts());
			Assert.NotEqual(scripts, xml.GetDefaultScripts());

			// Unlike SetIndex, a one-item script list leaves all six stored scripts as they were.
			Assert.True(xml.SetScripts(new List<string> { "x" }));
			Assert.Equal(scripts, xml.GetScripts());

			Assert.True(xml.SetPool(new List<string> { "vmAppPool1", "vmAppPool2" }));
			Assert.Equal(new List<string> { "vmAppPool1", "vmAppPool2" }, xml.GetPool());
			// Null clears the pool list.
			Assert.True(xml.SetPool(null));
			Assert.Empty(xml.GetPool());
		}

		[Fact]
		public void MissingFileIsReported()
		{
			XMLControl xml = new XMLControl(Path.Combine(Path.GetTempPath(), "no-such-SystemConfig.xml"));
			Assert.Null(xml.GetIndex());
			Assert.Equal("", xml.GetSaPassword());
			Assert.False(xml.SetPlanTime("03:00"));
			// Getters fall back to null or empty and setters to false, with the reason left in
			// Error_Message.
			Assert.Equal("SystemConfig.xml 文件不存在", xml.Error_Message);
		}
	}
}
