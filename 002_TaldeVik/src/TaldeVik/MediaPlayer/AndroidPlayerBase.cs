using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace TaldeVik.MediaPlayer
{
    public abstract class AndroidPlayerBase : MediaPlayerBase
    {
        public override void Init()
        {
#if !UNITY_EDITOR && UNITY_ANDROID
            OVR_Media_Surface_Init();
#endif
            
            eventBase = 100;

            nativeTexturePtr = TextureIdHack.instance.nativeTexturePtr;
            IssuePluginEvent(MediaSurfaceEventType.Initialize);

            this.SetState(MediaPlayerBase.PlayerState.Idle);
        }

    [DllImport("OculusMediaSurface")]
    private static extern void OVR_Media_Surface_Init();
    [DllImport("OculusMediaSurface")]
    private static extern System.IntPtr OVR_Media_Surface(System.IntPtr surfaceTexId, int surfaceWidth, int surfaceHeight);
    [DllImport("OculusMediaSurface")]
    private static extern void OVR_Media_Surface_SetEventBase(int eventBase);

        private System.IntPtr nativeTexturePtr = System.IntPtr.Zero;

        private static int _eventBase = 0;
        public static int eventBase
        {
            get { return _eventBase; }
            set
            {
                _eventBase = value;
#if !UNITY_EDITOR && UNITY_ANDROID
            OVR_Media_Surface_SetEventBase(_eventBase);
#endif
            }
        }

        private enum MediaSurfaceEventType
        {
            Initialize = 0,
            Shutdown = 1,
            Update = 2,

            Max_EventType
        }

        private static void IssuePluginEvent(MediaSurfaceEventType eventType)
        {
            GL.IssuePluginEvent((int)eventType + eventBase);
        }

        public override void SetTarget(GameObject targetObj)
        {
            renderer = targetObj.GetComponent<Renderer>();

            if (renderer.sharedMaterial == null || renderer.sharedMaterial.mainTexture == null)
            {
                Debug.LogError("Can't GetNativeTexturePtr() for movie surface");
                return;
            }

            mainTexture = renderer.sharedMaterial.mainTexture;
        }

        Renderer renderer;
        Texture mainTexture;
        Texture initTexture;
        public override void SetInitialTexture(WWW textureWWW)
        {
            if (renderer.sharedMaterial == null)
            {
                return;
            }

            initTexture = textureWWW.texture;
            renderer.sharedMaterial.mainTexture = initTexture;
        }

        public override void Stop()
        {
            base.Stop();
            ApplyMediaTexture();
        }

        protected void ApplyMediaTexture()
        {
            if (initTexture != null)
            {
                ClearInitialTexture();
                renderer.sharedMaterial.mainTexture = mainTexture;
            }
        }

        protected new void OnDestroy()
        {
            ApplyMediaTexture();
        }

        private void ClearInitialTexture()
        {
            if (initTexture != null)
            {
                Destroy(initTexture); //unload initial texture
                initTexture = null;
            }
        }

        protected void SetSurface(AndroidJavaObject mediaPlayer, int width, int height)
        {
#if !UNITY_EDITOR && UNITY_ANDROID
            System.IntPtr surface = OVR_Media_Surface(nativeTexturePtr, width, height);
#else
            System.IntPtr surface = System.IntPtr.Zero;
#endif
            IntPtr methodID = AndroidJNI.GetMethodID(mediaPlayer.GetRawClass(), "setSurface", "(Landroid/view/Surface;)V");
            AndroidJNI.CallVoidMethod(mediaPlayer.GetRawObject(), methodID, new[] { new jvalue { l = surface } });
        }

        void Update()
        {
            IssuePluginEvent(MediaSurfaceEventType.Update);
        }

        void OnApplicationQuit()
        {
            IssuePluginEvent(MediaSurfaceEventType.Shutdown);
        }

        void OnApplicationPause(bool paused)
        {
			if (IsPrepared ()) {
                if (paused)
                {
                    this.Pause();
                }
                else
                {
                    this.Play();
                }
			} 
		}
    }
}
