/*
 * GameObject helpers: SetActiveSafely skips a missing object and an unchanged state.
 */
using UnityEngine;

namespace TaldeVik
{
    public static class GameObjectUtils
    {
        public static void SetActiveSafely(this GameObject gameObject, bool isActive)
        {
            if (gameObject != null && gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }
    }
}
