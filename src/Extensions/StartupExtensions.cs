/*
 * Registers API client services for dependency injection in a WebAssembly app. AddInternalAPI
 * picks the token getter by app type (AccessTokenGetter for Admin, NoAuthAccessTokenGetter
 * otherwise) and builds a scoped APIClient from container services. AddAPIClientsFromNamespace
 * uses reflection to register scoped clients that implement a same-named I-prefixed interface.
 */
using System.Net.Http;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Shared.Enums;
using Shared.Extensions;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Extensions;

public static class StartupExtensions
{
    public static WebAssemblyHostBuilder AddInternalAPI(this WebAssemblyHostBuilder builder, AppType appType)
    {
        if (appType == AppType.Admin)
        {
            builder.Services.AddScoped<IAccessTokenGetter, AccessTokenGetter>();
        }
        else
        {
            builder.Services.AddScoped<IAccessTokenGetter, NoAuthAccessTokenGetter>();
        }

        // The factory reads the endpoint from configuration each time a scope resolves the client,
        // not when it is registered.
        builder.Services.AddScoped(sp => new APIClient(sp.GetRequiredService<HttpClient>(), sp.GetRequiredService<IAccessTokenGetter>(), builder.Configuration.GetAPIEndpoint(), sp.GetRequiredService<IJSRuntime>(), sp.GetRequiredService<IEventAggregator>(), sp.GetRequiredService<ILogger<APIClient>>()))
                .RegisterAdditionalService<IAPIClient, APIClient>();

        return builder;
    }

    public static IServiceCollection AddAPIClientsFromNamespace<TExampleClientNamespace>(this IServiceCollection services)
    {
        var typeofExampleClient = typeof(TExampleClientNamespace);
        // The namespace must match exactly, so sub-namespaces are excluded, and the marker type
        // itself qualifies if it is concrete.
        var clientTypes = typeofExampleClient.Assembly.GetExportedTypes()
                    .Where(type => type.Namespace == typeofExampleClient.Namespace && type is { IsAbstract: false, IsInterface: false });

        foreach (var clientType in clientTypes)
        {
            // GetInterface looks up by name, e.g. UserClient is registered only if it implements
            // IUserClient; other classes are skipped.
            var interfaceType = clientType.GetInterface("I" + clientType.Name);

            if (interfaceType is not null)
            {
                services.AddScoped(interfaceType, clientType);
            }
        }

        return services;
    }
}
