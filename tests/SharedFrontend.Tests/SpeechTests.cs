/*
 * Tests the speech answer path. MessageWithSpeechSupport loads a recorder script module, and each
 * test stands in for that module: getRecordingData returns fixed audio with a local transcript,
 * and startRecording calls are counted to follow how often recording began. The tests drive the
 * SpeechToText child through its methods and assert on replies, recorded JS calls and API bodies.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Shared.API.Participant.Session;
using Shared.Enums;
using Shared.ViewModels.Message;
using SharedFrontend.Components.Speech;
using static SharedFrontend.Tests.Messages;

namespace SharedFrontend.Tests;

public class SpeechTests : LibraryContext
{
    /// <summary>
    /// The module is set up under this path, the one the component is expected to import.
    /// </summary>
    private const string RecorderModule = "./_content/SharedFrontend/scripts/speechtotext.js";
    private readonly List<ReplyRequest> _replies = [];

    private IRenderedComponent<MessageWithSpeechSupport> RenderSpeech(MessageV2ViewModel model)
    {
        var recorder = JSInterop.SetupModule(RecorderModule);
        // Fixed capture returned whenever the component asks for recording data: three bytes, a
        // webm type and a transcript.
        recorder.Setup<AudioCaptureViewModel>("getRecordingData", _ => true).SetResult(new AudioCaptureViewModel
        {
            Audio = [7, 8, 9], MimeType = "audio/webm", LocalTranscript = "the second one"
        });
        return Render<MessageWithSpeechSupport>(p => p
            .Add(c => c.Model, model)
            .Add(c => c.SessionId, "s1")
            .Add(c => c.UseLocalSpeechService, true)
            .Add(c => c.CachedReply, null)
            .Add(c => c.OnReply, EventCallback.Factory.Create<ReplyRequest>(this, r => _replies.Add(r))));
    }

    /// <summary>
    /// Counts startRecording calls across all recorded invocations; the first one follows the
    /// initial render.
    /// </summary>
    private int RecordingsStarted => JSInterop.Invocations.Count(i => i.Identifier == "startRecording");

    [Fact]
    public void The_arrow_button_after_speech_replies_with_the_recorded_audio_and_transcript()
    {
        var speech = RenderSpeech(SystemMessage("m1", "What would you change?"));
        speech.WaitForAssertion(() => Assert.Equal(1, RecordingsStarted));
        var recorder = speech.FindComponent<SpeechToText>();

        // The button starts disabled before any speech.
        Assert.True(speech.Find(".survey-action-button").HasAttribute("disabled"));
        // The recorder's methods run on the dispatcher, moving the message through its listening
        // and ready-to-submit texts.
        speech.InvokeAsync(() => recorder.Instance.DetectedSpeech()).Wait();
        Assert.Contains("is listening", speech.Markup);
        speech.InvokeAsync(() => recorder.Instance.UpdateCountdown(2, true)).Wait();
        Assert.Contains("Click next to submit", speech.Markup);
        Assert.False(speech.Find(".survey-action-button").HasAttribute("disabled"));
        speech.Find(".survey-action-button").Click();

        speech.WaitForAssertion(() => Assert.Single(_replies));
        var reply = _replies[0];
        Assert.Equal(("m1", "the second one"), (reply.PreviousMessageId, reply.Text));
        // The audio comes from the recording data, and the reply text comes from its
        // LocalTranscript.
        Assert.Equal([7, 8, 9], reply.AudioData!.Bytes);
        Assert.Equal("audio/webm", reply.AudioData.MimeType);
        Assert.Contains(JSInterop.Invocations, i => i.Identifier == "resetRecorder");
    }

    [Fact]
    public void A_spoken_answer_that_maps_to_no_option_is_asked_again()
    {
        var notifications = RenderNotifications();
        // An empty choices object means "purple" maps to no option.
        Api.Answer(HttpStatusCode.OK, """{"choices":{}}""");
        var speech = RenderSpeech(SystemMessage("m1", "Pick one", ConversationPart.Question, "Red", "Blue"));
        speech.WaitForAssertion(() => Assert.Equal(1, RecordingsStarted));
        var recorder = speech.FindComponent<SpeechToText>();

        speech.InvokeAsync(() => recorder.Instance.SubmitRecordedData(new AudioCaptureViewModel { Audio = [1], MimeType = "audio/webm", LocalTranscript = "purple" })).Wait();

        notifications.WaitForAssertion(() => Assert.Contains("Sorry, we didn't get that", notifications.Markup));
        // A second recording starts so the question is asked again, and no reply is sent.
        Assert.Equal(2, RecordingsStarted);
        Assert.Empty(_replies);
        // The transcript is sent to the API as UserResponse.
        Assert.Contains("\"UserResponse\":\"purple\"", Api.Requests.Single().Body);
    }
}
