namespace FlyingWormConsole3
{
	using System;
	using System.Net.Sockets;
	using UnityEngine;

#if UNITY_EDITOR
	using UnityEditor;
#endif

	/// <summary>
	/// This add to a game object to listen for incoming TCPClient connections
	/// </summary>
	public class ConsoleProRemoteServer : MonoBehaviour
	{
		public bool useNATPunch;
		public int port = 51000;

		public void Awake()
		{
			Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
		}
	}
}
