/*
 * Validates a recurring update task's schedule settings, stores them under a per-application key
 * in the machine registry, then starts a reload program so the scheduler picks them up. A caller
 * builds the parser with the application name and calls SetValues. SetValues copies every setting
 * into fields, runs Validate, writes each value through RegistryWrite, calls ImportRegFile and
 * finally starts the reload program. Administrators, and all users on an OS whose major version is
 * 6, write straight to the registry. Other users have each value appended to a .reg file, which
 * ImportRegFile hands to regedit through the launcher and then deletes.
 */
using System;
using Microsoft.Win32;
using Telrevex.Util.Log;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;

namespace Telrevex.Commonscheduler
{
	/// <summary>
	/// This class parses the System Update schedule parameters for storing in the registry.
	/// </summary>
	public class SchedulerParser
	{
		///XP common scheduler registry location
		const string REGISTRY_SUBKEY="SOFTWARE\\Evritra\\Scheduler\\Tasks\\";
		///Minimal hour value
		const int MIN_HOUR_VALUE = 0;
		///Maximal hour value
		const int MAX_HOUR_VALUE = 23;
		///Minimal minute value
		const int MIN_MINUTE_VALUE = 0;
		///Maximal minute value
		const int MAX_MINUTE_VALUE = 59;
		///Minimal day value
		const int MIN_DAY_VALUE = 1;
		///Maximal day value
		const int MAX_DAY_VALUE = 28;
		///Minimal day of week value
		const int MIN_DAY_OF_WEEK_VALUE = 0;
		///Maximal day of the week value
		const int MAX_DAY_OF_WEEK_VALUE = 6;
		///Minimal CPU priority value
		const int MIN_CPU_PRIORITY_VALUE = 1;
		///Maximal CPU priority value
		const int MAX_CPU_PRIORITY_VALUE = 5;
		///Minimal task show value
		const int MIN_TASK_SHOW_VALUE = 0;
		///Maximal task show value
		const int MAX_TASK_SHOW_VALUE = 1;
		///Minimal post show value
		const int MIN_POST_SHOW_VALUE = 0;
		///Maximal post show value
		const int MAX_POST_SHOW_VALUE = 1;
		///Minimal pre show value
		const int MIN_PRE_SHOW_VALUE = 0;
		///Maximal pre show value
		const int MAX_PRE_SHOW_VALUE = 1;
		///Minimal wakeFromSuspendHibernate value
		const int MIN_WAKE_FROM_SUSPEND_HIBERNATE_VALUE = 0;
		///Maximal wakeFromSuspendHibernate value
		const int MAX_WAKE_FROM_SUSPEND_HIBERNATE_VALUE = 2;
		///Minimal num of minutes interval value
		const int MIN_NUM_MINUTES_VALUE = 1;
		///Maximal num of minutes interval value
		const int MAX_NUM_MINUTES_VALUE = 59;

		/// <summary>
		/// File name of the program started after the writes; SetValues joins it either to
		/// schedulerPath or to a fixed default folder.
		/// </summary>
		const string reloadScheduler="reloadsched.exe"; //Scheduler reload file name
		///System Update product registry key
		const string TVSU_PRODUCT_KEY = "SOFTWARE\\Evritra\\System Update";
		///Installation directory registry value name
		const string TVSU_DIR_KEY = "InstallationDir";
			
		/// <summary>
		/// Supported system update days of week
		/// </summary>
		private enum daysOfTheWeek
		{
			/// <summary>
			/// Declared in order from zero, so SUNDAY is 0 and SATURDAY is 6, the same range as the
			/// day-of-week limits.
			/// </summary>
			SUNDAY,
			MONDAY,
			TUESDAY,
			WEDNESDAY,
			THURSDAY,
			FRIDAY,
			SATURDAY
		}
		/// <summary>
		/// Supported schedule modes
		/// </summary>
		private enum modeValues
		{
			/// <summary>
			/// Both 4 and 8 divide 1024, so each passes ValidateScheduleMode.
			/// </summary>
			WEEKLY = 4,
			MONTHLY = 8
		}
		/// <summary>
		/// Appended to the task registry path, so each application name gets its own subkey; set
		/// only by the constructor.
		/// </summary>
		private string application="";
		/// <summary>
		/// Settings are kept as the strings SetValues receives and are parsed only when validated
		/// or written.
		/// </summary>
		private string scheduleMode="";
		private string dayOfTheMonth="";
		private string dayOfTheWeek="";
		private string scheduleHour="";
		private string scheduleMinute="";
		private string numMinutes="";
		private string wakeFromSuspendHibernate="";
		private string pre="";
		private string preParameters="";
		private string preShow="";
		private string post="";
		private string postParameters="";
		private string postShow="";
		private string task="";
		private string taskParameter="";
		private string taskShow="";
		private string cpuPriority="";
		/// <summary>
		/// Folder of the reload program; null or empty makes SetValues use the default Common Files
		/// folder.
		/// </summary>
		private string schedulerPath="";
		private string schedulerAbility="";
		private string minDaysBetweenExecution="";
		private string lastRunTimeHigh="";
		private string lastRunTimeLow="";
		private string nextRunTimeHigh="";
		private string nextRunTimeLow="";
		private string preRunAsUser="";
		private string runAsUser="";
		private string postRunAsUser="";
	
		/// <summary>
		/// parametric constructor
		/// </summary>
		/// <param name="application_name">Application name</param>
		public SchedulerParser(string application_name)
		{
			application = application_name;
		}

		/// <summary>
		/// Logger used by the scheduler parser
		/// </summary>
		public static ILogger Logger
		{
			// Static, so one logger serves every instance; until assigned it is a NullLogger.
			get
			{
				return logger;
			}
			set
			{
				logger = value;
			}
		}

		/// <summary>
		/// Validate schedule mode parameter
		/// scheduleMode must be 0 or a value that divides into 1024.
		/// </summary>
		/// <returns></returns>
		private bool ValidateScheduleMode()
		{
			int mode=0;
			try
			{
				// Text that int.Parse rejects, such as null, empty or out-of-range numbers, makes
				// the mode invalid instead of throwing.
				mode = int.Parse(scheduleMode);
			}
			catch
			{
				return false;
			}
			// Zero is tested first because 1024 % 0 would throw DivideByZeroException. Otherwise
			// only divisors of 1024 pass: 4 and 8 leave 0, 3 leaves 1 and 2048 leaves 1024, so the
			// accepted positive values are the powers of two from 1 to 1024.
			if((mode == 0)||(1024 % mode == 0)) return true;
			else return false;
		}
		/// <summary>
		/// Validate Value in a given range
		/// </summary>
		/// <param name="val">Value to be validate</param>
		/// <param name="min">min value of the range</param>
		/// <param name="max">max value of the range</param>
		/// <returns></returns>
		private bool ValidateRange(string val, int min, int max)
		{
			int param =0;
			try
			{
				param =  int.Parse(val);
				// Both bounds are inclusive: with 0 and 23, the values 0 and 23 pass and 24 fails.
				if((param < min)||(param > max)) return false;
			}
			catch(Exception)
			{
				// Null, empty, non-numeric or overflowing text ends here, so a bad string counts
				// as out of range rather than escaping as an exception.
				return false;
			}
			return true;
		}
		/// <summary>
		/// Validate scheduler parameters
		/// </summary>
		private void Validate()
		{
			// Checks run in a fixed order, and the first failure logs at Severe and throws
			// FormatException, so one call reports only one bad field. Only the mode and ten
			// range-checked fields are covered. Other numeric fields reach int.Parse in SetValues
			// unchecked, and bad text there also throws FormatException.
			if(! this.ValidateScheduleMode())
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value! - scheduleMode");
				throw new FormatException("Scheduler Invalid Value! - "+scheduleMode+" is not a power of 2 valid value");
			}
			
			if(!ValidateRange(scheduleMinute.ToString(),MIN_MINUTE_VALUE,MAX_MINUTE_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value! - scheduleMinute");
				throw new FormatException("Scheduler Invalid Value! - "+scheduleMinute 
					+" is not in the range of " +MIN_MINUTE_VALUE +" and "+MAX_MINUTE_VALUE);
			}

			if(!ValidateRange(cpuPriority,MIN_CPU_PRIORITY_VALUE,MAX_CPU_PRIORITY_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value! - cPUPriority");
				throw new FormatException("Scheduler Invalid Value! - "+cpuPriority 
					+" is not in the range of " +MIN_CPU_PRIORITY_VALUE +" and "
					+MAX_CPU_PRIORITY_VALUE);
			}

			if(!ValidateRange(taskShow,MIN_TASK_SHOW_VALUE,MAX_TASK_SHOW_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+taskShow 
					+" is not in the range of " +MIN_TASK_SHOW_VALUE +" and "
					+MAX_TASK_SHOW_VALUE);
			}

			if(!ValidateRange(preShow,MIN_PRE_SHOW_VALUE,MAX_PRE_SHOW_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+preShow 
					+" is not in the range of " +MIN_PRE_SHOW_VALUE +" and "
					+MAX_PRE_SHOW_VALUE);
			}
			if(!ValidateRange(wakeFromSuspendHibernate,MIN_WAKE_FROM_SUSPEND_HIBERNATE_VALUE,MAX_WAKE_FROM_SUSPEND_HIBERNATE_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw	new FormatException("Scheduler Invalid Value! - "+wakeFromSuspendHibernate 
													+" is not in the range of " +MIN_WAKE_FROM_SUSPEND_HIBERNATE_VALUE 
													+" and "+MAX_WAKE_FROM_SUSPEND_HIBERNATE_VALUE);
			}
			// The interval must be at least 1, so an empty or zero value fails here.
			if(!ValidateRange(numMinutes,MIN_NUM_MINUTES_VALUE,MAX_NUM_MINUTES_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+numMinutes 
					+" is not in the range of " +MIN_NUM_MINUTES_VALUE +" and "
					+MAX_NUM_MINUTES_VALUE);
			}

			if(!ValidateRange(scheduleHour.ToString(),MIN_HOUR_VALUE,MAX_HOUR_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+scheduleHour 
					+" is not in the range of " +MIN_HOUR_VALUE +" and "+MAX_HOUR_VALUE);
			}

			if(!ValidateRange(dayOfTheMonth,MIN_DAY_VALUE,MAX_DAY_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+dayOfTheMonth 
					+" is not in the range of " +MIN_DAY_VALUE +" and "+MAX_DAY_VALUE);
			}

			if(!ValidateRange(dayOfTheWeek,MIN_DAY_OF_WEEK_VALUE,MAX_DAY_OF_WEEK_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+dayOfTheWeek 
					+" is not in the range of " +MIN_DAY_OF_WEEK_VALUE +" and "+MAX_DAY_OF_WEEK_VALUE);
			}

			if(!ValidateRange(postShow,MIN_POST_SHOW_VALUE,MAX_POST_SHOW_VALUE))
			{
				logger.Log(Level.Severe, "Scheduler Invalid Value!");
				throw new FormatException("Scheduler Invalid Value! - "+postShow 
					+" is not in the range of " +MIN_POST_SHOW_VALUE +" and "+MAX_POST_SHOW_VALUE);
			}
		}
		/// <summary>
		/// Wrtite value to the registry
		/// </summary>
		/// <param name="KeyName"></param>
		/// <param name="Value"></param>
		public void RegistryWrite(string KeyName, object Value)
		{			
			try
			{
				// The file route is taken only by a non-administrator whose OS major version is
				// not 6. Everyone else writes straight to HKLM, which needs write access to that
				// hive.
				if(!IsAdministrator && !IsWindowsVista)
				{
					// For User GUI Mode on XP (or older) only!!
					try{
					    // OpenOrCreate makes the .reg file if it is absent, and the first line is
					    // read only to decide whether the regedit header still has to be written.
					    // Any failure on this route is rethrown by the handler below to the outer one,
					    // which logs it and throws.
					    FileStream fs = new FileStream(RegFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						StreamReader sr = new StreamReader(fs, System.Text.Encoding.Unicode);
						String s = sr.ReadLine();
						// An empty or new file gets the version 5.00 header, the form regedit
						// reads as UTF-16, which is why every stream here uses Encoding.Unicode.
						// The reader and its stream are closed first because the open FileStream
						// shares only reading, so a second writer on the same file would fail.
						if(s==null)
						{
							sr.Close();
							fs.Close();
							StreamWriter sw = new StreamWriter(RegFile,true, System.Text.Encoding.Unicode);
							sw.WriteLine("Windows Registry Editor Version 5.00");
							sw.Close();
						}
						else if("Windows Registry Editor Version 5.00" != s.Trim())
						{
							sr.Close();
							StreamWriter sww = new StreamWriter(RegFile,true, System.Text.Encoding.Unicode);
							sww.WriteLine("Windows Registry Editor Version 5.00");
							sww.Close();
						}
						else sr.Close();
						// Each call appends its own key section line before its value, so the key
						// header repeats once per value, and regedit applies them all to the same
						// key.
						StreamWriter sw1 = new StreamWriter(RegFile,true, System.Text.Encoding.Unicode);
						sw1.WriteLine("[HKEY_LOCAL_MACHINE\\"+REGISTRY_SUBKEY+application+"]");
						// Strings are written as quoted values, with backslashes and quotes escaped.
						if (Value.GetType() == typeof(string))
						{
							sw1.WriteLine("\""+KeyName+"\"=\""+Value.ToString().Replace("\\","\\\\").Replace("\"","\\\"")+"\"");
							sw1.Close();
							fs.Close();
						}
						else
						{
							// Anything else is parsed as an int and written in hexadecimal as a
							// dword, so 30 becomes dword:1e.
							sw1.WriteLine("\""+KeyName+"\"=dword:"+Convert.ToString(int.Parse(Value.ToString()),16));
							sw1.Close();
							fs.Close();
						}
					}
					catch(Exception)
					{
						throw;
					}
				}
				else
				{
					// running with Admin proveleges on WinXP or Vista
					// CreateSubKey opens the key if it exists and creates it otherwise; SetValue
					// stores a boxed int as REG_DWORD and a string as REG_SZ.
					RegistryKey taskKey = Registry.LocalMachine.CreateSubKey(REGISTRY_SUBKEY+application);  
					taskKey.SetValue(KeyName, Value);
					taskKey.Close();
				}
			}
			catch(Exception)
			{		
				// Failures from either route or from the role and OS checks are logged, then
				// rethrown as a plain Exception that carries only a fixed message.
				logger.Log(Level.Severe, "Error Writting to the Registry!");
				throw new Exception("Error Writting to the Registry!");
			}			
		}
		/// <summary>
		/// Set scheduler values.
		/// </summary>
		/// <param name="v_ScheduleMode">ScheduleMode</param>
		/// <param name="v_ScheduleDayOfTheMonth">ScheduleDayOfTheMonth</param>
		/// <param name="v_ScheduleDayOfTheWeek">ScheduleDayOfTheWeek</param>
		/// <param name="v_ScheduleHour">ScheduleHour</param>
		/// <param name="v_ScheduleMinute">ScheduleMinute</param>
		/// <param name="v_NumMinutes">NumMinutes</param>
		/// <param name="v_wakeFromSuspendHibernate">wakeFromSuspendHibernate</param>
		/// <param name="v_Pre">Pre</param>
		/// <param name="v_PreParameters">PreParameters</param>
		/// <param name="v_PreShow">PreShow</param>
		/// <param name="v_Post">Post</param>
		/// <param name="v_PostParameters">PostParameters</param>
		/// <param name="v_PostShow">PostShow</param>
		/// <param name="v_Task">Task</param>
		/// <param name="v_TaskParameter">TaskParameter</param>
		/// <param name="v_TaskShow">TaskShow</param>
		/// <param name="v_CPUPriority">CPUPriority</param>
		/// <param name="v_minDaysBetweenExecution">minDaysBetweenExecution</param>
		/// <param name="v_lastRunTimeHigh">lastRunTimeHigh</param>
		/// <param name="v_lastRunTimeLow">lastRunTimeLow</param>
		/// <param name="v_nextRunTimeHigh">nextRunTimeHigh</param>
		/// <param name="v_nextRunTimeLow">nextRunTimeLow</param>
		/// <param name="v_preRunAsUser">preRunAsUser</param>
		/// <param name="v_runAsUser">runAsUser</param>
		/// <param name="v_postRunAsUser">postRunAsUser</param>
		/// <param name="v_schedulerAbility">schedulerAbility</param>
		/// <param name="v_schedulerPath">schedulerPath</param>
		public void SetValues(string v_ScheduleMode,string v_ScheduleDayOfTheMonth,string v_ScheduleDayOfTheWeek,
			string v_ScheduleHour,string v_ScheduleMinute,string v_NumMinutes,string v_wakeFromSuspendHibernate,
			string v_Pre,string v_PreParameters,string v_PreShow,
			string v_Post,string v_PostParameters,string v_PostShow,
			string v_Task,string v_TaskParameter,string v_TaskShow,
			string v_CPUPriority,string v_minDaysBetweenExecution,string v_lastRunTimeHigh,
		    string v_lastRunTimeLow,string v_nextRunTimeHigh,string v_nextRunTimeLow,
		    string v_preRunAsUser,string v_runAsUser,string v_postRunAsUser,
		    string v_schedulerAbility,string v_schedulerPath)

		{
			logger.Log(Level.Info, "Scheduler Parser - Receiving Values from the SchedulerManager");
			

			// Every argument is stored first because Validate and the writes below read only the
			// fields.
			scheduleMode = v_ScheduleMode;
			dayOfTheMonth = v_ScheduleDayOfTheMonth;
			dayOfTheWeek = v_ScheduleDayOfTheWeek;
			scheduleHour = v_ScheduleHour;
			scheduleMinute = v_ScheduleMinute;
			numMinutes = v_NumMinutes;
			wakeFromSuspendHibernate = v_wakeFromSuspendHibernate;
			pre = v_Pre;
			preParameters = v_PreParameters;
			preShow = v_PreShow;
			post = v_Post;
			postParameters = v_PostParameters;
			postShow = v_PostShow;
			
			task = v_Task;
			taskParameter = v_TaskParameter;
			taskShow = v_TaskShow;
			cpuPriority = v_CPUPriority;
			minDaysBetweenExecution = v_minDaysBetweenExecution;
			lastRunTimeHigh = v_lastRunTimeHigh;
			lastRunTimeLow = v_lastRunTimeLow;
			nextRunTimeHigh = v_nextRunTimeHigh;
			nextRunTimeLow = v_nextRunTimeLow;
			preRunAsUser = v_preRunAsUser;
			runAsUser = v_runAsUser;
			postRunAsUser = v_postRunAsUser;

			schedulerAbility = v_schedulerAbility;
			schedulerPath = v_schedulerPath;

			logger.Log(Level.Info, "Scheduler Parser - Starting Validation Process!");			
			// Throws FormatException before any registry write, so a call that fails validation
			// writes nothing.
			this.Validate();
			logger.Log(Level.Info, "Scheduler Parser - All validations have been processed!");			
			logger.Log(Level.Info, "Scheduler Parser - Writting to the registry...");			
			// Numeric settings are parsed to int so RegistryWrite stores them as DWORDs, while
			// text settings stay strings. Unvalidated fields such as NextRunTimeHigh throw
			// FormatException here if they are not numeric, after the earlier values in this list
			// are already written.
			this.RegistryWrite("Hour",int.Parse(scheduleHour));
			this.RegistryWrite("Minute",int.Parse(scheduleMinute));
			this.RegistryWrite("DayOfMonth",int.Parse(dayOfTheMonth));
			this.RegistryWrite("DayOfWeek",int.Parse(dayOfTheWeek));
			this.RegistryWrite("WakeFromSuspendHibernate",int.Parse(wakeFromSuspendHibernate));
			this.RegistryWrite("Pre",pre);
			this.RegistryWrite("PreParameters",preParameters);
			this.RegistryWrite("PreShow",int.Parse(preShow));
			this.RegistryWrite("Post",post);
			this.RegistryWrite("PostParameters",postParameters);
			this.RegistryWrite("PostShow",int.Parse(postShow));
			this.RegistryWrite("Task",task);
			this.RegistryWrite("TaskParameters",taskParameter);
			this.RegistryWrite("TaskShow",int.Parse(taskShow));
			this.RegistryWrite("CPUPriority",int.Parse(cpuPriority));
			this.RegistryWrite("Mode",int.Parse(scheduleMode));
			this.RegistryWrite("NumMinutes",int.Parse(numMinutes));
			this.RegistryWrite("MinDaysBetweenExecution",int.Parse(minDaysBetweenExecution));
			this.RegistryWrite("NextRunTimeHigh",int.Parse(nextRunTimeHigh));
			this.RegistryWrite("NextRunTimeLow",int.Parse(nextRunTimeLow));
			this.RegistryWrite("PreRunAsUser",int.Parse(preRunAsUser));
			this.RegistryWrite("RunAsUser",int.Parse(runAsUser));
			this.RegistryWrite("PostRunAsUser",int.Parse(postRunAsUser));
			// Called once after all writes, because it applies the collected .reg file in a single
			// import and then deletes it; on the direct route it does nothing.
			SchedulerParser.ImportRegFile();
			logger.Log(Level.Info, "Scheduler Parser - All values were saved on the Registry!");			
			logger.Log(Level.Info, "Scheduler Parser - Reloading Scheduler");			
			try
			{
				// Null or empty selects the fixed default folder; otherwise a missing trailing
				// backslash is added, so both D:\Sched and D:\Sched\ lead to
				// D:\Sched\reloadsched.exe.
				if((schedulerPath==null)||(schedulerPath.Equals(""))) Process.Start(@"C:\Program Files\Common Files\Evritra\Scheduler\"+reloadScheduler);
				else
					if(!schedulerPath.EndsWith(@"\")) Process.Start(schedulerPath+@"\"+reloadScheduler);
					else 	Process.Start(schedulerPath+reloadScheduler);
			}
			catch(Exception e)
			{
				logger.Log(Level.Severe, "Error running reloadsched.exe");
				// A failed start is logged and rethrown as SchedulerException, whose message
				// includes the text of the original exception.
				throw new SchedulerException("Error running reloadsched.exe - "+e);
			}
			logger.Log(Level.Info, "Scheduler Parser - The Scheduler was reloaded");			

			return;
		}
		/// <summary>
		/// Created with the type, so logging works even if Logger is never assigned.
		/// </summary>
		private static ILogger logger = new NullLogger();

		/// <summary>
		///	This functions imports a file into the Regedit.
		///	Note: Currently only use on WinXP platforms
		/// </summary>		
		public static void ImportRegFile()
		{

			// Uses the same condition as the RegistryWrite file route and also needs the file to
			// exist; on the direct route it returns at once.
			if (File.Exists(RegFile) && !IsAdministrator && !IsWindowsVista)
			{
	
				// For User GUI mode only	
				string systemDir=Environment.GetEnvironmentVariable("windir");
				
				Process myProcess = new Process();
				ProcessStartInfo myProcessInfo = new ProcessStartInfo();
				string option_execute = "/execute regedit /arguments ";
				string option_i = RegFile;
				string option_directory = " /directory "+systemDir;
				string option_type = " /type COMMAND";
				// Builds the launcher's command line: regedit with /s, which imports without
				// prompting, then the .reg path wrapped in tripled double quotes, then the
				// directory and the COMMAND type.
				string argument = option_execute+"/s \"\"\""+option_i+"\"\"\""+option_directory+option_type;
				
				// The install directory is joined with no separator, so this resolves only if
				// InstallationDir ends in a backslash.
				myProcessInfo.FileName=TvsuInstDir+"TvsuCommandLauncher.exe";
				myProcessInfo.Arguments = argument;
				myProcessInfo.CreateNoWindow = true;
				
				myProcess.StartInfo = myProcessInfo;
				myProcess.Start();
				// Blocks until the launcher exits so the import finishes before the file is
				// deleted.
				while(	!myProcess.HasExited )
					myProcess.WaitForExit();
				myProcess.Close();
				// Deleting the file makes the next RegistryWrite on this route start a fresh file
				// with its own header.
				if (File.Exists(RegFile))
					File.Delete(RegFile);
			}
			return;
		}

		/// <summary>
		/// This function validates the operating system. It then checks if the operating system is
		/// Win2000 or earlier.
		/// Returns TRUE
		///			When Windows 2000 or earlier
		/// Returns FALSE 
		///			Windows 2003, XP, Vista
		/// </summary>
		/// <returns>true if Win2000 or earlier</returns>
		public static bool IsWindows2KorPrevious
		{
			get
			{
				Version versionInfo;	
				try
				{
					versionInfo = Environment.OSVersion.Version;
					// True for a major version below 5 or for exactly 5.0: 4.0 and 5.0 give true,
					// while 5.1 and 5.2 give false.
					return((versionInfo.Major<5)||((versionInfo.Major==5)&&(versionInfo.Minor == 0)));	
				}
				catch(Exception)
				{}
				// Reached only when reading the version throws; the property then reports false.
				return false;
			}
		}


		/// <summary>
		/// Windows Vista is 6
		/// </summary>
		public static bool IsWindowsVista
		{
			get
			{
				bool result = false;
				try
				{
					Version versionInfo = Environment.OSVersion.Version;
					// Only major version 6 counts, so 6.0 and 6.1 give true while 5.1 and 10.0
					// give false.
					if(versionInfo.Major == 6)
						result = true;
		
				}
				catch(Exception)
				{
				}
				return result;
			}
		}

		/// <summary>
		/// This function register file's full path and name
		/// </summary>
		/// <value>Registry import file path</value>
		private static string RegFile
		{
			get
			{
				// If the product key is missing, the directory part is empty and the path starts
				// with the backslash.
				return TvsuInstDir+"\\session\\su.reg";
			}
		}
				
		/// <summary>
		/// This function checks the OS registry for the path for TVSU installation
		/// </summary>
		/// <value>TVSU installation path, or an empty string when the key is missing</value>
		private static string TvsuInstDir
		{
			get
			{
				RegistryKey productKey = Registry.LocalMachine.OpenSubKey(TVSU_PRODUCT_KEY);
				// Gives "" when the product key is absent and null when the key has no string
				// InstallationDir value; string concatenation treats both the same.
				string dir = productKey != null ? productKey.GetValue(TVSU_DIR_KEY) as string : "";
				if(productKey != null) productKey.Close();
				return dir;
			}
		}


		/// <summary>
		/// The function checks whether the current user is in the Administrators role.
		/// </summary>
		/// <returns>bool : true - if the current user is an administrator</returns>
		public static bool IsAdministrator
		{
			get
			{
				bool result = false;
				try 
				{
					// The WindowsPrincipal policy makes Thread.CurrentPrincipal a WindowsPrincipal
					// for the current user, which the cast needs. Any failure, including a failed
					// cast, leaves the result false.
					AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
					WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
					result = principal.IsInRole(WindowsBuiltInRole.Administrator);
				}
				catch(Exception)
				{	
				}
				return result;
			}
		}
	}
}
