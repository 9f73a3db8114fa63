/*
 * Renders the admin-facing components with bUnit and checks their markup and the events they
 * publish: the AI follow-up and attention-check analyses, the admin-only wrapper, the details
 * toggle and the preview-done alert. Each test builds its inputs inline, renders through the
 * LibraryContext base, then asserts on text, CSS classes or what a listener collected. Tests that
 * depend on the admin role first set up authorization with the Admin policy. The toggle test
 * subscribes its listener to the shared aggregator before it clicks, so the published event is
 * caught.
 */
using EventAggregator.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using Shared.Types.Message;
using SharedFrontend.Components;
using SharedFrontend.Events;

namespace SharedFrontend.Tests;

public class AdminTests : LibraryContext
{
    /// <summary>
    /// Records the IsEnabled flag of each toggle event in arrival order, so one assertion can
    /// compare the whole sequence.
    /// </summary>
    private class ToggleListener : IHandle<AdminDetailsToggleChangedEvent>
    {
        public List<bool> Changes { get; } = [];
        public Task HandleAsync(AdminDetailsToggleChangedEvent message) { Changes.Add(message.IsEnabled); return Task.CompletedTask; }
    }

    /// <summary>
    /// A property rather than a field: each read builds a new dictionary, so the two renders in a
    /// test share no instance.
    /// </summary>
    private static Dictionary<string, int> Scores => new() { ["Relevance"] = 80, ["Depth"] = 40 };

    [Fact]
    public void Follow_up_analysis_shows_the_verdict_scores_by_category_and_the_reason()
    {
        // The score equals the threshold (60) and ShouldGetFlagged is true, so the verdict is
        // expected to read Response Flagged.
        var flagged = Render<AIReplyFollowUpAnalysis>(p => p.Add(c => c.Analysis, new FollowUpAnalysis
        {
            ShouldGetFlagged = true, FinalScore = 60, ConfiguredThreshold = 60, IndividualCategoryScores = Scores, Reason = "Off topic"
        }));
        // The score of 59 is one below the threshold of 60 and ShouldGetFlagged stays false. The
        // verdict reads Accepted, yet the footer score is expected in the danger colour, so
        // verdict and colour come from different inputs. The whitespace-only Reason is expected to
        // give the fallback text.
        var accepted = Render<AIReplyFollowUpAnalysis>(p => p.Add(c => c.Analysis, new FollowUpAnalysis
        {
            FinalScore = 59, ConfiguredThreshold = 60, IndividualCategoryScores = Scores, Reason = " "
        }));

        Assert.Contains("Response Flagged", flagged.Markup);
        Assert.True(flagged.Markup.IndexOf("Depth") < flagged.Markup.IndexOf("Relevance"));
        // For a flagged reply the reason is expected inside the warning alert.
        Assert.Contains("Off topic", flagged.Find(".ant-alert-warning").TextContent);
        Assert.Contains("Response Accepted", accepted.Markup);
        Assert.Contains("No reason provided.", accepted.Markup);
        Assert.Contains("cr-text-danger-active", accepted.Find(".ant-list-footer div").ClassName);
    }

    [Fact]
    public void Attention_check_analysis_shows_the_verdict_and_colours_a_missing_score_as_failed()
    {
        // The score equals the threshold (70) and the check is marked passed, so the footer is
        // expected in the success colour.
        var passed = Render<AIReplyAttentionCheckAnalysis>(p => p.Add(c => c.Analysis, new AttentionCheckAnalysis
        {
            PassedAttentionCheck = true, FinalScore = 70, ConfiguredThreshold = 70, IndividualCategoryScores = Scores
        }));
        // A null FinalScore with PassedAttentionCheck left false is expected to colour the footer
        // as a failure.
        var failed = Render<AIReplyAttentionCheckAnalysis>(p => p.Add(c => c.Analysis, new AttentionCheckAnalysis
        {
            FinalScore = null, ConfiguredThreshold = 70, IndividualCategoryScores = Scores
        }));

        Assert.Contains("Attention Check Passed", passed.Markup);
        Assert.Contains("Relevance", passed.Markup);
        Assert.Contains("cr-text-success-active", passed.Find(".ant-list-footer div").ClassName);
        Assert.Contains("Attention Check Failed", failed.Markup);
        Assert.Contains("cr-text-danger-active", failed.Find(".ant-list-footer div").ClassName);
    }

    [Fact]
    public void Admin_only_feature_shows_only_to_admins_with_details_on()
    {
        // The user is authorized as admin with the Admin policy. Below, the cascading IsAdmin
        // value and the policy are varied separately.
        var authorization = AddAuthorization();
        authorization.SetAuthorized("admin");
        authorization.SetPolicies("Admin");

        // The child content carries a .secret marker, so finding it tells whether AdminOnlyFeature
        // rendered its content.
        IRenderedComponent<AdminOnlyFeature> Feature(bool isAdmin, bool details, bool alwaysShow = false) => Render<AdminOnlyFeature>(p => p
            .AddCascadingValue("IsAdmin", (bool?)isAdmin)
            .AddCascadingValue("DisplayAdminDetails", details)
            .Add(c => c.AlwaysShow, alwaysShow)
            .AddChildContent("<b class=\"secret\">metadata</b>"));

        Assert.Single(Feature(isAdmin: true, details: true).FindAll(".secret"));
        Assert.Empty(Feature(isAdmin: true, details: false).FindAll(".secret"));
        Assert.Empty(Feature(isAdmin: false, details: true).FindAll(".secret"));

        // With no policies left, even AlwaysShow with IsAdmin true shows nothing, so the policy is
        // expected to outweigh the cascading value.
        authorization.SetPolicies();
        Assert.Empty(Feature(isAdmin: true, details: true, alwaysShow: true).FindAll(".secret"));
    }

    [Fact]
    public void Admin_details_toggle_publishes_the_new_state()
    {
        var authorization = AddAuthorization();
        authorization.SetAuthorized("admin");
        authorization.SetPolicies("Admin");
        var listener = new ToggleListener();
        // Subscribed before the render, so the event published by the click reaches the listener.
        Services.GetRequiredService<IEventAggregator>().Subscribe(listener);
        // Details start off, so one click is expected to publish exactly one event, with IsEnabled
        // true.
        var toggle = Render<AdminDetailsToggle>(p => p.AddCascadingValue("IsAdmin", (bool?)true).AddCascadingValue("DisplayAdminDetails", false));

        toggle.Find(".admin-details-toggle").Click();

        Assert.Equal([true], listener.Changes);
    }

    [Fact]
    public void Preview_done_alert_starts_a_new_preview_and_marks_an_unfinished_one()
    {
        // Counts invocations of the OnClick callback given to the completed-session alert.
        var clicks = 0;
        var done = Render<PreviewSessionDoneAlert>(p => p
            .Add(c => c.InterviewStatus, InterviewStatus.Completed)
            .Add(c => c.Message, "All done")
            .Add(c => c.OnClick, EventCallback.Factory.Create(this, () => clicks++)));
        // NotStarted, with no OnClick set; this alert is expected as an error alert rather than a
        // success alert.
        var unfinished = Render<PreviewSessionDoneAlert>(p => p
            .Add(c => c.InterviewStatus, InterviewStatus.NotStarted)
            .Add(c => c.Message, "Stopped"));

        done.Find(".start-new-preview-session-button").Click();

        Assert.Equal(1, clicks);
        Assert.Contains("All done", done.Find(".ant-alert-success").TextContent);
        Assert.Single(unfinished.FindAll(".ant-alert-error"));
    }
}
