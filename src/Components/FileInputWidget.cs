/*
 * Stretches a transparent InputFile over a container so that clicking or dropping anywhere on it
 * picks a file. The chosen file, or one passed in through File at initialization, is summarized by
 * name and size above the child content, unless an error message is shown instead. A selection
 * goes through HandleFileSelected to OnUpload, and a failure there is logged and turned into an
 * error message. Parents reach the native input through the public InputFile field.
 */
#nullable enable
using BlazorComponentUtilities;
using Humanizer.Bytes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Shared.Extensions;

namespace SharedFrontend.Components;

public class FileInputWidget : ComponentBase
{
    /// <summary>
    /// The reference capture sets this during rendering, so it is null until the first render;
    /// FileUploadWidget reads its Element to preview the chosen image.
    /// </summary>
    public InputFile InputFile = null!;

    /// <summary>
    /// The file summarized in the UI. It is seeded from File once and replaced on every selection,
    /// with null when the selection is empty.
    /// </summary>
    private IBrowserFile? _file;

    [Inject]
    private ILogger<FileInputWidget> Logger { get; set; } = null!;

    /// <summary>
    /// Fires when the user has successfully uploaded a file
    /// </summary>
    [Parameter] 
    public EventCallback<IBrowserFile?> OnUpload { get; set; }
    
    [Parameter]
    public string? ErrorMessage { get; set; }
    
    [Parameter]
    public bool DisplayAsDropZone { get; set; } = true;
    
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    
    /// <summary>
    /// This file will be displayed, even if the user hasn't selected a file (i.e., it was passed in to the widget from a parent)
    /// </summary>
    [Parameter]
    public IBrowserFile? File { get; set; }
    
    [Parameter] public string? Accept { get; set; }
    
    [Parameter] public bool Disabled { get; set; }
    
    private bool HasErrorMessage => !string.IsNullOrWhiteSpace(ErrorMessage);
    
    /// <summary>
    /// A drop zone gets a dashed border and vertical padding; otherwise only the rounded, relative,
    /// pointer base remains.
    /// </summary>
    private string OuterContainerClasses => 
        new CssBuilder("rounded relative cursor-pointer")
            .AddClass("border-dashed border cr-border py-8", DisplayAsDropZone)
            .Build();
    
    private string ContentWrapperClasses => new CssBuilder().AddClass("p-4", DisplayAsDropZone).Build();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<CenteredContent>(0);
        __builder.AddAttribute(1, "AdditionalClasses", OuterContainerClasses);
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<InputFile>(3);
            __builder2.AddAttribute(4, "disabled", Disabled);
            // Zero opacity and absolute full size keep the native input invisible but covering the
            // container, so it receives clicks and drops; the cursor reflects Disabled.
            __builder2.AddAttribute(5, "class", "absolute w-full h-full opacity-0 " + (Disabled ? "cursor-not-allowed" : "cursor-pointer") + " " + ".input-file".ToClassName());
            __builder2.AddAttribute(6, "accept", Accept);
            __builder2.AddAttribute(7, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleFileSelected));
            __builder2.AddComponentReferenceCapture(8, __value => InputFile = (InputFile)__value);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(9, "\n    ");
            __builder2.OpenElement(10, "div");
            __builder2.AddAttribute(11, "class", ContentWrapperClasses);
            // An error message wins over the file summary, and the child content renders in both
            // cases.
            if (HasErrorMessage)
            {
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "mb-2 cr-text-danger-active");
                __builder2.AddContent(14, ErrorMessage);
                __builder2.CloseElement();
            }
            else if (_file is not null)
            {
                __builder2.OpenElement(15, "div");
                __builder2.AddAttribute(16, "class", "mb-2");
                __builder2.AddMarkupContent(17, "\n                uploaded ");
                __builder2.OpenElement(18, "span");
                __builder2.AddAttribute(19, "class", "font-bold");
                __builder2.AddContent(20, _file.Name);
                __builder2.CloseElement();
                __builder2.AddContent(21, " ");
                __builder2.OpenElement(22, "span");
                // Humanizer prints the size in its largest whole unit, rounded by the "0" format,
                // so 2048 bytes shows as "2 KB".
                __builder2.AddContent(23, ByteSize.FromBytes(_file.Size).ToString("0"));
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.AddContent(24, ChildContent);
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // File is read only here, so a later change to that parameter does not replace the
        // displayed file.
        _file = File;
    }

    /// <summary>
    /// Handles the event when the file input control has a file selected.
    /// </summary>
    /// <remarks>This means that it's best to preview the image and prepare it for upload here, once it's easily available.</remarks>
    /// <param name="e">The InputFileChangeEventArgs associated with the file selection event.</param>
    private async Task HandleFileSelected(InputFileChangeEventArgs e)
    {
        // The input also carries the disabled attribute; this guard ignores any change event that
        // still arrives.
        if (Disabled)
            return;
        
        try
        {
            // GetMultipleFiles throws when more files arrive than its default limit allows, and
            // that lands in the catch below; an empty selection gives null.
            _file = e.GetMultipleFiles().FirstOrDefault();
            await OnUpload.InvokeAsync(_file);
            // The error is cleared only after the parent's handler finishes, so an exception from
            // OnUpload sets the error text instead.
            ErrorMessage = null;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error uploading file");
            ErrorMessage = "There was an error trying to upload the file.";
        }
    }
}
