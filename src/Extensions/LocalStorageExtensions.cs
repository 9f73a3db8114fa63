/*
 * Checks for the key first, so an absent key returns the caller's defaultValue and GetItemAsync is
 * never called for that key.
 */
using Blazored.LocalStorage;

namespace SharedFrontend.Extensions;

public static class LocalStorageExtensions
{
  public static async Task<TItem?> GetItemOrDefaultAsync<TItem>(this ILocalStorageService localStorageService, string key, TItem? defaultValue = default, CancellationToken cancellationToken = default)
  {
    if(!await localStorageService.ContainKeyAsync(key, cancellationToken))
      return defaultValue;

    return await localStorageService.GetItemAsync<TItem>(key, cancellationToken);
  }
}
