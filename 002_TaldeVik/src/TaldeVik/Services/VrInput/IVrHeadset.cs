/*
 * The headset the InputInstaller binds (Cardboard, DayDream or GearVr): its camera rig, the
 * magic-window switch and recentering.
 */
using TaldeVik.Services.VrInput.Utils;
using UnityEngine;

namespace TaldeVik.Services.VrInput
{
	public interface IVrHeadset
	{
		HeadsetType Type { get; }
		string DeviceName { get; }
		Transform Root { get; }
		Camera Camera { get; }
		CameraFader CameraFader { get; }
		bool IsMagicWindow { get; set; }

		void Recenter();
		void Activate();
		void Deactivate();
	}
}
