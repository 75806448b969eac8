/*
 * Switches the active XR device by name and then calls a handler. If the device is already loaded,
 * the handler runs at once. Otherwise a UniRx coroutine loads the device, waits for the switch,
 * and calls the handler on completion.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.XR;

namespace TaldeVik.Services.VrInput.Utils
{
    public static class DeviceUtils
    {
        public static void LoadDevice(string device, Action loadedHandler)
        {
            if (XRSettings.loadedDeviceName == device)
            {
                loadedHandler?.Invoke();
                return;
            }
            
            Observable.FromCoroutine(() => LoadDeviceCoroutine(device))
                .DoOnCompleted(() => loadedHandler?.Invoke())
                .Subscribe();
        }
        
        private static IEnumerator LoadDeviceCoroutine(string deviceName)
        {
            XRSettings.LoadDeviceByName(deviceName);
            // If loadedDeviceName never equals the requested name, this wait never ends and the
            // handler is never called. The extra end-of-frame wait lets the frame finish before
            // completion.
            yield return new WaitUntil(() => XRSettings.loadedDeviceName == deviceName);
            yield return new WaitForEndOfFrame();
        }
    }
}
