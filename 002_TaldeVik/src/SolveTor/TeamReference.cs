/*
 * Names a team as home or away; home is the zero default.
 */
using System;

namespace SolveTor
{
	[Serializable]
	public enum TeamReference
	{
		home,
		away
	}
}
