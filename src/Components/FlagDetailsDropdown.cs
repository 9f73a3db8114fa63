/*
 * Shows a flag-details panel for one message while the parent's IsVisible is true. The panel
 * offers a radio group built from Model.FlagInfo.Reasons, a free-text area, and close and submit
 * buttons. Submitting sends the chosen reason and details through IFlaggedMessageClient. On
 * success it appends a flag view model to the model's own flag list, shows a thanks alert and asks
 * the parent to hide the panel through IsVisibleChanged. The component never sets IsVisible
 * itself. Every CSS hook class is derived from FlaggedMessageSelectors and the message id, so each
 * message's controls carry distinct classes.
 */
#nullable enable
using System.ComponentModel;
using System.Linq.Expressions;
using AntDesign;
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Shared;
using Shared.API;
using Shared.Extensions;
using Shared.Extensions.Selectors;
using Shared.Utilities;
using Shared.ViewModels.Message;
using SharedFrontend.Clients;
using SharedFrontend.InternalAPI;
using Icon = AntDesign.Icon;

namespace SharedFrontend.Components;

/// <summary>
/// A component that displays the categories that a user can flag a message as along with a submit button in dropdown form
/// </summary>
public class FlagDetailsDropdown : BaseComponent
{
    [Inject]
    private IFlaggedMessageClient FlagClient { get; set; } = null!;
    
    [Inject]
    private IConfiguration Configuration { get; set; } = null!;

    /// <summary>
    /// Bound two-way to the radio group; it starts empty and is not reset after closing or
    /// submitting, so a reopened panel keeps the last choice.
    /// </summary>
    private string _activeReason = "";
    /// <summary>
    /// Bound to the text area and, like the reason, kept across closes and submits.
    /// </summary>
    private string _reasonDetails = "";
    
    /// <summary>
    /// Once set, nothing here clears it, so the thanks alert stays in the tree on later renders,
    /// even after the panel is hidden.
    /// </summary>
    private bool _thanksVisible;

    /// <summary>
    /// If true, the dropdown is visible
    /// </summary>
    [Parameter]
    public bool IsVisible { get; set; }
    
    [Parameter]
    public EventCallback<bool> IsVisibleChanged { get; set; }
    
    /// <summary>
    /// The message model this component is representing
    /// </summary>
    [Parameter]
    public MessageV2ViewModel Model { get; set; } = null!;
    
    [Parameter]
    public string? AdditionalClasses { get; set; }
    
    /// <summary>
    /// True while a flag request is in flight; it disables the close button and puts the submit
    /// button into its loading state.
    /// </summary>
    private bool _isLoading;

    private bool IsReasonInvalid()
    {
        return string.IsNullOrWhiteSpace(_reasonDetails) || string.IsNullOrWhiteSpace(_activeReason);
    }
    
    
    /// <summary>
    /// This is the model's own list, not a copy, so adding to it in TrySubmitFlag changes the
    /// parent's message model too.
    /// </summary>
    private List<FlaggedMessageViewModel> Flags => Model.FlagInfo.Flags;

    private List<string> Reasons => Model.FlagInfo.Reasons;

    private bool HasRelevantFlag => Flags.Any();

    /// <summary>
    /// Submits whatever reason and details are currently selected and typed. For example, with
    /// reason "Spam" and empty details, the request carries the reason and an empty details value
    /// passed through NullIfEmpty.
    /// </summary>
    private async Task HandleSubmitReason()
    {
        _isLoading = true;
        var result = await TrySubmitFlag(_activeReason, _reasonDetails);
        // The loading flag is reset before the result is checked, so the buttons come back after
        // both success and failure.
        _isLoading = false;
        
        if (!result)
            return;
        
        // The thanks alert is turned on before closing because it renders outside the IsVisible
        // block and must survive the panel being hidden.
        OpenThanksComponent();
        await CloseDetailsComponent();
    }
    
    private async Task OnCancelReason()
    {
        await CloseDetailsComponent();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Rendered first and independently of IsVisible, so it sits above the panel while the
        // panel is open and remains after the panel closes.
        if (_thanksVisible)
        {
            __builder.OpenComponent<Alert>(0);
            __builder.AddAttribute(1, "Message", "Thanks for your feedback!");
            __builder.AddAttribute(2, "Type", "success");
            __builder.AddAttribute(3, "ShowIcon", true);
            __builder.AddAttribute(4, "Closable", true);
            __builder.AddAttribute(5, "class", FlaggedMessageSelectors.FlagMessageDetailsThanks(Model.MessageV2Id).ToClassName());
            __builder.CloseComponent();
        }

        // This is the reason selection dropdown
        if (IsVisible)
        {
            __builder.OpenElement(6, "div"); // Open Dropdown
            // The selector class comes first, then the layout classes, then AdditionalClasses; a
            // null AdditionalClasses concatenates as nothing.
            __builder.AddAttribute(7, "class", FlaggedMessageSelectors.FlagMessageDetailsMenu(Model.MessageV2Id).ToClassName() + " \n                    flex-vertical cr-border-secondary border cr-bg-fill-quaternary rounded p-2 block " + AdditionalClasses);
            __builder.OpenElement(8, "div"); // Open Dropdown Top Bar
            __builder.AddAttribute(9, "class", "flex justify-between");
            __builder.AddMarkupContent(10, "<h3 class=\"ml-1\">Tell us more:</h3>\n            ");
            __builder.OpenComponent<Tooltip>(11);
            __builder.AddAttribute(12, "Title", "Close");
            // AntDesign's Unbound fragment hands over a ForwardRef that the button passes back as
            // RefBack, so the tooltip attaches to the button without a wrapper element.
            __builder.AddAttribute(13, "Unbound", (RenderFragment<ForwardRef>)((tooltipContext) => 
                delegate(RenderTreeBuilder __builder2)
                {
                    __builder2.OpenComponent<Button>(14);
                    __builder2.AddAttribute(15, "RefBack", tooltipContext);
                    __builder2.AddAttribute(16, "type", "text");
                    __builder2.AddAttribute(17, "Size", "small");
                    // Closing is blocked while a submit is running, so the panel cannot be hidden
                    // halfway through the request.
                    __builder2.AddAttribute(18, "Disabled", _isLoading);
                    __builder2.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDetailsComponent));
                    __builder2.AddAttribute(20, "class", FlaggedMessageSelectors.FlagMessageDetailsCloseButton(Model.MessageV2Id).ToClassName());
                    __builder2.AddAttribute(21, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Icon>(22);
                        __builder3.AddAttribute(23, "Package", "far");
                        __builder3.AddAttribute(24, "Name", "circle-xmark");
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }));
            __builder.CloseComponent();
            __builder.CloseElement(); // Close Dropdown Top Bar
            __builder.AddMarkupContent(25, "\n        ");
            __builder.OpenElement(26, "div");  // Open Reason Button Container
            __builder.AddAttribute(27, "class", "flex items-center");
            __builder.OpenComponent<AntDesign.RadioGroup<string>>(28);
            __builder.AddAttribute(29, "ButtonStyle", AntDesign.RadioButtonStyle.Outline);
            __builder.AddAttribute(30, "Size", "small");
            __builder.AddAttribute(31, "Value", _activeReason);
            // The ValueChanged callback writes the picked radio value into _activeReason, and
            // ValueExpression names that same field for the form binding.
            __builder.AddAttribute(32, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _activeReason = __value, _activeReason)));
            __builder.AddAttribute(33, "ValueExpression", (Expression<Func<string>>)(() => _activeReason));
            __builder.AddAttribute(34, "ChildContent", (RenderFragment)((__builder4) => {
                __builder4.OpenElement(35, "div");
                __builder4.AddAttribute(36, "class", "flex justify-start flex-wrap");
                // One radio button per reason string, with the string used both as the value and
                // the label; an empty Reasons list renders an empty group.
                foreach (var reason in Reasons)
                {
                    __builder4.OpenElement(37, "div");
                    __builder4.AddAttribute(38, "class", "mr-1 ml-2 mt-1");
                    __builder4.OpenComponent<AntDesign.Radio<string>>(39);
                    __builder4.AddAttribute(40, "RadioButton", true);
                    __builder4.AddAttribute(41, "Value", reason);
                    // The class combines the reason and the message id, so each radio is distinct
                    // across both reasons and messages.
                    __builder4.AddAttribute(42, "class", FlaggedMessageSelectors.FlagMessageReason(reason, Model.MessageV2Id).ToClassName());
                    __builder4.AddAttribute(43, "ChildContent", (RenderFragment)((__builder5) => {
                        __builder5.OpenElement(44, "small");
                        __builder5.AddContent(45, reason);
                        __builder5.CloseElement();
                    }));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                }
                __builder4.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement(); // Close Reason Button Container
            __builder.AddMarkupContent(46, "\n        ");
            __builder.OpenElement(47, "div");
            __builder.AddAttribute(48, "class", FlaggedMessageSelectors.FlagMessageDetailsTextArea(Model.MessageV2Id).ToClassName() + " mt-4 mr-1 ml-2 mb-1");
            __builder.OpenComponent<TextArea>(49);
            __builder.AddAttribute(50, "Placeholder", "(Optional) Anything else you'd like to share?");
            __builder.AddAttribute(51, "Rows", 1U);
            __builder.AddAttribute(52, "MaxRows", 12U);
            // Updates _reasonDetails on every keystroke instead of on blur, so Submit always sees
            // the latest text.
            __builder.AddAttribute(53, "BindOnInput", true);
            __builder.AddAttribute(54, "AutoFocus", true);
            __builder.AddAttribute(55, "AutoSize", true);
            // The character limit is read from configuration through GetMaxMessageCharacterLimit.
            __builder.AddAttribute(56, "MaxLength", Configuration.GetMaxMessageCharacterLimit());
            __builder.AddAttribute(57, "Value", _reasonDetails);
            __builder.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => _reasonDetails = __value));
            __builder.AddAttribute(59, "ValueExpression", (Expression<Func<string>>)(() => _reasonDetails));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(60, "\n        ");
            __builder.OpenElement(61, "div");
            __builder.AddAttribute(62, "class", "mr-1 mt-4 flex justify-end");
            __builder.OpenComponent<Tooltip>(63);
            __builder.AddAttribute(64, "Title", "Submit flag details");
            __builder.AddAttribute(65, "Unbound", (RenderFragment<ForwardRef>)((tooltipContext) => 
                delegate(RenderTreeBuilder __builder2)
                {
                    __builder2.OpenComponent<Button>(66);
                    __builder2.AddAttribute(67, "RefBack", tooltipContext);
                    __builder2.AddAttribute(68, "Type", "default");
                    __builder2.AddAttribute(69, "Size", "default");
                    __builder2.AddAttribute(70, "Loading", _isLoading);
                    // The mouse event is discarded; the click only starts HandleSubmitReason.
                    __builder2.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleSubmitReason()));
                    __builder2.AddAttribute(72, "class", FlaggedMessageSelectors.FlagMessageDetailsSubmitButton(Model.MessageV2Id).ToClassName());
                    __builder2.AddAttribute(73, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(74, "\n                        Submit\n                    ");
                    }));
                    __builder2.CloseComponent();
                }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement(); // Close Dropdown
        }
    }
    
    private async Task<bool> TrySubmitFlag(string reason, string details)
    {
        var request = GetFlaggedMessageRequest(reason, details);
        // Flags this component's message by its id.
        var result = await CallAPI(() => FlagClient.Flag(Model.MessageV2Id, request), showErrorMessage: true);
        
        if (result.Success)
        {
            // Adds a view model that FlagUtilities builds from the model and the sent request, so
            // the local flag list reflects the new flag without refetching it.
            Flags.Add(FlagUtilities.GenerateDummyViewModel(Model, request));
        }

        return result.Success;
    }

    private FlaggedMessageRequest GetFlaggedMessageRequest(string reason, string details)
    {
        // Both the reason and the details go through NullIfEmpty before they are sent.
        return new FlaggedMessageRequest
        {
            Reason = reason.NullIfEmpty(),
            ReasonDetails = details.NullIfEmpty(),
        };
    }

    private async Task CloseDetailsComponent()
    {
        // This only notifies the parent; the panel hides once the parent passes IsVisible back as
        // false.
        await IsVisibleChanged.InvokeAsync(false);
    }
    
    private void OpenThanksComponent()
    {
        _thanksVisible = true;
    }
}
