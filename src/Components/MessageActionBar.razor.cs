using Microsoft.AspNetCore.Components;
using Shared.Utilities;
using Shared.API;
using Shared.ViewModels.Message;
using SharedFrontend.Clients;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Components;

public partial class MessageActionBar: BaseComponent
{
    private bool _drawerIsVisible;
    private bool _flagging;

    [Inject]
    private IFlaggedMessageClient FlaggedMessageClient { get; set; } = default!;
    
    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    [EditorRequired]
    public MessageV2ViewModel Model { get; set; } = default!;

    [Parameter]
    public string AdditionalClasses { get; set; } = default!;
    
    private List<FlaggedMessageViewModel> Flags => Model.FlagInfo.Flags;
    private bool HasRelevantFlag => Flags.Any();
    private List<string> Reasons => Model.FlagInfo.Reasons;

    /// <summary>
    /// Solid thumb once the message is flagged, light thumb otherwise.
    /// </summary>
    private string ThumbStatus => HasRelevantFlag ? "fas" : "fal";
    private string HoverMessage => HasRelevantFlag ? "You Have Reported this Message" : "Report this Message";

    
    /// <summary>
    /// Flagging happens at most once; later clicks, also those while the request is under way, do
    /// nothing. On success a local flag is added so the icon and tooltip update without a reload,
    /// and the details dropdown opens.
    /// </summary>
    private async void HandleFlagClicked()
    {
        if (HasRelevantFlag == false && !_flagging)
        {
            _flagging = true;
            var request = FlagUtilities.GenerateRequest(Model, null, null);
            var flagMessageResponse = await CallAPI(()=> FlaggedMessageClient.Flag(Model.MessageV2Id, request));
            _flagging = false;

            if (flagMessageResponse.Success)
            {
                Flags.Add(FlagUtilities.GenerateDummyViewModel(Model, request));
                ShowDetails();
                await InvokeAsync(StateHasChanged);
            }
        }
    }
    
    private void ShowDetails()
    {
        _drawerIsVisible = true;
    }
}
