/*
 * Exception for connection failures, passing an optional message and inner exception to Exception.
 */
using System;

namespace Telrevex.UNC_Authenticator
{
	public class ConnectionFailureException : Exception
	{
		public ConnectionFailureException()
		{
		}
		public ConnectionFailureException(string str)
			:base(str)
		{
		}
		public ConnectionFailureException(string str, Exception exc)
			:base(str, exc)
		{
		}
	}
}
