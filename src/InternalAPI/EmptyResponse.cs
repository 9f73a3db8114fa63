/*
 * Payload-free response type with one shared static instance; the public constructor still allows
 * separate instances.
 */
namespace SharedFrontend.InternalAPI;

public sealed class EmptyResponse
{
  private static readonly EmptyResponse s_instance = new EmptyResponse();
  public static EmptyResponse Instance => s_instance;

  public EmptyResponse()
  {
  }
}
