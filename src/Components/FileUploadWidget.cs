/*
 * Turns a FileInputWidget into an image uploader bound to an engage file id. A selected file is
 * uploaded through IFileClient, a preview is drawn into the captured img through JS, and the new
 * EngageFileId is reported through EngageFileIdChanged so that a parent can bind it. When an id is
 * already bound, GetInitialImageSrcAsync asks the client for a display URL to show. HasFile
 * switches between the drag-and-drop prompt and the preview.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Shared;
using Shared.API.File;
using Shared.ViewModels;
using SharedFrontend.Clients;
using SharedFrontend.Extensions;

namespace SharedFrontend.Components;

public class FileUploadWidget : BaseComponent
{
    /// <summary>
    /// Picks the wording of the preview's alt text; it is set to false after each successful
    /// upload.
    /// </summary>
    private bool _isInternalFileInitialFile;
    /// <summary>
    /// The view model from the last successful upload. It makes HasFile true even before the parent
    /// passes the new id back.
    /// </summary>
    private EngageFileViewModel? _internalFile;
    private FileInputWidget? _fileInputWidget;
    private ElementReference _previewImageElement;

    [Parameter]
    public string Accept { get; set; } = "";

    /// <summary>
    /// The Id of the connected engage file, exposed for binding
    /// </summary>
    [Parameter] 
    public string? EngageFileId { get; set; }
    
    [Parameter]
    public EventCallback<string?> EngageFileIdChanged { get; set; }
    
    /// <summary>
    /// If specified, files uploaded that are greater than this number of bytes will return an error
    /// </summary>
    [Parameter]
    public long? MaxBytesAllowedPerFile { get; set; }
    
    [Parameter]
    public bool Disabled { get; set; }

    [Inject]
    private IFileClient FileClient { get; set; } = null!;
    
    /// <summary>
    /// Either a bound id or a completed upload makes this true, which hides the prompt, shows the
    /// preview and turns off drop-zone styling.
    /// </summary>
    private bool HasFile => EngageFileId is not null || _internalFile is not null;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<FileInputWidget>(0);
        __builder.AddAttribute(1, "OnUpload", EventCallback.Factory.Create<IBrowserFile?>(this, UploadFileAsync));
        __builder.AddAttribute(2, "Accept", Accept);
        __builder.AddAttribute(3, "DisplayAsDropZone", !HasFile);
        __builder.AddAttribute(4, "Disabled", Disabled);
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", GlobalHelpers.HiddenWhen(HasFile));
            __builder2.AddMarkupContent(8, "\n        Drag & drop or ");
            __builder2.AddMarkupContent(9, "<span class=\"cr-text-primary\">browse</span> to upload an image\n    ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\n    ");
            __builder2.OpenElement(11, "div");
            __builder2.AddAttribute(12, "class", GlobalHelpers.HiddenWhen(!HasFile));
            __builder2.OpenComponent<AsyncComponentWrapper<string>>(13);
            // The img source is the string this loader returns, which is empty when no id is bound
            // or the display call fails.
            __builder2.AddAttribute(14, "GetAsync", (Func<Task<string>>)GetInitialImageSrcAsync);
            __builder2.AddAttribute(16, "ChildContent", (RenderFragment<string>)((context) => (__builder3) =>
            {
                __builder3.OpenElement(17, "img");
                __builder3.AddAttribute(18, "class", "max-h-[500px] max-w-full");
                __builder3.AddAttribute(19, "src", context);
                __builder3.AddAttribute(20, "alt", "A preview of " + (_isInternalFileInitialFile ? "your" : "the uploaded") + " image");
                // Captured so that the JS preview can target this img after an upload.
                __builder3.AddElementReferenceCapture(21, __value => _previewImageElement = __value);
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.AddComponentReferenceCapture(22, __value => _fileInputWidget = (FileInputWidget)__value);
        __builder.CloseComponent();
    }

    private async Task UploadFileAsync(IBrowserFile? file)
    {
        // The widget passes null when the selection was empty, as when the file dialog is
        // cancelled: there is nothing to upload then.
        if (file is null)
            return;
        // Sends the single file as a one-element array and passes the optional byte limit through
        // to the upload settings.
        var response = await CallAPI(() => FileClient.Upload(new[] { file }, new FileUploadSettings
            {
                MaxBytesAllowedPerFile = MaxBytesAllowedPerFile
            }),
            showErrorMessage: true
        );

        // On failure no state changes and no new id is reported.
        if (!response.Success)
            return;
        
        _internalFile = response.Response.Files.First();
        // Both element references come from render captures, so this relies on the widget and the
        // preview img having rendered already.
        await JS.PreviewImage(_fileInputWidget!.InputFile.Element!.Value, _previewImageElement);
        _isInternalFileInitialFile = false;
        
        // Raised last, after the internal file is stored, so a re-render that the parent triggers
        // already sees HasFile as true.
        await EngageFileIdChanged.InvokeAsync(_internalFile.EngageFileId);
    }

    private async Task<string> GetInitialImageSrcAsync()
    {
        if (EngageFileId is null)
            return string.Empty;
        var response = await CallAPI(async () => await FileClient.Display(EngageFileId), showErrorMessage: true);

        // A null or failed response gives an empty source instead of an exception.
        return response?.Success == true ? response.Response.Url : string.Empty;
    }
}
