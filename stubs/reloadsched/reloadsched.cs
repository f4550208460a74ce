/*
 * Stand-in for the scheduler's reload program, which SchedulerParser.SetValues starts after its
 * writes: it reads every task key under HKLM SOFTWARE\Evritra\Scheduler\Tasks\ and prints each
 * task's values, so a run shows what was saved.
 */
using System;
using System.Threading;
using Microsoft.Win32;

namespace Telrevex.Stubs
{
	public class ReloadScheduler
	{
		public static int Main()
		{
			// Mono's registry writes a changed key to disk about three seconds after the change,
			// and SetValues starts this program right after its writes, so it waits for them.
			Thread.Sleep(4000);
			RegistryKey tasks = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Evritra\\Scheduler\\Tasks");
			if(tasks == null)
			{
				Console.WriteLine("No scheduler tasks");
				return 0;
			}
			foreach(string name in tasks.GetSubKeyNames())
			{
				RegistryKey task = tasks.OpenSubKey(name);
				Console.WriteLine("Task "+name);
				foreach(string value in task.GetValueNames())
					Console.WriteLine("  "+value+" = "+task.GetValue(value));
			}
			return 0;
		}
	}
}
