using Microsoft.Extensions.DependencyInjection;

namespace Shared.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Makes TService resolve to the instance registered for TImplementation, with its lifetime.
    /// </summary>
    public static IServiceCollection RegisterAdditionalService<TService, TImplementation>(this IServiceCollection services)
        where TService : class
        where TImplementation : class, TService
    {
        var lifetime = services.LastOrDefault(d => d.ServiceType == typeof(TImplementation))?.Lifetime ?? ServiceLifetime.Scoped;
        services.Add(new ServiceDescriptor(typeof(TService), sp => sp.GetRequiredService<TImplementation>(), lifetime));
        return services;
    }
}
