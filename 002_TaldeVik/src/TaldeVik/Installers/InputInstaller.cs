/*
 * Sets up VR input in the container from the headset type in the build configuration. It can first
 * destroy the scene's existing cameras, then declares the input and media signals. It binds the
 * headset, pointer and URL launcher for that type from the matching prefab, then resolves and
 * activates the headset. For any headset other than Cardboard, it also binds a ControllerManager
 * that is created at once. ToggleMagicWindow flips the resolved headset's magic-window mode.
 */
using System;
using TaldeVik.Configuration;
using TaldeVik.Services.VrInput;
using Services.VrInput;
using UnityEngine;
using Zenject;

namespace TaldeVik.Installers
{
	[CreateAssetMenu(fileName = "InputInstaller", menuName = "Installers/InputInstaller")]
	public class InputInstaller : ScriptableObjectInstaller<InputInstaller>
	{

		[SerializeField]
		private Cardboard cardboardPrefab;
		
		[SerializeField]
		private DayDream dayDreamPrefab;
		
		[SerializeField]
		private GearVr gearVrPrefab;

		[SerializeField] private bool clearCamerasOnLoad = true;
		
		
		public override void InstallBindings()
		{
			// Runs before SwitchHeadset resolves and instantiates the headset prefab, so only
			// cameras already in the scene are listed for deletion.
			if (clearCamerasOnLoad)
			{
				ClearSceneCamera();
			}
			
			Container.DeclareSignal<MagicWindowSignal>();
            Container.DeclareSignal<ActivateMediaControlSignal>();
            Container.DeclareSignal<DisableMediaControlSignal>();
            Container.DeclareSignal<ScreenClickSignal>();
            Container.DeclareSignal<VideoUISetParentSignal>();
			Container.DeclareSignal<ScreenTriggerSetParentSignal>();
			
			SwitchHeadset(Headset);

			if (Headset != HeadsetType.Cardboard)
			{
				// Only controller-based headsets poll for controller connection, and NonLazy
				// creates the manager during startup.
				Container.BindInterfacesAndSelfTo<ControllerManager>().AsSingle().NonLazy();
			}

		}

		public void SwitchHeadset(HeadsetType type)
		{
			// A type with no case binds nothing, so the Resolve below finds no IVrHeadset binding.
			switch (type)
			{
				case HeadsetType.Cardboard:
					BindCardboard();
					break;
				
				case HeadsetType.Daydream:
					BindDayDream();
					break;
				
				case HeadsetType.GearVR:
					BindGearVr();
					break;
			}

			// Resolving here creates the headset from its prefab during installation, rather than
			// when a consumer first needs it.
			Container.Resolve<IVrHeadset>().Activate();
		}

		public void ToggleMagicWindow()
		{
			IVrHeadset vrHeadset = Container.Resolve<IVrHeadset>();
			vrHeadset.IsMagicWindow = !vrHeadset.IsMagicWindow;
		}
		
		private static void ClearSceneCamera()
		{
			foreach (var camera in Camera.allCameras)
			{
				Debug.unityLogger.LogWarning(nameof(InputInstaller), "Deleting camera - " + camera.name);
				Destroy(camera.gameObject);
			}
		}

		private void BindCardboard()
		{
			Container.Bind<IVrHeadset>().To<Cardboard>().FromComponentInNewPrefab(cardboardPrefab).AsSingle();
			Container.Bind<IVrDevicePointer>().To<HeadPointer>().FromComponentInNewPrefab(cardboardPrefab).AsSingle();
			Container.Bind<IDisposable>().To<DefaulUrlLauncher>().AsSingle();
			Container.Bind<IUrlLauncher>().To<DefaulUrlLauncher>().AsSingle();
		}
		
		private void BindDayDream()
		{
			Container.Bind<IVrHeadset>().To<DayDream>().FromComponentInNewPrefab(dayDreamPrefab).AsSingle();
			Container.Bind<IVrDevicePointer>().To<ControllerPointer>().FromComponentInNewPrefab(dayDreamPrefab).AsSingle();
			Container.Bind<IDisposable>().To<DefaulUrlLauncher>().AsSingle();
			Container.Bind<IUrlLauncher>().To<DefaulUrlLauncher>().AsSingle();
		}
		
		private void BindGearVr()
		{
			Container.Bind<IVrHeadset>().To<GearVr>().FromComponentInNewPrefab(gearVrPrefab).AsSingle();
			Container.Bind<IVrDevicePointer>().To<GearPointers>().FromComponentInNewPrefab(gearVrPrefab).AsSingle();
			// GearVR uses the Oculus URL launcher, while Cardboard and Daydream use the default
			// one.
			Container.Bind<IDisposable>().To<OculusUrlLauncher>().AsSingle();
			Container.Bind<IUrlLauncher>().To<OculusUrlLauncher>().AsSingle();
		}
		
		/// <summary>
		/// Read from the build configuration on every access.
		/// </summary>
		private HeadsetType Headset => ConfigurationManager.BuildConfiguration.Hmd;
	}
}
