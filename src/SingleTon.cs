/*
 * Keeps one named mutex in a static field: AmIFirst creates it and reports whether the name was
 * new, and ReleaseMutex acquires, releases and closes it.
 */
namespace Telrevex
{
	using System;
	using System.Threading;

	/// <summary>
	/// Singleton class is not normal singleton.
	/// Because some people want to run TVSU service Holder and UI.
	/// Also, TVSU service is started automatically first. TVSU Service is only one.
	/// Therefore, when the running TVSU service stops. And other TVSU service start. TVSU service is holded.
	/// So, when TVSU service is running, only other UI is ran. and TVSU UI is replaced. TVSU UI is only running.
	/// </summary>
	public class Singleton
	{
		private static Mutex m = null;
		public	static bool AmIFirst(String processName)
		{
			bool canProcess;
			// initiallyOwned is false, so creation takes no ownership; canProcess is false when
			// the name already existed.
			m = new Mutex(false, processName, out canProcess);
     
			//If I couldn't get the Mutex because one already existed, reject
			//the request and exit!
			if(canProcess == false)
			{
				return false;
			}
    
			return true;
		}
  
		//This exists to make sure that the garbage collector takes the Mutex as well at application exit
		public static void Dispose()
		{
			try
			{
				GC.KeepAlive(m);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
  
		public static void ReleaseMutex()
		{
			if(m!=null)
			{
				// ReleaseMutex throws unless this thread owns the mutex, so it is acquired first;
				// WaitOne blocks while another holder owns it.
				m.WaitOne();
				m.ReleaseMutex();
				m.Close();
				m=null;
			}
		}
		public static void Main()
		{
			Singleton.AmIFirst("Tvsu");
		}
	}
}
