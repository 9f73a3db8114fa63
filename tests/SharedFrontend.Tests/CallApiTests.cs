/*
 * Checks how BaseClient and BaseComponent turn API calls into ApiResponse results: which error
 * message each failure maps to, when a notification is shown, and how a private-beta refusal is
 * published as an event. CallingComponent and CallingClient expose the protected CallAPI
 * overloads, so tests can pass any action. Most failures are driven through ISpeechClient calls
 * against answers queued on the HTTP fake. Assertions on the rendered notification host wait for
 * the markup, because notices appear asynchronously.
 */
using System.Net;
using EventAggregator.Blazor;
using Microsoft.Extensions.DependencyInjection;
using Shared.API;
using Shared.API.Participant.Session.ResponseBlocks;
using SharedFrontend.Clients;
using SharedFrontend.Components;
using SharedFrontend.Events;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Tests;

public class CallApiTests : LibraryContext
{
    /// <summary>
    /// The fallback text expected whenever a failure yields no readable message, such as a non-JSON
    /// body or a validation result without errors.
    /// </summary>
    private const string Generic = "We had trouble completing this request - please try again. If the problem persists, please contact support.";

    /// <summary>
    /// A component of an app that calls the API through BaseComponent.
    /// </summary>
    public class CallingComponent : BaseComponent
    {
        /// <summary>
        /// show is handed to CallAPI unchanged. The nullable result type lets a test check that a
        /// null value counts as a failure.
        /// </summary>
        public Task<ApiResponse<T?>> Call<T>(Func<Task<T>> action, bool show = true) => CallAPI(action, show);
        /// <summary>
        /// The streaming overload yields one ApiResponse per block, so the consumer sees failures
        /// inside the sequence rather than as a thrown exception.
        /// </summary>
        public IAsyncEnumerable<ApiResponse<IResponseBlock?>?> Stream(Func<Task<IAsyncEnumerable<IResponseBlock?>>> action) => CallAPI(action);
    }

    private class BetaListener : IHandle<AccessToPrivateBetaEvent>
    {
        public List<bool> Events { get; } = [];
        public Task HandleAsync(AccessToPrivateBetaEvent message) { Events.Add(message.HasAccess); return Task.CompletedTask; }
    }

    /// <summary>
    /// A client of an app that calls the API through BaseClient.
    /// </summary>
    private class CallingClient(IServiceProvider services) : BaseClient(services)
    {
        public Task<ApiResponse<T>> Call<T>(Func<Task<T>> action) => CallAPI(action);
    }

    private ISpeechClient Speech => Services.GetRequiredService<ISpeechClient>();

    [Fact]
    public async Task BaseClient_maps_each_failure_to_its_message_with_the_trace_id()
    {
        var notifications = RenderNotifications();
        // Four failures, consumed in order by the four calls below: a JSON body with Message and a
        // trace id, an HTML body, a validation body with two fields, and a thrown
        // HttpRequestException like the one a browser fetch failure produces.
        Api.Answer(HttpStatusCode.InternalServerError, """{"Message":"Server says no"}""", traceId: "trace-1");
        Api.Answer(HttpStatusCode.InternalServerError, "<html>oops</html>");
        Api.Answer(HttpStatusCode.BadRequest, """{"errors":{"A":["first"],"B":["second"]}}""");
        Api.Responses.Enqueue(_ => throw new HttpRequestException("TypeError: Failed to fetch"));

        // Default options, shared by all four calls. The final assertion expects the trace id in a
        // shown notification, so by default errors are displayed.
        var shown = new CallApiOptions();
        var withTrace = await Speech.GetAuthToken("s", shown);
        var notJson = await Speech.GetAuthToken("s", shown);
        var validation = await Speech.GetAuthToken("s", shown);
        var offline = await Speech.GetMessageAudioFile("s", new(), shown);

        Assert.Equal(("Server says no", "trace-1"), (withTrace.ErrorMessage, withTrace.TraceId));
        Assert.Equal(Generic, notJson.ErrorMessage);
        // The messages of both fields are joined with a newline, in body order: first, then
        // second.
        Assert.Equal("first\nsecond", validation.ErrorMessage);
        Assert.StartsWith("We are unable to complete your request", offline.ErrorMessage);
        Assert.All(new[] { withTrace.Success, notJson.Success, validation.Success, offline.Success }, Assert.False);
        notifications.WaitForAssertion(() => Assert.Contains("trace-1", notifications.Markup));
    }

    [Fact]
    public async Task BaseClient_shows_nothing_when_switched_off_and_publishes_the_private_beta_event()
    {
        var notifications = RenderNotifications();
        var listener = new BetaListener();
        Services.GetRequiredService<IEventAggregator>().Subscribe(listener);
        // The text of this bad-request message is what marks a private-beta refusal, and the
        // listener expects HasAccess false.
        Api.Answer(HttpStatusCode.BadRequest, """{"message":"Please contact support to request access to our private beta"}""");

        // With ShowErrorMessage false the call still fails and still publishes the event, but no
        // notification text is expected.
        var response = await Speech.GetAuthToken("s", new CallApiOptions { ShowErrorMessage = false });

        Assert.False(response.Success);
        Assert.Equal([false], listener.Events);
        Assert.DoesNotContain("private beta", notifications.Markup);
    }

    [Fact]
    public async Task BaseComponent_CallAPI_shows_the_body_trace_id_and_treats_a_null_result_as_failure()
    {
        var notifications = RenderNotifications();
        var component = Render<CallingComponent>().Instance;
        // A plain-text 500 body is expected to become the error message itself. The BaseClient
        // test above expects the generic text for its HTML body instead.
        Api.Answer(HttpStatusCode.InternalServerError, "Plain text failure", traceId: "trace-2");

        var failed = await component.Call(() => Speech.GenerateAnswerFromPrompt("s", new()));
        // A call that succeeds but returns null counts as a failure with no error message.
        var nothing = await component.Call(() => Task.FromResult<string?>(null));
        var ok = await component.Call(() => Task.FromResult("value"));

        Assert.Equal(("Plain text failure", "trace-2"), (failed.ErrorMessage, failed.TraceId));
        Assert.False(nothing.Success);
        Assert.Null(nothing.ErrorMessage);
        Assert.Equal((true, "value"), (ok.Success, ok.Response));
        notifications.WaitForAssertion(() => Assert.Contains("Plain text failure", notifications.Markup));
    }

    [Fact]
    public async Task A_validation_failure_without_errors_gives_the_generic_message()
    {
        var component = Render<CallingComponent>().Instance;
        // A validation exception whose response has no errors map. Both wrappers are expected to
        // fall back to the generic message.
        Task<string> Fail() => throw new RequestValidationException(new ValidationErrorsResponse());

        Assert.Equal(Generic, (await new CallingClient(Services).Call(Fail)).ErrorMessage);
        Assert.Equal(Generic, (await component.Call(Fail)).ErrorMessage);
    }

    [Fact]
    public async Task BaseComponent_stream_keeps_delivered_blocks_and_ends_with_one_failure()
    {
        var component = Render<CallingComponent>().Instance;

        // Yields one block, then throws after an await, so the failure comes on a later step of
        // the enumeration rather than on the first.
        async IAsyncEnumerable<IResponseBlock?> FailingStream()
        {
            yield return new TextResponseBlock { Text = "partial" };
            await Task.Yield();
            throw new BadRequestException(new BadRequestErrorResponse { Message = "Stream broke" });
        }

        var responses = new List<ApiResponse<IResponseBlock?>?>();
        await foreach (var response in component.Stream(() => Task.FromResult(FailingStream())))
            responses.Add(response);

        // The delivered block is kept, and the failure ends the stream as one extra response: two
        // items in all.
        Assert.Equal(2, responses.Count);
        Assert.Equal("partial", ((TextResponseBlock)responses[0]!.Response!).Text);
        Assert.Equal((false, "Stream broke"), (responses[1]!.Success, responses[1]!.ErrorMessage));
    }
}
