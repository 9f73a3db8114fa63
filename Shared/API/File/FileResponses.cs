using Shared.ViewModels;

namespace Shared.API.File;

public class UploadFilesResponse
{
    /// <summary>
    /// Starts empty, so a body without files still leaves a list to iterate.
    /// </summary>
    public List<EngageFileViewModel> Files { get; set; } = [];
}

public class DisplayFileResponse
{
    public string Url { get; set; } = string.Empty;
}
