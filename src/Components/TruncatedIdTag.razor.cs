/*
 * Shows an ID as a copyable tag that displays at most its first ten characters but copies the full
 * value. All other parameters pass straight through to CopyableTag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SharedFrontend.Components;

public class TruncatedIdTag : BaseComponent
{
    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string Label { get; set; }

    [Parameter]
    public string TooltipText { get; set; }

    [Parameter]
    public bool Closable { get; set; }
    
    [Parameter]
    public EventCallback OnClose { get; set; }

    [Parameter]
    public string AdditionalClasses { get; set; }
    
    [Parameter]
    public AntDesign.Placement TooltipPlacement { get; set; }

    [Parameter]
    public string TextClasses { get; set; }

    [Parameter]
    public bool ShowCopyIcon { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CopyableTag>(0);
        // The full Id is what gets copied, not the shortened display text.
        builder.AddAttribute(1, "Text", Id);
        builder.AddAttribute(2, "DisplayText", GetDisplayText());
        builder.AddAttribute(3, "TooltipPlacement", TooltipPlacement);
        builder.AddAttribute(4, "Label", Label);
        builder.AddAttribute(5, "ShowCopyIcon", ShowCopyIcon);
        builder.AddAttribute(6, "Closable", Closable);
        builder.AddAttribute(7, "OnClose", EventCallback.Factory.Create(this, OnClose));
        builder.AddAttribute(8, "AdditionalClasses", AdditionalClasses);
        builder.AddAttribute(9, "TextClasses", TextClasses);
        builder.CloseComponent();
    }

    /// <summary>
    /// Id must not be null, because its Length is read. For example, "abcdefghijkl" displays as
    /// "abcdefghij", and an ID of ten or fewer characters is shown whole.
    /// </summary>
    private string GetDisplayText()
    {
        if (Id.Length < 10)
        {
            return Id;
        }

        return Id[..10];
    }
}
