namespace Shared.ViewModels;

public class EngageFileViewModel
{
    public string EngageFileId { get; set; } = string.Empty;
}

public class UiCustomization
{
    public string? LogoStyles { get; set; }
    public string? LogoUrl { get; set; }
}

public class OptionViewModel
{
    public string OptionId { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}

public class AudioDataViewModel
{
    /// <summary>
    /// The bytes carry no format of their own; MimeType says how to read them.
    /// </summary>
    public byte[] Bytes { get; set; } = [];
    public string MimeType { get; set; } = string.Empty;
}
