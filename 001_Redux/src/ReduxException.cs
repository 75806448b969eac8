/*
 * Raised by state dispatch when an action is sent while reducers run.
 */
using System;

namespace Redux
{
	public class ReduxException : Exception
	{
		public ReduxException(string exception) : base(exception)
		{ }
	}
}
