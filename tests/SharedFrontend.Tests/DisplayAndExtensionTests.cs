/*
 * Renders the small display components and exercises the extension helpers on NavigationManager,
 * ILocalStorageService, IEventAggregator, IConfiguration and IJSRuntime under bUnit. Display
 * checks compare class lists, attributes and fixed texts. The JS test records each interop call,
 * then matches every called identifier against a function in the library script. It finds that
 * script by walking up from the test output folder to the solution root.
 */
using System.Text.RegularExpressions;
using AntDesign;
using Blazored.LocalStorage;
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.ViewModels;
using SharedFrontend.Components;
using SharedFrontend.Enums;
using SharedFrontend.Events;
using SharedFrontend.Extensions;
using static SharedFrontend.Extensions.JSRuntimeExtensions;
using Icon = SharedFrontend.Components.Icon;

namespace SharedFrontend.Tests;

public class DisplayAndExtensionTests : LibraryContext
{
    [Fact]
    public void Display_pieces_render_their_content()
    {
        // Spin and FixedWidth add fa-spin and fa-fw, and the package defaults to far. The expected
        // class list has no class for the beat animation.
        var icon = Render<Icon>(p => p.Add(c => c.Name, "user").Add(c => c.FixedWidth, true).Add(c => c.Spin, true).Add(c => c.Animation, "beat"));
        // Package replaces the default far, and Size adds fa-lg ahead of the icon-name class.
        var sized = Render<Icon>(p => p.Add(c => c.Name, "copy").Add(c => c.Package, "fas").Add(c => c.Size, "lg"));
        var drawable = Render<Drawable>(p => p.Add(c => c.Source, "img/a.svg").Add(c => c.AltText, "A"));
        var logo = Render<EngageLogo>(p => p.Add(c => c.UseStandalone, true));
        var external = Render<ExternalLogo>(p => p.Add(c => c.Customization, new UiCustomization { LogoUrl = "https://logo.test/l.png", LogoStyles = "height:20px" }));
        var centered = Render<CenteredContent>(p => p.AddChildContent("<b>middle</b>"));
        // An error card that also needs regeneration is expected to show both messages. The
        // clarification variant picks its border colour.
        var card = Render<FullWidthMessageCard>(p => p.Add(c => c.HasError, true).Add(c => c.NeedsRegeneration, true).Add(c => c.Variant, MessageVariant.RequestForClarification));
        var text = Render<MessageTextElement>(p => p.Add(c => c.Variant, MessageVariant.RequestForClarification).AddChildContent("Hello"));
        var typing = Render<TypingIndicator>();
        var connect = Render<ConnectLogo>();

        Assert.Equal("far fa-user fa-fw fa-spin", icon.Find("i").ClassName);
        Assert.Equal("fas fa-lg fa-copy", sized.Find("i").ClassName);
        Assert.Equal(("img/a.svg", "A"), (drawable.Find("img").GetAttribute("src"), drawable.Find("img").GetAttribute("alt")));
        Assert.EndsWith("engage_standalone.svg", logo.Find("img").GetAttribute("src"));
        Assert.Equal(("https://logo.test/l.png", "height:20px"), (external.Find("img").GetAttribute("src"), external.Find("div").GetAttribute("style")));
        Assert.Equal("middle", centered.Find(".justify-center b").TextContent);
        Assert.Contains("Hmm something went wrong", card.Markup);
        Assert.Contains("Hmm... trying again.", card.Markup);
        // RequestForClarification gives the info border on the card and the secondary text colour
        // in the message text.
        Assert.Contains("cr-border-info-border", card.Find("div").ClassName);
        Assert.Contains("cr-text-secondary", text.Find("span").ClassName);
        // The typing indicator is expected to draw three dots.
        Assert.Equal(3, typing.FindAll(".fa-circle").Count);
        Assert.Equal(2, connect.FindAll("img[alt='Connect Logo']").Count);
    }

    [Fact]
    public void Navigation_goes_to_the_session_page_with_route_parameters_removed()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();

        navigation.NavigateToSessionPage("p1", "s1");
        Assert.Equal("http://localhost/project/p1/session/s1", navigation.Uri);

        navigation.NavigateToRouteConstant("/projects/{projectId}");
        // The {projectId} placeholder is dropped entirely and the slash before it stays:
        // /projects/{projectId} becomes /projects/.
        Assert.Equal("http://localhost/projects/", navigation.Uri);
    }

    [Fact]
    public async Task Local_storage_gives_the_default_only_for_an_absent_key()
    {
        var storage = Services.GetRequiredService<ILocalStorageService>();

        // Before any interop setup the key is expected to count as absent, so the default 7 comes
        // back.
        Assert.Equal(7, await storage.GetItemOrDefaultAsync("count", 7));

        // Once hasOwnProperty answers true and getItem returns the text 3 for count, the stored
        // value 3 wins over the default.
        JSInterop.Setup<bool>("localStorage.hasOwnProperty", _ => true).SetResult(true);
        JSInterop.Setup<string>("localStorage.getItem", i => (string)i.Arguments[0]! == "count").SetResult("3");
        Assert.Equal(3, await storage.GetItemOrDefaultAsync("count", 7));
    }

    private class AppStateListener : IHandle<UpdateAppStateEvent>
    {
        public int Updates { get; private set; }
        public Task HandleAsync(UpdateAppStateEvent message) { Updates++; return Task.CompletedTask; }
    }

    [Fact]
    public async Task Notification_hub_address_and_app_state_extensions()
    {
        var notifications = RenderNotifications();
        var listener = new AppStateListener();
        var aggregator = Services.GetRequiredService<IEventAggregator>();
        aggregator.Subscribe(listener);

        // Display runs on the renderer's dispatcher and is awaited only after the app-state update
        // has been published. The key it returns is expected to be the one passed in.
        var displayed = notifications.InvokeAsync(() => Services.GetRequiredService<NotificationService>().Display("Saved the project", duration: 0.5, key: "save"));
        await aggregator.UpdateAppState();

        notifications.WaitForAssertion(() => Assert.Contains("Saved the project", notifications.Markup));
        Assert.Equal("save", await displayed);
        Assert.Equal("http://api.test/hub", Services.GetRequiredService<IConfiguration>().GetHubConnection());
        Assert.Equal(1, listener.Updates);
    }

    [Fact]
    public async Task JS_wrappers_reach_functions_the_library_script_defines()
    {
        var js = JSInterop.JSRuntime;
        // Only checkPermission gets a result. The string denied is expected to map to
        // PermissionStatus.Denied.
        JSInterop.Setup<string?>("interview_gpt.checkPermission", _ => true).SetResult("denied");

        await js.ScrollElementIntoView("#a");
        await js.IdentifyUserForHotjarAsync("u1");
        await js.IdentifyUserForClarityAsync("u1");
        await js.ScrollToTopOfScrollingContainer();
        await js.SetDarkModeOnBodyElement(true);
        await js.ChangeBrowserUrl("/x");
        // Default arguments are enough here, because only the identifiers of the calls are
        // checked.
        await js.PreviewImage(default, default);
        var permission = await js.GetPermissionStatusAsync(PermissionConstants.Microphone);
        await js.GoBackToPreviousPage();

        var script = File.ReadAllText(Path.Combine(RepositoryRoot(), "src", "wwwroot", "scripts", "interviewgpt.js"));
        var invoked = JSInterop.Invocations.Select(i => i.Identifier).ToList();
        // Nine wrapper calls above, so nine interop calls are expected, one each.
        Assert.Equal(9, invoked.Count);
        Assert.All(invoked, identifier =>
        {
            Assert.StartsWith("interview_gpt.", identifier);
            // Strips the interview_gpt. prefix and requires a script line that begins, after
            // indentation, with the function name, optionally preceded by async, and then an
            // opening parenthesis. This checks that each wrapper names a function the script
            // defines.
            Assert.Matches(new Regex($@"^\s+(async )?{identifier["interview_gpt.".Length..]}\(", RegexOptions.Multiline), script);
        });
        Assert.Equal(PermissionStatus.Denied, permission);
        // ScrollToTopOfScrollingContainer is expected to call elementScroll with the
        // #scrolling-container selector and coordinates 0, 0.
        Assert.Equal(["#scrolling-container", 0, 0], JSInterop.Invocations.Single(i => i.Identifier == "interview_gpt.elementScroll").Arguments);
    }

    /// <summary>
    /// Walks up from the folder of the test binaries until one holds SharedFrontend.slnx. If no
    /// ancestor holds it, directory becomes null and the next loop check throws.
    /// </summary>
    private static string RepositoryRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory!.FullName, "SharedFrontend.slnx")))
            directory = directory.Parent;
        return directory.FullName;
    }
}
