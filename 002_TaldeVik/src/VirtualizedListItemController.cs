/*
 * Holds two flags, ready-for-update and finished-scrolling, that properties can set either way and
 * itemReady and scrollFinished only set to true.
 */
using UnityEngine;

public class VirtualizedListItemController : MonoBehaviour
{
	private bool readyForUpdate = false;	

	public bool ReadyForUpdate
	{
		get
		{
			return readyForUpdate;
		}
		set
		{
			readyForUpdate = value;
		}
	}

	public void itemReady() {
		readyForUpdate = true;
	}
	
	private bool finishedScrolling = false;

	public bool FinishedScrolling
	{
		get
		{
			return finishedScrolling;
		}
		set
		{
			finishedScrolling = value;
		}
	}

	public void scrollFinished() {
		finishedScrolling = true;
	}
}
