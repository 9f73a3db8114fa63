namespace Shared.API;

/// <summary>
/// One numbered piece of a file streamed from the hub.
/// </summary>
public class DownloadChunk
{
    public int ChunkNumber { get; set; }
    public byte[] Data { get; set; } = [];
}
