/*
 * Stand-in for Windows' registry editor as the command launcher finds it in %windir%: with
 * /s FILE it imports a .reg file (UTF-16, "Windows Registry Editor Version 5.00" header,
 * [HKEY_LOCAL_MACHINE\...] key lines, "name"="text" values, in which \\ and \" stand for \ and ",
 * and "name"=dword:hex values) into the machine registry.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Telrevex.Stubs
{
	public class RegistryEditor
	{
		const string HEADER = "Windows Registry Editor Version 5.00";
		const string MACHINE = "HKEY_LOCAL_MACHINE\\";

		public static int Main(string[] args)
		{
			if(args.Length != 2 || args[0] != "/s")
			{
				Console.Error.WriteLine("Usage: regedit /s FILE");
				return 1;
			}
			string[] lines = File.ReadAllLines(args[1], System.Text.Encoding.Unicode);
			if(lines.Length == 0 || lines[0].Trim() != HEADER)
			{
				Console.Error.WriteLine(args[1]+" is not a registry file");
				return 1;
			}
			RegistryKey key = null;
			foreach(string raw in lines)
			{
				string line = raw.Trim();
				if(line.StartsWith("[") && line.EndsWith("]"))
				{
					string path = line.Substring(1, line.Length-2);
					if(!path.StartsWith(MACHINE))
					{
						Console.Error.WriteLine("Unsupported key "+path);
						return 1;
					}
					key = Registry.LocalMachine.CreateSubKey(path.Substring(MACHINE.Length));
				}
				else if(line.StartsWith("\"") && key != null)
				{
					int split = line.IndexOf("\"=");
					string name = line.Substring(1, split-1);
					string data = line.Substring(split+2);
					if(data.StartsWith("dword:"))
						key.SetValue(name, Convert.ToInt32(data.Substring(6), 16));
					else
					{
						string text = "";
						for(int i = 1; i < data.Length-1; i++)
						{
							if(data[i] == '\\' && (data[++i] != '\\' && data[i] != '"' || i == data.Length-1))
							{
								Console.Error.WriteLine("Bad escape in "+line);
								return 1;
							}
							text += data[i];
						}
						key.SetValue(name, text);
					}
				}
			}
			return 0;
		}
	}
}
