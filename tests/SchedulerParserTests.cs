/*
 * Tests of the scheduler parser's jobs under Mono, against Mono's registry. The parser finds the
 * stand-ins in bin/ through the settings it reads: InstallationDir, windir and schedulerPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Telrevex.Commonscheduler;
using Telrevex.Util.Log;
using Xunit;

namespace Telrevex.Tests
{
	/// <summary>
	/// The class is its own logger: the constructor hands itself to the static
	/// SchedulerParser.Logger, so each line the parser logs during a test lands in lines, and
	/// Dispose puts a NullLogger back.
	/// </summary>
	public class SchedulerParserTests : IDisposable, ILogger
	{
		const string APP = "TvsuTest";
		const string TASK_KEY = "SOFTWARE\\Evritra\\Scheduler\\Tasks\\"+APP;
		const string PRODUCT_KEY = "SOFTWARE\\Evritra\\System Update";
		static readonly string bin = Path.GetDirectoryName(typeof(SchedulerParser).Assembly.Location);
		/// <summary>
		/// The tests expect the .reg file at session/su.reg under bin: RegistryWrite leaves it
		/// there when it cannot write the registry directly, and ImportRegFile removes it.
		/// </summary>
		static readonly string regFile = Path.Combine(bin, "session", "su.reg");
		readonly List<string> lines = new List<string>();

		public SchedulerParserTests()
		{
			// InstallationDir is stored with a trailing backslash;
			// RegistryWriteReportsARegFileItCannotWrite overwrites it with a folder that does not
			// exist.
			Registry.LocalMachine.CreateSubKey(PRODUCT_KEY).SetValue("InstallationDir", bin+"\\");
			// The session folder must exist so a .reg file can be written there.
			Directory.CreateDirectory(Path.GetDirectoryName(regFile));
			Environment.SetEnvironmentVariable("windir", bin);
			SchedulerParser.Logger = this;
		}

		public void Dispose()
		{
			// With false, DeleteSubKeyTree does not throw on a missing key, so Dispose also works
			// after tests that never created the task key.
			Registry.LocalMachine.DeleteSubKeyTree(TASK_KEY, false);
			Registry.LocalMachine.DeleteSubKeyTree(PRODUCT_KEY, false);
			SchedulerParser.Logger = new NullLogger();
		}

		void ILogger.Log(Level level, string message)
		{
			// Each entry is the level's name, a space and the message, such as "Info Scheduler
			// Parser - ...", which is the form the asserts compare against.
			lines.Add(level+" "+message);
		}

		/// <summary>
		/// Every field except mode, hour, minute, day, weekday, postShow and the scheduler path is
		/// fixed in SetValues' positional order; the expected table below lists those values by
		/// registry name.
		/// </summary>
		static void Save(string mode, string hour, string minute, string schedulerPath,
			string day = "15", string weekday = "3", string postShow = "1")
		{
			new SchedulerParser(APP).SetValues(mode, day, weekday, hour, minute, "30", "1",
				"pre.exe", "-p", "0", "post.exe", "-q", postShow, "C:\\Tasks\\my task.exe", "/run", "1",
				"3", "7", "0", "0", "1", "2", "0", "1", "0", "1", schedulerPath);
		}

		[Theory]
		[InlineData("0")]
		[InlineData("8")]
		public void SetValuesSavesTheScheduleAndStartsTheReload(string mode)
		{
			// 23 and 59 are the largest valid hour and minute, and modes 0 and 8 are both
			// accepted.
			Save(mode, "23", "59", bin);
			// The numbers are boxed ints, so the comparison also checks that numeric fields are
			// stored as integers rather than as text.
			object[] expected = { "Hour", 23, "Minute", 59, "DayOfMonth", 15, "DayOfWeek", 3,
				"WakeFromSuspendHibernate", 1, "Pre", "pre.exe", "PreParameters", "-p", "PreShow", 0,
				"Post", "post.exe", "PostParameters", "-q", "PostShow", 1, "Task", "C:\\Tasks\\my task.exe",
				"TaskParameters", "/run", "TaskShow", 1, "CPUPriority", 3, "Mode", int.Parse(mode),
				"NumMinutes", 30, "MinDaysBetweenExecution", 7, "NextRunTimeHigh", 1, "NextRunTimeLow", 2,
				"PreRunAsUser", 0, "RunAsUser", 1, "PostRunAsUser", 0 };
			RegistryKey task = Registry.LocalMachine.OpenSubKey(TASK_KEY);
			// The 23 name/value pairs must be the only values under the key, so no extra value may
			// be written.
			Assert.Equal(expected.Length/2, task.ValueCount);
			for(int i = 0; i < expected.Length; i += 2)
				Assert.Equal(expected[i+1], task.GetValue((string)expected[i]));
			Assert.Equal("Info Scheduler Parser - Receiving Values from the SchedulerManager", lines[0]);
			Assert.Equal("Info Scheduler Parser - The Scheduler was reloaded", lines[lines.Count-1]);
		}

		/// <summary>
		/// Each row puts exactly one field out of range (hour 24, mode 3, empty minute, day 31,
		/// weekday 9, postShow 5), and every other field keeps a valid default.
		/// </summary>
		[Theory]
		[InlineData("0", "24", "0")]
		[InlineData("3", "0", "0")]
		[InlineData("0", "0", "")]
		[InlineData("0", "0", "0", "31")]
		[InlineData("0", "0", "0", "15", "9")]
		[InlineData("0", "0", "0", "15", "3", "5")]
		public void SetValuesRejectsAFieldOutOfRangeAndWritesNothing(string mode, string hour, string minute,
			string day = "15", string weekday = "3", string postShow = "1")
		{
			Assert.Throws<FormatException>(() => Save(mode, hour, minute, bin, day, weekday, postShow));
			Assert.StartsWith("Severe Scheduler Invalid Value!", lines[lines.Count-1]);
			// Neither the task key nor the .reg file may exist, so a rejected call must leave both
			// the registry and the disk untouched.
			Assert.Null(Registry.LocalMachine.OpenSubKey(TASK_KEY));
			Assert.False(File.Exists(regFile));
		}

		[Fact]
		public void SetValuesFailsWhenTheReloadProgramIsMissing()
		{
			// A fresh, empty temporary folder given as the scheduler path cannot contain
			// reloadsched.exe.
			string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(empty);
			SchedulerException e = Assert.Throws<SchedulerException>(() => Save("0", "1", "2", empty+"\\"));
			Directory.Delete(empty);
			Assert.StartsWith("Error running reloadsched.exe - ", e.Message);
			Assert.Equal("Severe Error running reloadsched.exe", lines[lines.Count-1]);
		}

		[Fact]
		public void RegistryWriteTakesThisMachinesRoute()
		{
			Assert.Equal(Environment.OSVersion.Version.Major == 6, SchedulerParser.IsWindowsVista);
			Assert.Equal(Environment.UserName == "root", SchedulerParser.IsAdministrator);
			// On the direct route the key appears at once; otherwise only the .reg file does, and
			// after ImportRegFile either route must end with the value in the registry and no file
			// left.
			bool direct = SchedulerParser.IsAdministrator || SchedulerParser.IsWindowsVista;
			new SchedulerParser(APP).RegistryWrite("Minute", 30);
			Assert.Equal(direct, Registry.LocalMachine.OpenSubKey(TASK_KEY) != null);
			Assert.Equal(!direct, File.Exists(regFile));
			SchedulerParser.ImportRegFile();
			Assert.False(File.Exists(regFile));
			Assert.Equal(30, Registry.LocalMachine.OpenSubKey(TASK_KEY).GetValue("Minute"));
		}

		[Fact]
		public void RegistryWriteReportsARegFileItCannotWrite()
		{
			Registry.LocalMachine.CreateSubKey(PRODUCT_KEY).SetValue("InstallationDir", bin+"\\missing\\");
			bool direct = SchedulerParser.IsAdministrator || SchedulerParser.IsWindowsVista;
			// Record.Exception returns null when nothing is thrown, so the direct route expects a
			// null message and no log lines.
			Exception e = Record.Exception(() => new SchedulerParser(APP).RegistryWrite("Minute", 30));
			Assert.Equal(direct ? null : "Error Writting to the Registry!", e?.Message);
			Assert.Equal(direct ? 0 : 1, lines.Count);
		}

		[Fact]
		public void IsWindows2KorPreviousTellsOldSystemsWithoutWaiting()
		{
			Version version = Environment.OSVersion.Version;
			// A 5-second limit makes a hang fail the test instead of blocking it; 5.0 is Windows
			// 2000, hence the expected version check.
			Task<bool> read = Task.Run(() => SchedulerParser.IsWindows2KorPrevious);
			Assert.True(read.Wait(5000));
			Assert.Equal(version.Major < 5 || (version.Major == 5 && version.Minor == 0), read.Result);
		}
	}
}
