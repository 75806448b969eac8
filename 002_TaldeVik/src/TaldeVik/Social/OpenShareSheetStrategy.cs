/*
 * Shares a text and a link through the native share sheet, with its popover anchored at the last
 * touch position. The completion callback only logs the URL and does not check the result.
 */
using VoxelBusters.NativePlugins;

namespace TaldeVik.Social
{
    public class OpenShareSheetStrategy : IShareFlowStrategy
    {
        private VrWebView vrWebView;

        public OpenShareSheetStrategy()
        {
        }

        public void Execute(string displayText, string linkURL)
        {
            var share = new ShareSheet();
            share.Text = displayText;
            share.URL = linkURL;
            NPBinding.UI.SetPopoverPointAtLastTouchPosition();
            NPBinding.Sharing.ShowView(share, (eShareResult result) => {
                UnityEngine.Debug.Log("Shared url:\n" + linkURL);
            });
        }
    }
}
