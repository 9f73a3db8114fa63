/*
 * Carries an optional per-file byte limit for uploads.
 */
namespace SharedFrontend.Clients;

public record FileUploadSettings
{
    /// <summary>
    /// Builds a new instance on each access, with the limit left null.
    /// </summary>
    public static FileUploadSettings Default => new();

    public long? MaxBytesAllowedPerFile { get; init; }
}
