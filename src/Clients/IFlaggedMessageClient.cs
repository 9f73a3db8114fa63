/*
 * Contract for flagging a message, implemented by FlaggedMessageClient.
 */
using Shared.API;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Clients;

public interface IFlaggedMessageClient
{
    Task<EmptyResponse> Flag(string messageId, FlaggedMessageRequest request);
}
