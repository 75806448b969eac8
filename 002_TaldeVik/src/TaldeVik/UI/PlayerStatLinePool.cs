/*
 * Pools player stat line views built from one prefab under a fixed parent; PlayerStatsView rents
 * lines into its lists and returns them when it clears.
 */
using UniRx.Toolkit;
using UnityEngine;

namespace TaldeVik.UI
{
	public class PlayerStatLinePool : ObjectPool<PlayerStatLineViewBase>
	{
		readonly PlayerStatLineViewBase prefab;
		readonly Transform hierarchyParent;

		public PlayerStatLinePool(PlayerStatLineViewBase prefab, Transform hierarchyParent)
		{
			this.prefab = prefab;
			this.hierarchyParent = hierarchyParent;
		}

		protected override PlayerStatLineViewBase CreateInstance()
		{
			var instance = Object.Instantiate(prefab);
			instance.transform.SetParent(hierarchyParent);
			return instance;
		}

		/// <summary>
		/// Before a line goes back to the pool, it is moved under the pool parent with its local
		/// transform values kept, renamed to its type name in place of the player id it was given,
		/// and emptied so that a later rent shows no old numbers.
		/// </summary>
		protected override void OnBeforeReturn(PlayerStatLineViewBase instance)
		{
			base.OnBeforeReturn(instance);
			instance.transform.SetParent(hierarchyParent, false);
			instance.gameObject.name = instance.GetType().ToString();
			instance.ClearLine();
		}
	}
}
