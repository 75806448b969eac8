/*
 * Why a sign-in failed: the provider's error code and the message shown to the user; published
 * by the authentication services' OnAuthenticationFailed.
 */
namespace TaldeVik.Security
{
    public class AuthenticationFailed
    {
        public string UserMessage;
        public string ErrorCode;
    }
}
