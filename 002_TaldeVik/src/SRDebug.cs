/*
 * Static entry point for the debugger. Init creates a StandardConsoleService when no console
 * service is registered, then resolves the debug service; Instance returns that service from
 * SRServiceManager on each access.
 */
using SRF;
using SRF.Service;
using SRDebugger.Internal;
using SRDebugger.Services;
using SRDebugger.Services.Implementation;
using System;
using UnityEngine;

public static class SRDebug
{
	/// <summary>
	/// The version of SRDebugger currently running.
	/// </summary>
	public const string Version = "1.6.2";

	/// <summary>
	/// Get the debug service instance.
	/// </summary>
	public static IDebugService Instance
	{
		get { return SRServiceManager.GetService<IDebugService>(); }
	}

	/// <summary>
	/// Initializes the debugger runtime.
	/// </summary>
	public static void Init()
	{
		if (!SRServiceManager.HasService<IConsoleService>())
		{
			new StandardConsoleService();
		}

		// Called only for its side effect of creating the debug service; the returned instance is
		// discarded.
		SRServiceManager.GetService<IDebugService>();
	}
}
