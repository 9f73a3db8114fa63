// Stand-in for the product's API server, which is not here: the routes SharedFrontend's clients call
// and the SignalR hub methods DownloadButton streams, keeping what it is sent in memory and answering
// from it. It also serves the example app's WebAssembly files, so one address opens the example.
using System.Collections.Concurrent;
using ApiServer;
using Shared.API;
using Shared.API.File;
using Shared.ViewModels;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddSignalR();
builder.Services.AddSingleton<Store>();
var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

var api = app.MapGroup("/api");

api.MapPost("/file/Upload", async (HttpRequest request, Store store) =>
{
    var form = await request.ReadFormAsync();
    var response = new UploadFilesResponse();
    foreach (var file in form.Files.GetFiles("formFiles"))
    {
        using var bytes = new MemoryStream();
        await file.CopyToAsync(bytes);
        var id = Guid.NewGuid().ToString("N");
        store.Files[id] = new StoredFile(bytes.ToArray(), file.ContentType);
        response.Files.Add(new EngageFileViewModel { EngageFileId = id });
    }
    return Results.Ok(response);
});

api.MapGet("/file/{id}/display", (string id, Store store) => store.Files.ContainsKey(id)
    ? Results.Ok(new DisplayFileResponse { Url = $"api/file/{id}/content" })
    : Results.NotFound(new { message = $"There is no file {id}." }));

api.MapGet("/file/{id}/content", (string id, Store store) => store.Files.TryGetValue(id, out var file)
    ? Results.File(file.Bytes, file.ContentType)
    : Results.NotFound(new { message = $"There is no file {id}." }));

api.MapPost("/flaggedMessage/{messageId}/save", (string messageId, FlaggedMessageRequest request, Store store) =>
{
    store.Flags.GetOrAdd(messageId, _ => new ConcurrentQueue<FlaggedMessageRequest>()).Enqueue(request);
    return Results.Ok();
});

// What was flagged, for a person trying the example.
api.MapGet("/flaggedMessage/{messageId}", (string messageId, Store store) =>
    Results.Ok(store.Flags.TryGetValue(messageId, out var flags) ? flags.ToArray() : []));

app.MapHub<DownloadHub>("/hub");
app.MapFallbackToFile("index.html");
app.Run();

namespace ApiServer
{
    public record StoredFile(byte[] Bytes, string ContentType);

    public class Store
    {
        public ConcurrentDictionary<string, StoredFile> Files { get; } = new();
        public ConcurrentDictionary<string, ConcurrentQueue<FlaggedMessageRequest>> Flags { get; } = new();
    }
}
