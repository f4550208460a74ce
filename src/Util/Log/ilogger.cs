/*
 * Receives the log lines of the scheduler parts, each with its severity.
 */
namespace Telrevex.Util.Log
{
	/// <summary>
	/// Writes a message at a given level.
	/// </summary>
	public interface ILogger
	{
		void Log(Level level, string message);
	}
}
