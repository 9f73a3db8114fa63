/*
 * Component base class adding a Body fragment parameter for layout content.
 */
using Microsoft.AspNetCore.Components;

namespace SharedFrontend.Components;

public class BaseLayoutComponent : BaseComponent
{
    [Parameter]
    public RenderFragment Body { get; set; } = default!;
}
