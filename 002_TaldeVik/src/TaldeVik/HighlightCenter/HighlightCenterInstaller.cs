/*
 * Registers a factory that builds each HighlightCenter inside its own sub-container. Every Create
 * call, given a category URL, a URL and a root transform, therefore gets its own settings, state,
 * clip data source, signals, error message and UI prefab factories. The serialized prefab
 * references, settings and bypass flag on this asset feed those bindings. Nothing is shared
 * between two highlight centers except these serialized values.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.HighlightCenter
{
  [CreateAssetMenu(menuName = "Installers/Highlight Center Installer")]
  public class HighlightCenterInstaller : ScriptableObjectInstaller
  {
    [SerializeField] bool bypassAuth;
    [SerializeField] HighlightCenterCameraIcon highlightCenterCameraIcon;
    [SerializeField] HighlightCenterList highlightCenterClipList;
    [SerializeField] HighlightCenterField highlightCenterField;
    [SerializeField] HighlightCenterMediaPlayer highlightCenterMediaPlayer;
    [SerializeField] HighlightCenterHamburger highlightCenterHamburger;
    [SerializeField] HighlightCenterErrorMessage highlightCenterErrorMessage;
    [SerializeField] HighlightCenter.Settings settings;

    /// <summary>
    /// Id under which the bypassAuth flag is bound in each sub-container; an injected bool must
    /// request this id to receive it.
    /// </summary>
    public const string BypassAuthBindID = "BypassAuth";
    
    public override void InstallBindings()
    {
      // The three Create arguments reach InstallSubContainer in order, as categoryURL, url and
      // root.
      Container.BindFactory<string, string, Transform, HighlightCenter, HighlightCenter.Factory>()
        .FromSubContainerResolve()
        .ByMethod(InstallSubContainer);
    }
    
    void InstallSubContainer(DiContainer subContainer, string categoryURL, string url, Transform root)
    {
      subContainer.BindInstance(settings).AsSingle();
      // Creates the HighlightCenter as a new component on a new GameObject and hands it the three
      // Create arguments. Binding its interfaces too lets other sub-container types resolve it
      // through them.
      subContainer.BindInterfacesAndSelfTo<HighlightCenter>().FromNewComponentOnNewGameObject().AsSingle()
        .WithArguments(categoryURL, url, root);
      // AsSingle here is scoped to the sub-container, so each highlight center gets its own state
      // and data source.
      subContainer.Bind<State.HighlightCenterState>().AsSingle();
      subContainer.BindInterfacesTo<ClipsPaginatedDataSource>().AsSingle();

      // The signals are declared per sub-container, so a signal fired by one highlight center
      // reaches only its own subscribers.
      subContainer.DeclareSignal<ShowNextQueuedVideoSignal>();
      subContainer.DeclareSignal<OpenClipListSignal>();
      subContainer.DeclareSignal<OpenCategoryListSignal>();
      subContainer.DeclareSignal<MediaFinishedSignal>();
      
      subContainer.Bind<bool>().WithId(BypassAuthBindID).FromInstance(bypassAuth);
      
      // NonLazy instantiates the error message prefab as soon as the sub-container is built, even
      // if nothing injects it.
      subContainer.Bind<HighlightCenterErrorMessage>().FromComponentInNewPrefab(highlightCenterErrorMessage).AsSingle().NonLazy();
      
      // Each factory Create instantiates a fresh copy of the serialized prefab; the camera icon
      // factory also takes an Angle and a Transform.
      subContainer.BindFactory<Angle, Transform, HighlightCenterCameraIcon, HighlightCenterCameraIcon.Factory>()
        .FromComponentInNewPrefab(highlightCenterCameraIcon);
      subContainer.BindFactory<HighlightCenterList, HighlightCenterList.Factory>()
        .FromComponentInNewPrefab(highlightCenterClipList);
      subContainer.BindFactory<HighlightCenterField, HighlightCenterField.Factory>()
        .FromComponentInNewPrefab(highlightCenterField);
      subContainer.BindFactory<HighlightCenterMediaPlayer, HighlightCenterMediaPlayer.Factory>()
        .FromComponentInNewPrefab(highlightCenterMediaPlayer);
      subContainer.BindFactory<HighlightCenterHamburger, HighlightCenterHamburger.Factory>()
        .FromComponentInNewPrefab(highlightCenterHamburger);
    }
  }
}
