/*
 * Logger that drops every line; the default until a caller sets its own.
 */
namespace Telrevex.Util.Log
{
	public class NullLogger : ILogger
	{
		public void Log(Level level, string message)
		{
		}
	}
}
