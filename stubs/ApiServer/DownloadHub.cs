using System.Runtime.CompilerServices;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.AspNetCore.SignalR;
using Shared.API;

namespace ApiServer;

public record SessionsDownloadRequest(string ProjectId, int SessionCount);

public record TranscriptDownloadRequest(string SessionId, List<string> Lines);

/// <summary>
/// The streaming methods DownloadButton calls: sessions as CSV in numbered chunks of 1000 rows, and a
/// transcript as one .docx.
/// </summary>
public class DownloadHub : Hub
{
    public const int RowsPerChunk = 1000;

    public async IAsyncEnumerable<DownloadChunk> DownloadProjectSessions(SessionsDownloadRequest request,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var rows = new StringBuilder("SessionId,ProjectId,Number\n");
        var chunkNumber = 0;
        for (var i = 1; i <= request.SessionCount; i++)
        {
            rows.Append($"{request.ProjectId}-session-{i},{request.ProjectId},{i}\n");
            if (i % RowsPerChunk != 0 && i != request.SessionCount)
                continue;

            yield return new DownloadChunk { ChunkNumber = chunkNumber++, Data = Encoding.UTF8.GetBytes(rows.ToString()) };
            rows.Clear();
            await Task.Yield();
            cancellationToken.ThrowIfCancellationRequested();
        }

        if (chunkNumber == 0)
            yield return new DownloadChunk { ChunkNumber = 0, Data = Encoding.UTF8.GetBytes(rows.ToString()) };
    }

    /// <summary>
    /// DownloadButton keeps the data of the last chunk as the document and adds each chunk number to
    /// its progress, so the whole document goes in one chunk numbered 100.
    /// </summary>
    public async IAsyncEnumerable<DownloadChunk> DownloadSessionTranscript(TranscriptDownloadRequest request)
    {
        using var stream = new MemoryStream();
        using (var document = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
        {
            var body = new Body(new Paragraph(new Run(new Text($"Transcript of session {request.SessionId}"))));
            foreach (var line in request.Lines)
                body.AppendChild(new Paragraph(new Run(new Text(line) { Space = SpaceProcessingModeValues.Preserve })));
            document.AddMainDocumentPart().Document = new Document(body);
        }

        await Task.Yield();
        yield return new DownloadChunk { ChunkNumber = 100, Data = stream.ToArray() };
    }
}
