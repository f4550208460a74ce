/*
 * Tests of the program's start and its single-instance guard.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Telrevex.Tests
{
	public class SingletonTests
	{
		[Fact]
		public void TheProgramStartsAndExits()
		{
			// Tvsu.exe sits beside the assembly that holds Singleton and must exit with code 0.
			Process program = Process.Start(Path.Combine(Path.GetDirectoryName(typeof(Singleton).Assembly.Location), "Tvsu.exe"));
			program.WaitForExit();
			Assert.Equal(0, program.ExitCode);
		}

		[Fact]
		public void OnlyTheFirstHolderOfANameIsFirstUntilItIsReleased()
		{
			// The GUID suffix gives each run a mutex name that no other process holds.
			string name = "TvsuTest"+Guid.NewGuid();
			Assert.True(Singleton.AmIFirst(name));
			Singleton.ReleaseMutex();
			// Another holder of the same name, even without ownership, makes AmIFirst false; once
			// it is disposed, the name is free again.
			using(new Mutex(false, name))
			{
				Assert.False(Singleton.AmIFirst(name));
				Singleton.ReleaseMutex();
			}
			Assert.True(Singleton.AmIFirst(name));
			Singleton.ReleaseMutex();
		}
	}
}
