/*
 * The authorization service of the Akamai-protected streams (BackendAkamaiAuthorizationService).
 */
namespace TaldeVik.Security
{
    public interface IAkamaiAuthorizationService : IAuthorizationService
    {
    }
}
