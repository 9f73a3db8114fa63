/*
 * Shared scaffolding for the component tests: FakeApi stands in for the network under every
 * HttpClient, FakeClipboard records copies, LibraryContext registers the library's services over
 * both in a bUnit context, and Messages builds message view models. Tests derive from
 * LibraryContext, queue answers on Api before the component makes its calls, and read Api.Requests
 * afterwards. AccessToken is read each time the token getter runs, so a test can change it after
 * setup.
 */
using System.Net;
using AntDesign;
using Blazored.LocalStorage;
using EventAggregator.Blazor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using Shared.Extensions;
using Shared.ViewModels;
using Shared.ViewModels.Message;
using SharedFrontend.Clients;
using SharedFrontend.Extensions;
using SharedFrontend.InternalAPI;
using TextCopy;

namespace SharedFrontend.Tests;

/// <summary>
/// Answers each request with the next queued response (200 "{}" when none is queued) and keeps
/// the requests with their bodies.
/// </summary>
public class FakeApi : HttpMessageHandler
{
    /// <summary>
    /// Body text is captured in SendAsync, so assertions read the string here instead of the
    /// request content.
    /// </summary>
    public List<(HttpRequestMessage Request, string? Body)> Requests { get; } = [];
    /// <summary>
    /// Answers are used in the order they were queued, one per request.
    /// </summary>
    public Queue<Func<HttpRequestMessage, HttpResponseMessage>> Responses { get; } = new();

    /// <summary>
    /// For example, Answer(InternalServerError, "{...}") makes the next request fail with that
    /// body; the x-trace-id header is added only when traceId is given.
    /// </summary>
    public void Answer(HttpStatusCode status, string body = "", string? traceId = null) => Responses.Enqueue(_ =>
    {
        var response = new HttpResponseMessage(status) { Content = new StringContent(body) };
        if (traceId != null) response.Headers.Add("x-trace-id", traceId);
        return response;
    });

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Requests without content, such as plain GETs, are logged with a null body.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request, body));
        // Once the queue is empty every further request gets 200 with "{}", so a test that queues
        // nothing still sees success.
        return Responses.Count > 0 ? Responses.Dequeue()(request) : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{}") };
    }
}

public class FakeClipboard : IClipboard
{
    public string? Text { get; set; }
    /// <summary>
    /// Fail makes SetTextAsync throw instead of storing the text, which drives the failed-copy
    /// path.
    /// </summary>
    public bool Fail { get; set; }
    public Task SetTextAsync(string text, CancellationToken cancellation = default)
    {
        if (Fail) throw new InvalidOperationException("clipboard refused");
        Text = text;
        return Task.CompletedTask;
    }
    /// <summary>
    /// SetTextAsync throws before returning any task, so with Fail set this method throws as well.
    /// </summary>
    public void SetText(string text) => SetTextAsync(text);
    public Task<string?> GetTextAsync(CancellationToken cancellation = default) => Task.FromResult(Text);
    public string? GetText() => Text;
}

/// <summary>
/// A bUnit context with the services an app of this library registers: AntDesign, the event
/// aggregator, the clipboard, configuration, APIClient over FakeApi as AddInternalAPI registers it
/// (a WebAssemblyHostBuilder can't be made outside a browser), and the API clients.
/// </summary>
public abstract class LibraryContext : BunitContext
{
    protected FakeApi Api { get; } = new();
    protected FakeClipboard ClipboardFake { get; } = new();
    protected string AccessToken { get; set; } = "";

    protected LibraryContext()
    {
        // Loose mode answers JS calls that have no setup with default values; the two AntDesign
        // DOM queries get real objects instead of null.
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<AntDesign.JsInterop.HtmlElement>("AntDesign.interop.domInfoHelper.getInfo", _ => true).SetResult(new AntDesign.JsInterop.HtmlElement());
        JSInterop.Setup<AntDesign.JsInterop.DomRect>("AntDesign.interop.domInfoHelper.getBoundingClientRect", _ => true).SetResult(new AntDesign.JsInterop.DomRect());
        Services.AddAntDesign();
        Services.AddBlazoredLocalStorage();
        Services.AddScoped<IEventAggregator, EventAggregator.Blazor.EventAggregator>();
        Services.AddSingleton<IClipboard>(ClipboardFake);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ApiUrls:APIEndpoint"] = "http://api.test/api",
            ["ApiUrls:HubEndpoint"] = "http://api.test/hub",
            ["MaxMessageCharacterLimit"] = "500"
        }).Build());
        // Every HttpClient resolved runs over the one FakeApi, so all API clients share one
        // request log and one response queue.
        Services.AddScoped(_ => new HttpClient(Api));
        // The lambda reads AccessToken on each request rather than once at registration.
        Services.AddScoped<IAccessTokenGetter>(_ => new TokenGetter(() => AccessToken));
        // APIClient is built by hand over the fake HttpClient and bUnit's JSRuntime, then also
        // registered as IAPIClient so both types resolve to it.
        Services.AddScoped(sp => new APIClient(sp.GetRequiredService<HttpClient>(), sp.GetRequiredService<IAccessTokenGetter>(),
                sp.GetRequiredService<IConfiguration>().GetAPIEndpoint(), JSInterop.JSRuntime, sp.GetRequiredService<IEventAggregator>(),
                sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<APIClient>>()))
            .RegisterAdditionalService<IAPIClient, APIClient>();
        // Registers the API clients found in FileClient's namespace, the same clients the widgets
        // resolve.
        Services.AddAPIClientsFromNamespace<FileClient>();
    }

    /// <summary>
    /// Renders AntDesign's notification host, where the library's error notifications show.
    /// </summary>
    protected IRenderedComponent<Notification> RenderNotifications() => Render<Notification>();

    private class TokenGetter(Func<string> token) : IAccessTokenGetter
    {
        public Task<string> RequestAccessToken() => Task.FromResult(token());
    }
}

public static class Messages
{
    /// <summary>
    /// Defaults: one choosable option, Selection when options are given and OpenEnded otherwise,
    /// and two flag reasons. Option ids count from 1, so SystemMessage("m2", "How often?",
    /// Question, "Often", "Rarely") gives m2-o1 and m2-o2.
    /// </summary>
    public static MessageV2ViewModel SystemMessage(string id, string text, ConversationPart part = ConversationPart.Question, params string[] options) => new()
    {
        MessageV2Id = id, Sender = Sender.System, Text = text, ConversationPart = part, ChoosableOptions = 1,
        MessagePromptType = options.Length > 0 ? PromptType.Selection : PromptType.OpenEnded,
        Options = options.Select((o, i) => new OptionViewModel { OptionId = $"{id}-o{i + 1}", Text = o }).ToList(),
        FlagInfo = new() { Reasons = ["Inaccurate", "Other"] }
    };

    /// <summary>
    /// A participant message holds the chosen option objects themselves, so the transcript can
    /// match them to the question's ids.
    /// </summary>
    public static MessageV2ViewModel Participant(string id, string text, params OptionViewModel[] chosen) => new()
    {
        MessageV2Id = id, Sender = Sender.Participant, Text = text, Options = chosen.ToList()
    };
}
