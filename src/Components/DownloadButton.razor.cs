using AntDesign;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using Shared.API;
using SharedFrontend.Events;

namespace SharedFrontend.Components;

/// <summary>
///     <para>
///         A customizable button to download a csv file. The default style is a primary filled button.
///         For customized style, use the ChildContent parameter to replace the entire button.
///     </para>
/// </summary>
public class DownloadButton<TItem> : BaseComponent, IHandle<DownloadEvent>, IDisposable
{
    private readonly CancellationTokenSource _cts = new();
    private bool _downloading;
    private int _downloadPercentageComplete;

	[Parameter] 
	public string ButtonText { get; set; } = "Download CSV";

	[Parameter] 
	public string ButtonType { get; set; } = "primary";

	[CascadingParameter] 
	private HubConnection? HubConnection { get; set; }

	[Parameter] 
	public RenderFragment? ChildContent { get; set; }

	[Parameter] 
	public int TotalItemCount { get; set; }

	[Parameter] 
	public string MethodName { get; set; } = default!;

	[Parameter] 
	public string FileNamePrefix { get; set; } = default!;

	[Parameter] 
	public string FileNameSuffix { get; set; } = default!;

	[Parameter] public TItem? Request { get; set; } = default!;

	[Parameter] 
	public bool Disabled { get; set; }
	
	[Parameter]
	public string? AdditionalClasses { get; set; }
    
    [Parameter]
    public RenderFragment? ConfirmModalContent { get; set; }

    [Parameter]
    public EventCallback FinishedDownload { get; set; } = default!;

    /// <summary>
    ///     Renders the given child content, or a button that shows the download progress while downloading.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Custom child content replaces the whole button, including the click handler and progress
        // text, so a download must then be started through a DownloadEvent.
        if (ChildContent != null)
        {
            builder.AddContent(0, ChildContent);
            return;
        }

        builder.OpenComponent<Button>(1);
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CallDownload));
        builder.AddAttribute(3, "Type", ButtonType);
        builder.AddAttribute(4, "Loading", _downloading);
        builder.AddAttribute(5, "Disabled", Disabled);
        builder.AddAttribute(6, "Class", AdditionalClasses);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            if (_downloading)
            {
                // While downloading, the button label is swapped for the current percentage.
                content.AddContent(8, (MarkupString)$"Downloaded {_downloadPercentageComplete}%");
                return;
            }

            content.AddContent(9, ButtonText);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    ///     Overrides the method to subscribe to download events so that other parts of the application
    ///     can trigger the download process.
    /// </summary>
    protected override void OnInitialized()
    {
        EventAggregator.Subscribe(this);
    }

    /// <summary>
    ///     <para>
    ///         This method downloads the csv file. It builds an array out of the total number item chunks which
    ///         are arrays of bytes called chunks. Then, it uses websockets to retrieve the chunks from the backend.
    ///         The websockets returns the chunks and begins the process to download the csv file.
    ///     </para>
    /// </summary>
    private async Task Download()
    {
        _downloading = true;
        // Each chunk is expected to hold up to 1000 items and an extra slot is added on top, so
        // 2500 items give 3 slots and exactly 1000 give 2; zero items give no slots.
        var totalChunks = TotalItemCount == 0 ? 0 : TotalItemCount / 1000 + 1;
        var chunks = new byte[totalChunks][];
        var (numberOfGroups, _) = CalculateGroupsAndSize(TotalItemCount);
        // numberOfGroups is total / 1000 + 1, so it is at least 1 and the division cannot be by
        // zero; with 2500 items it is 3 and each chunk adds 33%.
        var percentageIncreasePerChunk = 100 / numberOfGroups;
        try
        {
            await foreach (var chunk in HubConnection!.StreamAsync<DownloadChunk>(MethodName, Request, _cts.Token))
            {
                // Chunk numbers beyond the slots allocated from TotalItemCount are dropped without
                // counting toward progress, so the server and this count must agree on the 1000-item
                // chunking.
                if (chunk.ChunkNumber < chunks.Length)
                {
                    chunks[chunk.ChunkNumber] = chunk.Data;
                    // Integer division leaves a remainder (3 chunks give 99%), and the clamp keeps
                    // over-counting from showing more than 100%.
                    _downloadPercentageComplete = Math.Min(_downloadPercentageComplete + percentageIncreasePerChunk, 100);
                }

                // The stream continues on a non-render context, so the progress repaint is marshalled
                // back through InvokeAsync.
                await InvokeAsync(StateHasChanged);
            }
        }
        catch
        {
            // A failed or cancelled stream leaves the button ready for another try, and the
            // failure goes on to the caller.
            _downloading = false;
            _downloadPercentageComplete = 0;
            await InvokeAsync(StateHasChanged);
            throw;
        }

        // Slots that never received a chunk are null and count as zero length, so missing chunks
        // shrink the file instead of failing.
        var combinedSize = chunks.Sum(chunk => chunk?.Length ?? 0);
        var combinedArray = new byte[combinedSize];
        var offset = 0;
        foreach (var chunk in chunks)
        {
            // Null slots are skipped so the remaining chunks stay in chunk-number order with no
            // gaps.
            if (chunk == null) continue;

            Buffer.BlockCopy(chunk, 0, combinedArray, offset, chunk.Length);
            offset += chunk.Length;
        }

        // The stream reference is disposed when the method returns, after the JavaScript save call
        // has been awaited.
        using var streamRef = new DotNetStreamReference(new MemoryStream(combinedArray));
        await JS.InvokeVoidAsync("interview_gpt.saveAsFile", GetFileName(FileNamePrefix, FileNameSuffix), streamRef,
            false);

        _downloadPercentageComplete = 100;
        _downloading = false;
        _downloadPercentageComplete = 0;
        await FinishedDownload.InvokeAsync();
    }

    /// <summary>
    ///     <para>
    ///         This method downloads the word document. It builds an array out of the total number item chunks which
    ///         are arrays of bytes called chunks. Then, it uses websockets to retrieve the chunks from the backend.
    ///         The websockets returns the chunks and begins the process to download the word document.
    ///     </para>
    /// </summary>
    private async Task DownloadWordDocx()
    {
        _downloading = true;
        var chunks = new byte[20][];
        try
        {
            await foreach (var chunk in HubConnection!.StreamAsync<DownloadChunk>(MethodName, Request, _cts.Token))
            {
                // Every chunk overwrites slot zero, so only the last chunk received ends up in the
                // document.
                chunks[0] = chunk.Data;
                // Progress is the running sum of the chunk numbers the server sends.
                _downloadPercentageComplete += chunk.ChunkNumber;
                await InvokeAsync(StateHasChanged);
            }
        }
        catch
        {
            // A failed or cancelled stream leaves the button ready for another try, and the
            // failure goes on to the caller.
            _downloading = false;
            _downloadPercentageComplete = 0;
            await InvokeAsync(StateHasChanged);
            throw;
        }

        var combinedSize = chunks.Sum(chunk => chunk?.Length ?? 0);
        var combinedArray = new byte[combinedSize];
        var offset = 0;
        foreach (var chunk in chunks)
        {
            if (chunk == null) continue;

            Buffer.BlockCopy(chunk, 0, combinedArray, offset, chunk.Length);
            offset += chunk.Length;
        }

        using var streamRef = new DotNetStreamReference(new MemoryStream(combinedArray));
        await JS.InvokeVoidAsync("interview_gpt.saveAsFile", $"{FileNamePrefix}_{FileNameSuffix}.docx", streamRef,
            true);

        _downloadPercentageComplete = 100;
        _downloading = false;
        _downloadPercentageComplete = 0;
        await FinishedDownload.InvokeAsync();
    }

    /// <summary>
    ///     Handles downloading depending on what method was named.
    /// </summary>
    public async Task HandleAsync(DownloadEvent e)
    {
	    // Only the "DownloadProjectSessions" method takes the chunked CSV path; every other method
	    // name is treated as a Word document download.
	    if (MethodName == "DownloadProjectSessions")
        {
            await Download();
        }
        else
        {
            await DownloadWordDocx();
        }
    }

    /// <summary>
    ///     Handles downloading depending on what method was named.
    /// </summary>
    private async Task CallDownload()
    {
	    if (MethodName == "DownloadProjectSessions")
        {
            await Download();
        }
        else
        {
            await DownloadWordDocx();
        }
    }

    /// <summary>
    ///     Overrides the Dispose method to unsubscribe to events.
    /// </summary>
    public new void Dispose()
    {
        // Unsubscribing before base disposal stops aggregated download events from reaching a
        // disposed component.
        EventAggregator.Unsubscribe(this);
        // Stops a download still streaming, so it no longer updates this component.
        _cts.Cancel();
        _cts.Dispose();
        base.Dispose();
    }

    /// <summary>
    ///     <para>
    ///         Calculates the number of groups and the size of each group, using a chunk size of 1000.
    ///         Can be used to determine the number of database requests of a certain size.
    ///     </para>
    /// </summary>
    private static (int numberOfGroups, int groupSize) CalculateGroupsAndSize(int total)
    {
        const int size = 1000;

        // Always adds one group, so 1000 gives 2 groups and 0 gives 1.
        return (total / size + 1, size);
    }

    /// <summary>
    ///     Builds the csv file name from the prefix and the entity id
    /// </summary>
    private static string GetFileName(string fileNamePrefix, string entityId)
    {
        return $"{fileNamePrefix}_{entityId}.csv";
    }
}
