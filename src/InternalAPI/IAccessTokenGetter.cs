/*
 * Declares an asynchronous way to request an access token as a string.
 */
using System.Threading.Tasks;

namespace SharedFrontend.InternalAPI
{
    public interface IAccessTokenGetter
    {
        Task<string> RequestAccessToken();
    }
}
