/*
 * How the app lets the user share an invite link (OpenShareSheetStrategy: the phone's share
 * sheet; OpenSharePageInWebViewStrategy: a share page in the web view).
 */
namespace TaldeVik.Social
{
    public interface IShareFlowStrategy
    {
        void Execute(string displayText, string linkURL);
    }
}
