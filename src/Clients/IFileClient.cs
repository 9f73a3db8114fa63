/*
 * Contract for uploading browser files and fetching a stored file's display data, implemented by
 * FileClient.
 */
using Microsoft.AspNetCore.Components.Forms;
using Shared.API.File;
using SharedFrontend.Clients;

namespace SharedFrontend.Clients;

public interface IFileClient
{
    Task<UploadFilesResponse> Upload(IEnumerable<IBrowserFile> files, FileUploadSettings? settings = default);
    Task<DisplayFileResponse> Display(string engageFileId);
}
