// Stand-in for VoxelBusters Native Plugins' sharing: there is no native share sheet here, so
// ShowView reports the sheet closed at once; the last sheet shown is kept.
using System;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult
    {
        CLOSED,
        COMPLETED
    }

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
    }

    public class NativeUI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class NativeSharing
    {
        public ShareSheet LastShown { get; private set; }

        public void ShowView(ShareSheet shareSheet, Action<eShareResult> onCompletion)
        {
            LastShown = shareSheet;
            if (onCompletion != null) onCompletion(eShareResult.CLOSED);
        }
    }

    public static class NPBinding
    {
        static readonly NativeUI ui = new NativeUI();
        static readonly NativeSharing sharing = new NativeSharing();

        public static NativeUI UI { get { return ui; } }
        public static NativeSharing Sharing { get { return sharing; } }
    }
}
