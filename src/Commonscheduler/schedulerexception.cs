/*
 * Exception for scheduler failures, such as a reload program that can't be started, passing its
 * message to Exception.
 */
using System;

namespace Telrevex.Commonscheduler
{
	public class SchedulerException : Exception
	{
		public SchedulerException(string str)
			:base(str)
		{
		}
	}
}
