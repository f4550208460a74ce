/*
 * Severity of a log line: Severe for failures, Info for the steps of a job.
 */
namespace Telrevex.Util.Log
{
	public enum Level
	{
		Severe,
		Info
	}
}
