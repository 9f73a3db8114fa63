// Stand-in for the product's sign-in service, which is not rebuilt here: it signs in one admin user
// for the example and hands AccessTokenGetter a fixed access token. Nothing is checked.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs.SignIn;

public static class SignInStandIn
{
    public const string AdminRole = "Admin";

    public static IServiceCollection AddSignInStandIn(this IServiceCollection services)
    {
        services.AddScoped<AuthenticationStateProvider, AdminAuthenticationStateProvider>();
        services.AddScoped<IAccessTokenProvider, AdminAccessTokenProvider>();
        return services;
    }

    private class AdminAuthenticationStateProvider : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var identity = new ClaimsIdentity(
                [new Claim(ClaimTypes.Name, "Example Admin"), new Claim(ClaimTypes.Role, AdminRole)], "StandIn");
            return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(identity)));
        }
    }

    private class AdminAccessTokenProvider : IAccessTokenProvider
    {
        public ValueTask<AccessTokenResult> RequestAccessToken() => RequestAccessToken(new AccessTokenRequestOptions());

        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) =>
            ValueTask.FromResult(new AccessTokenResult(AccessTokenResultStatus.Success,
                new AccessToken { Value = "example-admin-token", Expires = DateTimeOffset.UtcNow.AddHours(1) }, null, null));
    }
}
