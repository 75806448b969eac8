// Stand-in for the AWS Cognito Unity sample's CognitoSample.Player namespace: an app file imports
// it but uses none of its types, so only the namespace is kept.
namespace CognitoSample.Player
{
    static class NamespaceMarker
    {
    }
}
