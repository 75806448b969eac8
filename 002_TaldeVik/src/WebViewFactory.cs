/*
 * Zenject factory for IWebView; WebViewInstaller supplies how each instance is built.
 */
using Zenject;

public class WebViewFactory : Factory<IWebView>
{
}
