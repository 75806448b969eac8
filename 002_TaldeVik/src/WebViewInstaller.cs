/*
 * Registers WebViewProvider as a singleton and binds WebViewFactory to choose a prefab by
 * platform. Each prefab is instantiated through the container, so injected fields such as the
 * keyboard signal are filled. A plain IWebView (for services that keep a web view of their own)
 * is a new one from the same factory.
 */
using TaldeVik.Keyboard;
using UnityEngine;
using Zenject;

[CreateAssetMenu(menuName = "Web View")]
public class WebViewInstaller : ScriptableObjectInstaller
{
	public UniWebViewController uniWebViewController;
	public VrWebViewController vrWebViewController;

	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<WebViewProvider>().AsSingle();
		Container.Bind<IWebView>().FromMethod(ctx => ctx.Container.Resolve<WebViewFactory>().Create());

		Container.DeclareSignal<KeyPressedSignal>();
		Container.DeclareSignal<EnterKeyPressedSignal>();
		Container.DeclareSignal<BackspacePressedSignal>();
		Container.DeclareSignal<KeyboardDismissedSignal>();

		Container.BindFactory<IWebView, WebViewFactory>().FromMethod((container) =>
		{
            // The editor is checked first, so it always gets the UniWebView prefab whatever
            // platform is set.
            if (Application.isEditor)
            {
                return container.InstantiatePrefabForComponent<UniWebViewController>(uniWebViewController);
            }
            
            if (PlatformManager.IsOVR() || PlatformManager.IsDaydream())
			{
                return container.InstantiatePrefabForComponent<VrWebViewController>(vrWebViewController);
			}

			if (PlatformManager.IsCardboard() || PlatformManager.IsMagicWindow())
			{
                return container.InstantiatePrefabForComponent<UniWebViewController>(uniWebViewController);
            }

			// Any other platform gets null from the factory.
			return null;
		});
	}
}
