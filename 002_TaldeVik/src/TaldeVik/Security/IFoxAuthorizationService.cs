/*
 * The authorization service of the Fox streams (BackendFoxAuthorizationService).
 */
namespace TaldeVik.Security
{
    public interface IFoxAuthorizationService : IAuthorizationService
    {
    }
}
