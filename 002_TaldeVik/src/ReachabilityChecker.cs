/*
 * Polls Application.internetReachability every refreshTime seconds while the data source is in
 * web-call mode. It raises onReachabilityChanged whenever the value differs from the last one
 * raised.
 */
using UnityEngine;
using System.Collections;
using System;

public class ReachabilityChecker : MonoBehaviour
{
  [SerializeField]
  float refreshTime;

  public static event Action<NetworkReachability> onReachabilityChanged;

  /// <summary>
  /// Starts at the enum default, NotReachable, so the first poll that finds a connection raises the
  /// event.
  /// </summary>
  NetworkReachability networkReachability;

  Coroutine reachabilityCoroutine;

  void Awake()
  {
    reachabilityCoroutine = StartCoroutine(CheckReachability());

  }

  void OnDestroy()
  {
    // Clears every subscriber of the static event, not only this object's.
    onReachabilityChanged = null;
    StopCoroutine( reachabilityCoroutine );
  }

  IEnumerator CheckReachability()
  {
    while (true)
    {
			if ( DataEventsManager.instance.GetDataSourceMode() == DataEventsManager.DataSourceMode.webCalls 
        && Application.internetReachability != networkReachability)
        ReachabilityChanged(Application.internetReachability);
        
      yield return new WaitForSeconds(refreshTime);
    }
  }

  void ReachabilityChanged(NetworkReachability reachability)
  {
    networkReachability = reachability;

    if ( onReachabilityChanged != null )
      onReachabilityChanged( reachability );
  }
}
