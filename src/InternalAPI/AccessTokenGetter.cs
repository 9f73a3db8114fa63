using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using SharedFrontend.Events;

namespace SharedFrontend.InternalAPI;

/// <summary>
/// The signed-in user's access token, for Admin apps.
/// </summary>
public class AccessTokenGetter : IAccessTokenGetter
{
    private readonly IAccessTokenProvider _accessTokenProvider;
    private readonly IEventAggregator _eventAggregator;

    public AccessTokenGetter(IAccessTokenProvider accessTokenProvider, IEventAggregator eventAggregator)
    {
        _accessTokenProvider = accessTokenProvider;
        _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// Where no token can be had, CannotRenewAccessTokenEvent is published and the token is empty,
    /// so the call goes out without one.
    /// </summary>
    public async Task<string> RequestAccessToken()
    {
        var result = await _accessTokenProvider.RequestAccessToken();
        if (result.TryGetToken(out var token))
            return token.Value;

        await _eventAggregator.PublishAsync(new CannotRenewAccessTokenEvent());
        return string.Empty;
    }
}
