/*
 * Access-token getter that always completes immediately with an empty string instead of requesting
 * a token.
 */
using Shared.API;

namespace SharedFrontend.InternalAPI;

public class NoAuthAccessTokenGetter : IAccessTokenGetter
{
  public Task<string> RequestAccessToken()
  {
    return Task.FromResult(string.Empty);
  }
}
