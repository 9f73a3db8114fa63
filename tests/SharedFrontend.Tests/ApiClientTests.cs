/*
 * Exercises IAPIClient against the recording HTTP fake of LibraryContext. The tests cover URL
 * building under the api base, JSON bodies, bearer and global headers, multipart posts, streamed
 * response blocks, and the exception raised for each kind of failed response. Each test queues
 * answers with Api.Answer, makes its calls in the same order, then reads the recorded requests and
 * bodies from Api.Requests.
 */
using System.Net;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Shared.API.Participant.Session.ResponseBlocks;
using Shared.API.Speech;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Tests;

public class ApiClientTests : LibraryContext
{
    /// <summary>
    /// Resolved on each use. A test sets AccessToken before the calls that should pick it up.
    /// </summary>
    private IAPIClient Client => Services.GetRequiredService<IAPIClient>();

    [Fact]
    public async Task CallApi_sends_json_to_the_endpoint_with_the_bearer_token_and_global_headers()
    {
        AccessToken = "token-1";
        Client.AddGlobalRequestHeader("x-app", "admin");
        Api.Answer(HttpStatusCode.OK, """{"token":"t","region":"r"}""");

        var result = await Client.CallApi<GenerateSpeechAuthTokenResponse>("speech/s1/speechAuthToken", new { MessageV2Id = "m1" }, HttpMethod.Post);

        var (request, body) = Api.Requests.Single();
        Assert.Equal("http://api.test/api/speech/s1/speechAuthToken", request.RequestUri!.ToString());
        Assert.Equal(HttpMethod.Post, request.Method);
        // The anonymous object is expected to be serialised with its property name as written
        // (MessageV2Id), not camel-cased.
        Assert.Equal("""{"MessageV2Id":"m1"}""", body);
        Assert.Equal("Bearer token-1", request.Headers.Authorization!.ToString());
        Assert.Equal("admin", request.Headers.GetValues("x-app").Single());
        // The camel-case keys token and region fill Token and Region, so reading the response is
        // expected to match names without regard to case.
        Assert.Equal(("t", "r"), (result.Token, result.Region));
    }

    [Fact]
    public async Task A_call_without_auth_or_without_a_token_carries_no_bearer()
    {
        AccessToken = "token-1";
        // needsAuth false leaves out the bearer even though a token is set. The second call needs
        // auth, but its token is empty, and neither call is expected to carry Authorization.
        await Client.CallApi<object>("a", null!, HttpMethod.Get, needsAuth: false);
        AccessToken = "";
        await Client.CallApi<object>("b", null!, HttpMethod.Get);

        Assert.All(Api.Requests, r => Assert.Null(r.Request.Headers.Authorization));
        // A null payload on a GET is expected to send no body at all.
        Assert.Null(Api.Requests[0].Body);
    }

    [Fact]
    public async Task Multipart_form_is_posted_and_an_empty_body_gives_EmptyResponse()
    {
        // An answer with no body, which the client is expected to map to the shared
        // EmptyResponse.Instance.
        Api.Answer(HttpStatusCode.OK);
        var form = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "formFiles", "a.png" } };

        var result = await Client.CallApiWithMultipartForm<EmptyResponse>("file/Upload", form);

        var (request, body) = Api.Requests.Single();
        Assert.Equal(HttpMethod.Post, request.Method);
        Assert.StartsWith("multipart/form-data", request.Content!.Headers.ContentType!.ToString());
        Assert.Contains("filename=a.png", body);
        Assert.Same(EmptyResponse.Instance, result);
    }

    [Fact]
    public async Task CallApiStream_yields_each_response_block()
    {
        // The whole array arrives in one response. Each element is expected as its own block, and
        // its type value selects TextResponseBlock.
        Api.Answer(HttpStatusCode.OK, """[{"type":"text","text":"Hel"},{"type":"text","text":"lo"}]""");

        var blocks = await Client.CallApiStream("session/reply", new { Text = "hi" }, HttpMethod.Post);

        var texts = new StringBuilder();
        await foreach (var block in blocks)
            texts.Append(((TextResponseBlock)block).Text);
        Assert.Equal("Hello", texts.ToString());
    }

    [Fact]
    public async Task Failed_responses_throw_the_matching_exception()
    {
        // Three answers, consumed in order by calls a, b and c. A 400 with an errors map gives
        // RequestValidationException, a 400 with only a message gives BadRequestException, and a
        // 500 gives APIClientHttpException carrying the raw body and the response.
        Api.Answer(HttpStatusCode.BadRequest, """{"errors":{"Text":["Text is required"]},"status":400}""");
        Api.Answer(HttpStatusCode.BadRequest, """{"message":"Session is closed"}""");
        Api.Answer(HttpStatusCode.InternalServerError, "boom", traceId: "trace-9");

        var validation = await Assert.ThrowsAsync<RequestValidationException>(() => Client.CallApi<object>("a", null!, HttpMethod.Get));
        var badRequest = await Assert.ThrowsAsync<BadRequestException>(() => Client.CallApi<object>("b", null!, HttpMethod.Get));
        var failure = await Assert.ThrowsAsync<APIClientHttpException>(() => Client.CallApi<object>("c", null!, HttpMethod.Get));

        Assert.Equal("Text is required", validation.ValidationErrorsResponse!.Errors!["Text"].Single());
        Assert.Equal("Session is closed", badRequest.BadRequestErrorResponse.Message);
        Assert.Equal(("boom", HttpStatusCode.InternalServerError), (failure.ResponseBody, failure.HttpResponseMessage.StatusCode));
    }
}
