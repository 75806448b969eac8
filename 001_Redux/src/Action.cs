/*
 * Base action; isGlobalDispatch routes an epic-emitted action to all states.
 */
using UnityEngine;

namespace Redux
{
	public abstract class Action : IAction
	{
		public bool isGlobalDispatch;
		public bool IsGlobalDispatch { get { return isGlobalDispatch; } }
	}
}
