// Stand-in for Zenject's ZenAutoInjecter: a component put on a prefab that is made outside the
// container (e.g. by PhotonNetwork.Instantiate); on Awake it injects its GameObject from the
// container of the scene it is in (the project's when the scene has no context).
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public class ZenAutoInjecter : MonoBehaviour
    {
        bool injected;

        void Awake()
        {
            if (injected) return;
            injected = true;
            var context = FindObjectsOfType<SceneContext>().FirstOrDefault(c => c.gameObject.scene == gameObject.scene && c.Container != null);
            var container = context != null ? context.Container : (ProjectContext.HasInstance ? ProjectContext.Instance.Container : null);
            if (container != null) container.InjectGameObject(gameObject);
        }
    }
}
