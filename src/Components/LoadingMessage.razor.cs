/*
 * Placeholder shown while a reply streams in; after each render it scrolls the cursor into view
 * once partial text exists, and the whole loading message before that.
 */
using Microsoft.AspNetCore.Components;
using SharedFrontend.Extensions;

namespace SharedFrontend.Components;

public partial class LoadingMessage: BaseComponent
{
    private const string CursorSelector = ".loading-message-cursor";
  
    [Parameter]
    [EditorRequired]
    public string PartialText { get; set; } = string.Empty;
    
    [Parameter]
    [EditorRequired]
    public required bool HasError { get; set; }

    [Parameter]
    [EditorRequired]
    public required bool NeedsRegeneration { get; set; }
    
    [Parameter]
    public bool IsResearcher { get; set; }

    private bool HasText => string.IsNullOrWhiteSpace(PartialText) == false;
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs on every render, not just the first, so the view keeps following the text as it
        // grows.
        await JS.ScrollElementIntoView(HasText ? CursorSelector : ".loading-message", true);
    }
}
