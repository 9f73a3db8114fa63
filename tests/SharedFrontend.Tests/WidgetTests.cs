/*
 * Tests the library's widgets: file upload and display over FakeApi, DownloadButton saving
 * streamed chunks from a real SignalR hub, copy-to-clipboard with its tooltip or message, id tags,
 * the async wrapper and the state switch. The download tests start an in-process ASP.NET Core
 * server hosting ChunkHub on a loopback port and pass a connected HubConnection as a cascading
 * value; saved files are caught by a JS setup for interview_gpt.saveAsFile. Clipboard tests read
 * FakeClipboard, and fetch tests gate or fake the wrapper's data delegates.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using EventAggregator.Blazor;
using Shared.API;
using SharedFrontend.Components;
using SharedFrontend.Events;

namespace SharedFrontend.Tests;

public class WidgetTests : LibraryContext
{
    [Fact]
    public void Upload_reports_the_new_file_id_and_previews_the_image()
    {
        string? reported = null;
        // The upload answer lists one file whose id should reach EngageFileIdChanged.
        Api.Answer(HttpStatusCode.OK, """{"files":[{"engageFileId":"f9"}]}""");
        var widget = Render<FileUploadWidget>(p => p
            .Add(c => c.EngageFileIdChanged, EventCallback.Factory.Create<string?>(this, id => reported = id)));

        // bUnit feeds InputFile a three-byte file named cat.png of type image/png.
        widget.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "cat.png", contentType: "image/png"));

        widget.WaitForAssertion(() => Assert.Equal("f9", reported));
        // The request body carries the file name, so the file itself went out in the upload.
        Assert.Contains("cat.png", Api.Requests.Single().Body);
        // The image preview goes through JS, which is recorded as an invocation.
        Assert.Contains(JSInterop.Invocations, i => i.Identifier == "interview_gpt.previewImage");
    }

    [Fact]
    public void A_file_that_cannot_be_read_is_not_sent_and_shows_the_upload_error()
    {
        string? reported = null;
        var widget = Render<FileUploadWidget>(p => p
            .Add(c => c.MaxBytesAllowedPerFile, 2)
            .Add(c => c.EngageFileIdChanged, EventCallback.Factory.Create<string?>(this, id => reported = id)));

        widget.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "big.png", contentType: "image/png"));

        widget.WaitForAssertion(() => Assert.Contains("There was an error trying to upload the file.", widget.Markup));
        // No request was sent and no id was reported.
        Assert.Empty(Api.Requests);
        Assert.Null(reported);
    }

    [Fact]
    public void A_bound_file_id_shows_its_image()
    {
        // The display answer gives the URL the image should use.
        Api.Answer(HttpStatusCode.OK, """{"url":"http://files.test/f1"}""");

        var widget = Render<FileUploadWidget>(p => p.Add(c => c.EngageFileId, "f1"));

        widget.WaitForAssertion(() => Assert.Equal("http://files.test/f1", widget.Find("img").GetAttribute("src")));
        // The bound id is fetched with one request to its display URL.
        Assert.Equal("http://api.test/api/file/f1/display", Api.Requests.Single().Request.RequestUri!.ToString());
    }

    /// <summary>
    /// The hub methods receive this record and read ProjectId from it.
    /// </summary>
    public record DownloadRequest(string ProjectId);

    public class ChunkHub : Hub
    {
        public async IAsyncEnumerable<DownloadChunk> DownloadProjectSessions(DownloadRequest request)
        {
            // Out of order, and one numbered past the slots that the item count gives.
            foreach (var (number, text) in new[] { (1, "second\n"), (0, $"first {request.ProjectId}\n"), (5, "stray\n") })
            {
                // Yielding makes each chunk arrive asynchronously, as a real stream would.
                await Task.Yield();
                yield return new DownloadChunk { ChunkNumber = number, Data = System.Text.Encoding.UTF8.GetBytes(text) };
            }
        }

        /// <summary>
        /// One chunk, numbered 100, whose bytes the test expects saved unchanged in a docx file.
        /// </summary>
        public async IAsyncEnumerable<DownloadChunk> DownloadSessionTranscript(DownloadRequest request)
        {
            await Task.Yield();
            yield return new DownloadChunk { ChunkNumber = 100, Data = [0x50, 0x4B] };
        }
    }

    private async Task<HubConnection> StartHub()
    {
        // Port 0 lets the OS choose a free loopback port; after StartAsync, app.Urls gives the
        // address actually bound.
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSignalR();
        var app = builder.Build();
        app.MapHub<ChunkHub>("/hub");
        await app.StartAsync();
        // The connection is started before it is returned, so the button can invoke hub methods at
        // once.
        var connection = new HubConnectionBuilder().WithUrl(app.Urls.First() + "/hub").Build();
        await connection.StartAsync();
        return connection;
    }

    private List<(string Name, byte[] Bytes, bool IsDocx)> CaptureSavedFiles()
    {
        var saved = new List<(string, byte[], bool)>();
        // Captures each save: argument 0 is the file name, 1 the stream reference, and 2 whether
        // it is a docx file. The stream is copied during the call.
        JSInterop.SetupVoid("interview_gpt.saveAsFile", invocation =>
        {
            using var bytes = new MemoryStream();
            ((DotNetStreamReference)invocation.Arguments[1]!).Stream.CopyTo(bytes);
            saved.Add(((string)invocation.Arguments[0]!, bytes.ToArray(), (bool)invocation.Arguments[2]!));
            return true;
        }).SetVoidResult();
        return saved;
    }

    [Fact]
    public async Task Download_saves_the_chunks_in_order_and_drops_one_past_the_slots()
    {
        var hub = await StartHub();
        var saved = CaptureSavedFiles();
        var finished = 0;
        // The item count sets the slots the chunks fill, and the stray chunk numbered 5 must fall
        // outside them.
        var button = Render<DownloadButton<DownloadRequest>>(p => p
            .AddCascadingValue(hub)
            .Add(c => c.MethodName, "DownloadProjectSessions")
            .Add(c => c.Request, new DownloadRequest("p1"))
            .Add(c => c.TotalItemCount, 1500)
            .Add(c => c.FileNamePrefix, "sessions")
            .Add(c => c.FileNameSuffix, "p1")
            .Add(c => c.FinishedDownload, EventCallback.Factory.Create(this, () => finished++)));

        button.Find("button").Click();

        // Chunks arrive over a real connection, so the wait allows up to ten seconds for
        // FinishedDownload.
        button.WaitForAssertion(() => Assert.Equal(1, finished), TimeSpan.FromSeconds(10));
        var (name, bytes, isDocx) = Assert.Single(saved);
        // The name joins prefix and suffix with an underscore and adds .csv; chunk 0 comes before
        // chunk 1 regardless of arrival order, and the stray chunk is dropped.
        Assert.Equal(("sessions_p1.csv", "first p1\nsecond\n", false), (name, System.Text.Encoding.UTF8.GetString(bytes), isDocx));
    }

    [Fact]
    public async Task A_download_event_saves_the_transcript_as_docx()
    {
        var hub = await StartHub();
        var saved = CaptureSavedFiles();
        Render<DownloadButton<DownloadRequest>>(p => p
            .AddCascadingValue(hub)
            .Add(c => c.MethodName, "DownloadSessionTranscript")
            .Add(c => c.Request, new DownloadRequest("p1"))
            .Add(c => c.FileNamePrefix, "transcript")
            .Add(c => c.FileNameSuffix, "s1"));

        // Publishing a DownloadEvent on the aggregator starts the download without a click.
        await Services.GetRequiredService<IEventAggregator>().PublishAsync(new DownloadEvent());

        var (name, bytes, isDocx) = Assert.Single(saved);
        // The transcript method's download is saved as a docx file named from prefix and suffix.
        Assert.Equal(("transcript_s1.docx", true), (name, isDocx));
        Assert.Equal([0x50, 0x4B], bytes);
    }

    /// <summary>
    /// The tooltip's text while it is shown (its overlay is placed by AntDesign's script, not here).
    /// </summary>
    private string? TooltipShown(IRenderedComponent<CopyToClipboard> copy)
    {
        // The tooltip's overlay is never placed, so its TitleTemplate is rendered separately to
        // read the text.
        var tooltip = copy.FindComponent<AntDesign.Tooltip>().Instance;
        return tooltip.Visible ? Render(tooltip.TitleTemplate).Find("div").TextContent : null;
    }

    [Fact]
    public void Copy_puts_the_value_on_the_clipboard_and_says_so()
    {
        var copied = 0;
        var copy = Render<CopyToClipboard>(p => p
            .Add(c => c.Value, "secret-value")
            .Add(c => c.OnAfterCopy, EventCallback.Factory.Create(this, () => copied++)));

        copy.Find("button").Click();

        // The value reaches the clipboard, OnAfterCopy runs once and the tooltip confirms the
        // copy.
        Assert.Equal("secret-value", ClipboardFake.Text);
        Assert.Equal(1, copied);
        Assert.Equal("Copied!", TooltipShown(copy));
    }

    [Fact]
    public void Copy_with_the_message_service_shows_the_message()
    {
        // The message host must be rendered for the message service's text to appear.
        var messages = Render<AntDesign.Message>();
        var copy = Render<CopyToClipboard>(p => p.Add(c => c.Value, "v").Add(c => c.UseMessageService, true));

        copy.Find("button").Click();

        messages.WaitForAssertion(() => Assert.Contains("Copied!", messages.Markup));
        // When the message service is used, the tooltip stays hidden.
        Assert.Null(TooltipShown(copy));
    }

    [Fact]
    public void A_failed_copy_says_to_try_again()
    {
        // Fail makes the clipboard throw, which should switch the tooltip to its retry text.
        ClipboardFake.Fail = true;
        var copy = Render<CopyToClipboard>(p => p.Add(c => c.Value, "v"));

        copy.Find("button").Click();

        Assert.Equal("Error - please try again", TooltipShown(copy));
    }

    [Fact]
    public void Truncated_id_tag_shows_the_short_id_and_copies_the_whole_one()
    {
        // The 14-character id should show only its first 10 characters while a click copies all
        // 14; a 3-character text shows in full.
        var tag = Render<TruncatedIdTag>(p => p.Add(c => c.Id, "abcdefghijklmn").Add(c => c.Label, "Id"));
        var shortTag = Render<CopyableTag>(p => p.Add(c => c.Text, "abc"));

        tag.Find("div").Click();

        Assert.Equal("abcdefghijklmn", ClipboardFake.Text);
        Assert.Contains("abcdefghij", tag.Markup);
        Assert.DoesNotContain("abcdefghijk", tag.Markup);
        Assert.Contains("abc", shortTag.Find(".ant-tag").TextContent);
    }

    [Fact]
    public async Task Async_wrapper_shows_a_spinner_then_the_content_and_refreshes()
    {
        var fetches = 0;
        // The gate holds the first fetch open so the spinner shows; fetches numbers each call, so
        // the text tells the first fetch from the second.
        var gate = new TaskCompletionSource();
        var wrapper = Render<AsyncComponentWrapper<string>>(p => p
            .Add(c => c.GetAsync, async () => { await gate.Task; return $"content {++fetches}"; })
            .Add(c => c.ChildContent, state => $"<p class=\"state\">{state}</p>"));

        Assert.Single(wrapper.FindAll(".ant-spin"));
        gate.SetResult();
        wrapper.WaitForAssertion(() => Assert.Equal("content 1", wrapper.Find(".state").TextContent));

        // Refresh fetches again on the dispatcher; the gate is already open, so the second fetch
        // finishes within the call.
        await wrapper.InvokeAsync(() => wrapper.Instance.Refresh());

        Assert.Equal("content 2", wrapper.Find(".state").TextContent);
    }

    [Fact]
    public void Async_wrapper_shows_the_error_robot_for_a_failed_fetch()
    {
        // A response with an ErrorMessage should show the error robot instead of the content or a
        // spinner.
        var wrapper = Render<AsyncComponentWrapper<string>>(p => p
            .Add(c => c.GetAsyncWithErrorHandling, () => Task.FromResult(
                AsyncComponentWrapper<string>.ResultWithErrorHandling.FromApiResponse(new ApiResponse<string> { ErrorMessage = "Could not load" })))
            .Add(c => c.ChildContent, state => $"<p class=\"state\">{state}</p>"));

        Assert.Contains("Could not load", wrapper.Find(".error-robot-message").TextContent);
        Assert.Empty(wrapper.FindAll(".state"));
        Assert.Empty(wrapper.FindAll(".ant-spin"));
    }

    [Fact]
    public void State_handler_shows_the_fragment_of_the_current_state()
    {
        // The handler gets one child for "loading" and one for "done"; only the child matching
        // CurrentState renders, and an unknown state renders none.
        RenderFragment States(string current) => builder =>
        {
            builder.OpenComponent<StateHandler<string>>(0);
            builder.AddAttribute(1, "CurrentState", current);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(children =>
            {
                foreach (var state in new[] { "loading", "done" })
                {
                    // The sequence numbers repeat across loop passes because they mark code
                    // positions, not items.
                    children.OpenComponent<StateHandlerChildContent<string>>(3);
                    children.AddAttribute(4, "State", state);
                    children.AddAttribute(5, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(6, $"<p>{state}!</p>")));
                    children.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };

        Assert.Equal("done!", Render(States("done")).Find("p").TextContent);
        Assert.Equal("loading!", Render(States("loading")).Find("p").TextContent);
        Assert.Empty(Render(States("missing")).FindAll("p"));
    }
}
