/*
 * Records a flag on one message by posting the request to the flagged-message endpoint.
 */
using Shared.API;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Clients;

public class FlaggedMessageClient : BaseClient, IFlaggedMessageClient
{
    private const string ControllerEndpoint = "flaggedMessage";

    public FlaggedMessageClient(IServiceProvider sp) : base(sp) { }

    public async Task<EmptyResponse> Flag(string messageId, FlaggedMessageRequest request)
    {
        // For message "m1", the request object is posted as the body to "flaggedMessage/m1/save".
        return await APIClient.CallApi<EmptyResponse>($"{ControllerEndpoint}/{messageId}/save", request, HttpMethod.Post);
    }
}
