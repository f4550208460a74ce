/*
 * Stand-in for the command launcher that SchedulerParser.ImportRegFile starts with
 * /execute CMD /arguments ARGS /directory DIR /type COMMAND: it runs CMD from DIR with ARGS,
 * waits, and returns the command's exit code.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Telrevex.Stubs
{
	public class TvsuCommandLauncher
	{
		public static int Main(string[] args)
		{
			string command = "", arguments = "", directory = "", option = "";
			foreach(string arg in args)
			{
				if(arg == "/execute" || arg == "/arguments" || arg == "/directory" || arg == "/type")
					option = arg;
				else if(option == "/execute")
					command = arg;
				else if(option == "/arguments")
					// The tokens of ARGS are joined again, each quoted, with the backslashes and quotes
					// escaped that Mono's splitting of the command line would otherwise drop.
					arguments += (arguments == "" ? "\"" : " \"")+arg.Replace("\\", "\\\\").Replace("\"", "\\\"")+"\"";
				else if(option == "/directory")
					directory = arg;
			}
			if(command == "")
			{
				Console.Error.WriteLine("No command given with /execute");
				return 1;
			}
			string program = Path.Combine(directory, command);
			if(!File.Exists(program) && Path.GetExtension(program) == "")
				program += ".exe";
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.WorkingDirectory = directory;
			Process process = Process.Start(info);
			process.WaitForExit();
			return process.ExitCode;
		}
	}
}
