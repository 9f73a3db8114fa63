/*
 * Names of global script functions called from .NET, each built as a dotted path under one of two
 * global namespace objects. Because both parts are constants, the concatenation happens at compile
 * time.
 */
namespace SharedFrontend.Constants;

public static class JSConstants
{
    /// <summary>
    /// Root object for the general helpers. Renaming it changes every name in FunctionNames at
    /// once.
    /// </summary>
    public const string GlobalNameSpace = "interview_gpt";
    public const string SharedGlobalNamespace = "BrireRel_Shared";

    public static class FunctionNames
    {
        /// <summary>
        /// Resolves to "interview_gpt.getTimeZone". The JS interop looks up dotted identifiers
        /// starting from window.
        /// </summary>
        public const string GetTimeZone = GlobalNameSpace + ".getTimeZone";
        public const string ScrollElementIntoView = GlobalNameSpace + ".scrollElementIntoView";
        public const string IdentifyUserForHotjar = GlobalNameSpace + ".identifyUserForHotjar";
        public const string IdentifyUserForClarity = GlobalNameSpace + ".identifyUserForClarity";
        public const string AddClassesToElementChild = GlobalNameSpace + ".addClassesToElementChild";
        public const string SaveAsFile = GlobalNameSpace + ".saveAsFile";
        public const string ElementScroll = GlobalNameSpace + ".elementScroll";
        public const string SetDarkModeOnBodyElement = GlobalNameSpace + ".setDarkModeOnBodyElement";
        public const string ChangeBrowserUrl = GlobalNameSpace + ".changeBrowserUrl";
        public const string PreviewImage = GlobalNameSpace + ".previewImage";
        public const string CheckPermission = GlobalNameSpace + ".checkPermission";
        public const string GoBackToPreviousPage = GlobalNameSpace + ".goBackToPreviousPage";
        public const string RequestAudioPermission = GlobalNameSpace + ".requestAudioPermission";

        public static class EventStreaming
        {
            /// <summary>
            /// The streaming functions use the other root; Replay, for example, becomes
            /// "BrireRel_Shared.session.sessionRecording.replay".
            /// </summary>
            public const string Initialize = SharedGlobalNamespace + ".session.initialize";
            public const string Dispose = SharedGlobalNamespace + ".session.dispose";
            public const string UpdateSession = SharedGlobalNamespace + ".session.updateSession";
            public const string Replay = SharedGlobalNamespace + ".session.sessionRecording.replay";
            public const string StopReplay = SharedGlobalNamespace + ".session.sessionRecording.stopReplay";
            public const string EnableSessionInteraction = SharedGlobalNamespace + ".session.sessionRecording.enableSessionInteraction";
        }
    }
}
