/*
 * A Zenject signal carrying the new magic-window flag, which Cardboard fires whenever its mode
 * changes.
 */
using TaldeVik.Services.VrInput;
using UnityEngine;
using Zenject;

namespace TaldeVik.Services.VrInput
{
	public class MagicWindowSignal : Signal<MagicWindowSignal, bool>
	{
	}
}
