/*
 * Holds one captured audio clip as bytes, with its MIME type and both a local and an Azure
 * transcript.
 */
namespace SharedFrontend.Components.Speech;

public class AudioCaptureViewModel
{
    public string LocalTranscript { get; set; }
    public string AzureTranscript { get; set; }
    public required byte[] Audio { get; set; } = Array.Empty<byte>();
    public required string MimeType { get; set; }
}
