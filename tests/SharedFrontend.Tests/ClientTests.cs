/*
 * Covers the typed clients that sit over IAPIClient: their container registration, the token
 * getter's success and renewal-failure paths, the filtering of files before upload, and the routes
 * and result wrapping of the file, flagged-message and speech clients. FakeBrowserFile supplies
 * upload inputs that read, fail to read or exceed a size limit. Tests queue HTTP answers first,
 * then compare the recorded requests with the routes each client should hit.
 */
using System.Net;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using SharedFrontend.Events;
using Microsoft.Extensions.DependencyInjection;
using Shared.API;
using Shared.API.Speech;
using SharedFrontend.Clients;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Tests;

/// <summary>
/// A null byte array makes every read throw, and so does a read larger than maxAllowedSize, so a
/// test can make an upload meet either kind of unreadable file.
/// </summary>
public class FakeBrowserFile(string name, byte[]? bytes, string contentType = "image/png") : IBrowserFile
{
    public string Name => name;
    public DateTimeOffset LastModified => DateTimeOffset.UnixEpoch;
    /// <summary>
    /// Size is 0 for an unreadable file, so size alone does not tell it apart from an empty one.
    /// </summary>
    public long Size => bytes?.Length ?? 0;
    public string ContentType => contentType;

    public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default)
    {
        if (bytes == null) throw new IOException("cannot read");
        if (bytes.Length > maxAllowedSize) throw new IOException("too big");
        return new MemoryStream(bytes);
    }
}

public class ClientTests : LibraryContext
{
    [Fact]
    public void Startup_registers_every_client_of_the_namespace_over_the_api_client()
    {
        Assert.IsType<FileClient>(Services.GetRequiredService<IFileClient>());
        Assert.IsType<FlaggedMessageClient>(Services.GetRequiredService<IFlaggedMessageClient>());
        Assert.IsType<SpeechClient>(Services.GetRequiredService<ISpeechClient>());
        // The concrete APIClient and the interface resolve to one instance, so state set through
        // one, such as global headers, is seen through the other.
        Assert.Same(Services.GetRequiredService<APIClient>(), Services.GetRequiredService<IAPIClient>());
    }

    /// <summary>
    /// Returns the given result for every request, whatever the options.
    /// </summary>
    private class TokenProvider(AccessTokenResult result) : IAccessTokenProvider
    {
        public ValueTask<AccessTokenResult> RequestAccessToken() => ValueTask.FromResult(result);
        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) => ValueTask.FromResult(result);
    }

    private class RenewalListener : IHandle<CannotRenewAccessTokenEvent>
    {
        public int Failures { get; private set; }
        public Task HandleAsync(CannotRenewAccessTokenEvent message) { Failures++; return Task.CompletedTask; }
    }

    [Fact]
    public async Task Admin_token_getter_hands_on_the_signed_in_token_or_reports_it_cannot_renew()
    {
        var aggregator = Services.GetRequiredService<IEventAggregator>();
        var listener = new RenewalListener();
        aggregator.Subscribe(listener);
        // A successful result carrying a token stands for a signed-in user. The RequiresRedirect
        // result without a token below stands for one whose token expired.
        var signedIn = new AccessTokenGetter(new TokenProvider(new AccessTokenResult(AccessTokenResultStatus.Success,
            new AccessToken { Value = "user-token", Expires = DateTimeOffset.UtcNow.AddHours(1) }, null, null)), aggregator);
        var expired = new AccessTokenGetter(new TokenProvider(new AccessTokenResult(AccessTokenResultStatus.RequiresRedirect,
            null!, "login", new InteractiveRequestOptions { Interaction = InteractionType.GetToken, ReturnUrl = "/" })), aggregator);

        Assert.Equal("user-token", await signedIn.RequestAccessToken());
        Assert.Equal(0, listener.Failures);
        // A token that cannot be renewed is expected to give an empty string rather than throw,
        // and to publish exactly one CannotRenewAccessTokenEvent.
        Assert.Equal("", await expired.RequestAccessToken());
        Assert.Equal(1, listener.Failures);
    }

    [Fact]
    public async Task Upload_sends_the_readable_files_and_skips_the_others()
    {
        // Only one answer is queued, so all accepted files are expected in a single request.
        Api.Answer(HttpStatusCode.OK, """{"files":[{"engageFileId":"f1"}]}""");
        // good.png reads within the 5-byte limit. broken.png cannot be read. big.png holds 10
        // bytes, over the limit. notes.qqq has an empty content type, yet it is still expected to
        // be sent.
        var files = new[] { new FakeBrowserFile("good.png", [1, 2]), new FakeBrowserFile("broken.png", null), new FakeBrowserFile("big.png", new byte[10]),
            new FakeBrowserFile("notes.qqq", [3], contentType: "") };

        var response = await Services.GetRequiredService<IFileClient>().Upload(files, new FileUploadSettings { MaxBytesAllowedPerFile = 5 });

        var (request, body) = Api.Requests.Single();
        Assert.Equal("http://api.test/api/file/Upload", request.RequestUri!.ToString());
        Assert.Contains("good.png", body);
        Assert.Contains("notes.qqq", body);
        Assert.DoesNotContain("broken.png", body);
        Assert.DoesNotContain("big.png", body);
        Assert.Equal("f1", response.Files.Single().EngageFileId);
    }

    [Fact]
    public async Task Upload_with_no_readable_file_sends_nothing()
    {
        // When no file is readable, no request is made and an empty result comes back.
        var response = await Services.GetRequiredService<IFileClient>().Upload([new FakeBrowserFile("broken.png", null)]);

        Assert.Empty(Api.Requests);
        Assert.Empty(response.Files);
    }

    [Fact]
    public async Task Display_and_Flag_call_their_routes()
    {
        // Two answers for two calls: a URL for Display, then an empty body that Flag is expected
        // to map to EmptyResponse.Instance.
        Api.Answer(HttpStatusCode.OK, """{"url":"http://files/f1"}""");
        Api.Answer(HttpStatusCode.OK);

        var display = await Services.GetRequiredService<IFileClient>().Display("f1");
        var flag = await Services.GetRequiredService<IFlaggedMessageClient>().Flag("m1", new FlaggedMessageRequest { MessageV2Id = "m1", Reason = "Rude" });

        Assert.Equal("http://files/f1", display.Url);
        Assert.Same(EmptyResponse.Instance, flag);
        // Display is a GET on file/{id}/display and Flag a POST on flaggedMessage/{id}/save, with
        // the id from the first argument placed in the path.
        Assert.Equal(["GET http://api.test/api/file/f1/display", "POST http://api.test/api/flaggedMessage/m1/save"],
            Api.Requests.Select(r => $"{r.Request.Method} {r.Request.RequestUri}"));
        Assert.Contains("\"Reason\":\"Rude\"", Api.Requests[1].Body);
    }

    [Fact]
    public async Task SpeechClient_wraps_token_and_audio_calls_and_returns_the_others_bare()
    {
        // Four answers for the four speech calls, in call order. The last is empty, for
        // SaveMessageAudioData.
        Api.Answer(HttpStatusCode.OK, """{"token":"tok","region":"westus"}""");
        // The audio arrives as a base64 string and is expected back as the byte array checked
        // below.
        Api.Answer(HttpStatusCode.OK, """{"audioData":"AQID"}""");
        Api.Answer(HttpStatusCode.OK, """{"choices":{"o2":"Blue"}}""");
        Api.Answer(HttpStatusCode.OK);
        var speech = Services.GetRequiredService<ISpeechClient>();

        var token = await speech.GetAuthToken("s1");
        var audio = await speech.GetMessageAudioFile("s1", new GetMessageAudioFileRequest { MessageV2Id = "m1" });
        var answer = await speech.GenerateAnswerFromPrompt("s1", new GenerateAnswerFromPromptRequest { MessageV2Id = "m1", UserResponse = "blue" });
        await speech.SaveMessageAudioData("s1", new SaveMessageAudioDataRequest { SessionId = "s1", MessageV2Id = "m1", AudioData = [1] });

        // The token and audio calls come wrapped in ApiResponse with Success and Response. The
        // answer call returns the plain response object.
        Assert.Equal((true, "tok", "westus"), (token.Success, token.Response!.Token, token.Response.Region));
        Assert.Equal([1, 2, 3], audio.Response!.AudioData);
        Assert.Equal("Blue", answer.Choices["o2"]);
        // Only the last path segment of each request is compared, which gives the route names in
        // call order.
        Assert.Equal(["speechAuthToken", "getMessageAudio", "autoGeneratedAnswerFromPrompt", "saveMessageAudio"],
            Api.Requests.Select(r => r.Request.RequestUri!.Segments.Last()));
        // The 404 is queued inside the lambda, just before the call. Because
        // GenerateAnswerFromPrompt has no ApiResponse wrapping, the failure is expected to surface
        // as the exception.
        await Assert.ThrowsAsync<APIClientHttpException>(() =>
        {
            Api.Answer(HttpStatusCode.NotFound);
            return speech.GenerateAnswerFromPrompt("s1", new());
        });
    }
}
