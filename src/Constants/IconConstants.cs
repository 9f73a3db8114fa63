/*
 * String constants for icons, grouped as animations, icon names, style packages and sizes. Each
 * group is a nested static class of compile-time constants, so callers pick values by name instead
 * of retyping strings. The compiler checks only the identifier, not the string inside it, so a
 * value must match the icon set's spelling exactly; a misspelled value still compiles. The groups
 * are independent of one another. All are plain strings, so the type system does not stop a Name
 * value being passed where a Size or Package value is expected.
 */
namespace SharedFrontend.Constants;

public static class IconConstants
{
    /// <summary>
    /// Animation names, kept apart from icon names so they can be added alongside a name.
    /// </summary>
    public static class Animation
    {
        public const string SpinPulse = "spin-pulse";
        public const string Spin = "spin";
    }

    /// <summary>
    /// Icon names. Most identifiers are the PascalCase form of the hyphenated value; for example,
    /// ArrowRightFromBracket maps to "arrow-right-from-bracket". Each entry is an independent
    /// constant, so their order has no effect. The list is kept roughly alphabetical only so it is
    /// easier to scan, and new entries can go anywhere.
    /// </summary>
    public static class Name
    {
        public const string AlignCenter = "align-center";
        public const string Archive = "archive";
        public const string ArrowDown = "arrow-down";
        public const string ArrowLeft = "arrow-left";
        public const string ArrowRight = "arrow-right";
        public const string ArrowToRight = "arrow-to-right";
        public const string ArrowToLeft = "arrow-to-left";
        public const string ArrowRightFromBracket = "arrow-right-from-bracket";
        public const string ArrowUpRightFromSquare = "arrow-up-right-from-square";
        public const string ArrowsAlt = "arrows-alt";
        public const string ArrowsFromLine = "arrows-from-line";
        public const string ArrowsToLine = "arrows-to-line";
        public const string BadgeCheck = "badge-check";
        public const string BalanceScale = "balance-scale";
        public const string Ban = "ban";
        public const string Bars = "bars";
        public const string Bell = "bell";
        public const string Blank = "blank";
        public const string BoxArchive = "box-archive";
        public const string Briefcase = "briefcase";
        public const string Building = "building";
        public const string BuildingColumns = "building-columns";
        /// <summary>
        /// The value has no hyphen inside "bullseye", so it cannot be rebuilt from the identifier
        /// by splitting at each capital letter.
        /// </summary>
        public const string BullsEyeArrow = "bullseye-arrow";
        public const string Calendar = "calendar";
        public const string CalendarClock = "calendar-clock";
        public const string CalendarClockMinus = "calendar-clock-minus";
        public const string Camera = "camera";
        public const string CaretDown = "caret-down";
        public const string CaretUp = "caret-up";
        public const string Chair = "chair";
        public const string ChartMixed = "chart-mixed";
        public const string ChartArea = "chart-area";
        public const string Check = "check";
        public const string CheckCircle = "check-circle";
        public const string CheckSquare = "check-square";
        public const string ChevronCircleDown = "chevron-circle-down";
        public const string ChevronCircleLeft = "chevron-circle-left";
        public const string ChevronCircleRight = "chevron-circle-right";
        public const string ChevronCircleUp = "chevron-circle-up";
        public const string ChevronDown = "chevron-down";
        public const string ChevronLeft = "chevron-left";
        public const string ChevronRight = "chevron-right";
        public const string ChevronUp = "chevron-up";
        public const string Circle = "circle";
        public const string CircleExclamation = "circle-exclamation";
        public const string CircleXMark = "circle-xmark";
        public const string CirclePause = "circle-pause";
        public const string CirclePlay = "circle-play";
        public const string CirclePlus = "circle-plus";
        public const string CircleStop = "circle-stop";
        /// <summary>
        /// The identifiers spell the number as a word, while the values use the digit: CircleOne
        /// maps to "circle-1", CircleThree to "circle-3".
        /// </summary>
        public const string CircleOne = "circle-1";
        public const string CircleTwo = "circle-2";
        public const string CircleThree = "circle-3";
        public const string ClipboardCheck = "clipboard-check";
        public const string Clock = "clock";
        public const string Cog = "cog";
        public const string Cogs = "cogs";
        public const string Coins = "coins";
        public const string Comment = "comment";
        public const string CommentLines = "comment-lines";
        public const string CommentsAlt = "comments-alt";
        public const string Copy = "copy";
        public const string CreditCard = "credit-card";
        public const string Desktop = "desktop";
        public const string Diamond = "diamond";
        public const string Dog = "dog";
        public const string DollarSign = "dollar-sign";
        public const string DotCircle = "dot-circle";
        public const string Download = "download";
        public const string Edit = "edit";
        public const string EllipsisV = "ellipsis-v";
        public const string EllipsisH = "ellipsis-h";
        public const string Envelope = "envelope";
        public const string ExchangeAlt = "exchange-alt";
        public const string ExclamationTriangle = "exclamation-triangle";
        public const string ExclamationCircle = "exclamation-circle";
        public const string Expand = "expand";
        public const string ExternalLink = "external-link";
        public const string ExternalLinkAlt = "external-link-alt";
        public const string Eye = "eye";
        public const string EyeSlash = "eye-slash";
        public const string FileInvoiceDollar = "file-invoice-dollar";
        public const string Filter = "filter";
        public const string Flag = "flag";
        public const string FlagUsa = "flag-usa";
        public const string Flask = "flask";
        public const string Gear = "gear";
        public const string HeadSideGear = "head-side-gear";
        public const string History = "history";
        public const string IdCard = "id-card";
        public const string IdCardAlt = "id-card-alt";
        public const string Inbox = "inbox";
        public const string InboxIn = "inbox-in";
        public const string InfoCircle = "info-circle";
        public const string Keyboard = "keyboard";
        /// <summary>
        /// LightBulb and LightBulbOn keep "lightbulb" as one word in the value, even though the
        /// identifier splits it.
        /// </summary>
        public const string LightBulb = "lightbulb";
        public const string LightBulbOn = "lightbulb-on";
        public const string Link = "link";
        public const string List = "list";
        public const string Loader = "loader";
        public const string Lock = "lock";
        public const string MailBulk = "mail-bulk";
        public const string Medal = "medal";
        public const string MessageExclamation = "message-exclamation";
        public const string MessagesQuestion = "messages-question";
        public const string Messages = "messages";
        public const string Microphone = "microphone";
        public const string MinusCircle = "minus-circle";
        public const string Mobile = "mobile";
        public const string MoneyBillWave = "money-bill-wave";
        public const string MoneyCheckAlt = "money-check-alt";
        public const string PaperPlane = "paper-plane";
        public const string Pause = "pause";
        public const string Pencil = "pencil";
        public const string Play = "play";
        public const string PlaceOfWorship = "place-of-worship";
        public const string Plus = "plus";
        public const string PlusDollar = "plus-square";
        public const string PowerOff = "power-off";
        public const string ProjectDiagram = "project-diagram";
        public const string Random = "random";
        public const string Receipt = "receipt";
        public const string Reply = "reply";
        public const string SackDollar = "sack-dollar";
        public const string Save = "save";
        public const string ScreenUsers = "screen-users";
        public const string Search = "search";
        public const string ShieldCheck = "shield-check";
        public const string SlashForward = "slash-forward";
        /// <summary>
        /// The identifier spells out the direction, but the value uses the short form "sliders-h",
        /// so searching the values for "horizontal" will not find it.
        /// </summary>
        public const string SlidersHorizontal = "sliders-h";
        public const string SortDown = "sort-down";
        public const string Spinner = "spinner";
        public const string SpinnerThird = "spinner-third";
        public const string Square = "square";
        public const string Star = "star";
        public const string Stop = "stop";
        public const string Tablet = "tablet";
        public const string Tasks = "tasks";
        public const string Tags = "tags";
        public const string ThumbsDown = "thumbs-down";
        public const string ThumbsUp = "thumbs-up";
        public const string Timer = "timer";
        public const string Times = "times";
        public const string TimesCircle = "times-circle";
        public const string ToggleOff = "toggle-off";
        public const string ToggleOn = "toggle-on";
        public const string Toolbox = "toolbox";
        public const string TrashAlt = "trash-alt";
        public const string TreasureChest = "treasure-chest";
        public const string UndoAlt = "undo-alt";
        public const string University = "university";
        public const string Unlock = "unlock";
        public const string Upload = "upload";
        public const string UsdCircle = "usd-circle";
        public const string User = "user";
        public const string UserCircle = "user-circle";
        public const string UserPlus = "user-plus";
        public const string UserTimes = "user-times";
        public const string Users = "users";
        public const string Vial = "vial";
        public const string Video = "video";
        public const string VolumeUp = "volume-up";
        public const string VolumeDown = "volume-down";
        public const string VolumeMute = "volume-mute";
        public const string WandMagicSparkles = "wand-magic-sparkles";
        public const string WindowClose = "window-close";
        public const string WindowMinimize = "window-minimize";
        public const string Question = "question";
        public const string QuestionCircle = "question-circle";
        public const string QuoteRight = "quote-right";
        public const string VrCardboard = "vr-cardboard";
        public const string Wallet = "wallet";
        public const string WaveformLines = "waveform-lines";
        public const string WavePulse = "wave-pulse";

        /// <summary>
        /// The entries after the blank line above fall outside the rough alphabetical run.
        /// </summary>
        public const string Timeline = "timeline";
        public const string ArrowRotateLeft = "arrow-rotate-left";
        public const string ShareNodes = "share-nodes";
        public const string PeopleGroup = "people-group";
        
        // Custom Icons
        public const string Amazon = "amazon";
        /// <summary>
        /// This entry and the ones below it sit in the custom group marked by the comment above,
        /// apart from the standard names.
        /// </summary>
        public const string Aws = "aws";
        public const string Html5 = "html5";
        public const string Ribbon = "ribbon";
        public const string Twitter = "twitter";
        public const string LinkedIn = "linkedin";
        public const string Facebook = "facebook";
        public const string Sparkles = "sparkles"; 

    }

    /// <summary>
    /// Style packages. The identifiers name the style, and the values are short three-letter codes;
    /// for example, Solid maps to "fas" and Brand to "fab".
    /// </summary>
    public static class Package
    {
        public const string Light = "fal";
        public const string Solid = "fas";
        public const string Regular = "far";
        public const string DuoTone = "fad";
        public const string Brand = "fab";
    }

    /// <summary>
    /// Size tokens: a named scale from 2xs to xl, followed by multipliers from 2x to 10x.
    /// </summary>
    public static class Size
    {
        /// <summary>
        /// A C# identifier cannot start with a digit, so the sizes that begin with one get a
        /// leading underscore: _2xs maps to "2xs", _10x to "10x".
        /// </summary>
        public const string _2xs = "2xs";
        public const string Xs = "xs";
        public const string Sm = "sm";
        public const string Lg = "lg";
        public const string Xl = "xl";
        public const string _2x = "2x";
        public const string _3x = "3x";
        public const string _4x = "4x";
        public const string _5x = "5x";
        public const string _6x = "6x";
        public const string _7x = "7x";
        public const string _8x = "8x";
        public const string _9x = "9x";
        public const string _10x = "10x";
        public const string Default = "";
    }
}
