/*
 * Sends files picked in the browser to the backend as one multipart form, and fetches display data
 * for a stored file. Upload wraps each file's read stream in a stream part and skips any file that
 * fails to open. It posts the form only when at least one part was added, then disposes the form
 * once the call is over. Display issues a plain GET by file id. Both calls go through the
 * inherited APIClient.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using Shared.API.File;
using SharedFrontend.InternalAPI;

namespace SharedFrontend.Clients;

public class FileClient : BaseClient, IFileClient
{
    private readonly ILogger<FileClient> _logger;

    private const string ControllerEndpoint = "file";

    public FileClient(ILogger<FileClient> logger, IServiceProvider sp) : base(sp)
    {
        _logger = logger;
    }

    public async Task<UploadFilesResponse> Upload(IEnumerable<IBrowserFile> files, FileUploadSettings? settings = null)
    {
        // Set once any file becomes a part. If it stays false, no request is made.
        var fileConverted = false;
        MultipartFormDataContent multiContent = new();

        try
        {
            // A null argument falls back to the shared default settings.
            settings ??= FileUploadSettings.Default;

            foreach (var file in files)
            {
                try
                {
                    // With a per-file cap, a file larger than the cap makes OpenReadStream throw,
                    // and the catch below skips that file. Without a cap, the library's own
                    // default limit applies.
                    var fileContent = new StreamContent(settings.MaxBytesAllowedPerFile.HasValue ? file.OpenReadStream(settings.MaxBytesAllowedPerFile.Value) : file.OpenReadStream())
                    {
                        Headers =
                        {
                            // The browser gives no type for an unknown kind of file; it goes up as bytes.
                            ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType)
                        }
                    };

                    // Every file goes under the same field name, with the browser's file name as
                    // the part's file name.
                    multiContent.Add(fileContent, "\"formFiles\"", file.Name);
                    fileConverted = true;
                }
                catch (Exception ex)
                {
                    // One failed file is only logged. The loop carries on with the rest.
                    _logger.LogInformation("Could not convert file {FileName} to StreamContent because: {Message}", file.Name, ex.Message);
                }
            }

            if (!fileConverted)
            {
                _logger.LogWarning("Not uploading any files because no files could be converted to StreamContent.");
                // Reached both for an empty file list and when every file failed. It returns an
                // empty response without calling the API.
                return new UploadFilesResponse();
            }

            // The path becomes "file/Upload", since nameof yields the method name.
            return await APIClient.CallApiWithMultipartForm<UploadFilesResponse>($"{ControllerEndpoint}/{nameof(Upload)}", multiContent, true);
        }
        finally
        {
            // Runs after the awaited call completes or on the early return. Disposing the
            // multipart content also disposes the stream parts added to it.
            multiContent.Dispose();
        }
    }

    public async Task<DisplayFileResponse> Display(string engageFileId)
    {
        // For id "abc", this sends GET "file/abc/display" with no body.
        return await APIClient.CallApi<DisplayFileResponse>($"{ControllerEndpoint}/{engageFileId}/display", null, HttpMethod.Get);
    }
}
