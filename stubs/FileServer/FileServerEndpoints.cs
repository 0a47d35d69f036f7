// Stand-in for the outside file server that stores uploaded files (not served by any registry).
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Stubs.FileServer
{
    /// <summary>
    /// POST {prefix}: a multipart upload (one file; its form fields are not kept) is stored under a new key and
    /// answered with {"fileKey", "fileName"}; GET {prefix}/{key}?fileName=... sends the file back.
    /// </summary>
    public static class FileServerEndpoints
    {
        private const string ContentFile = "content";
        private const string InfoFile = "info.json";

        private record StoredFileInfo(string FileName, string ContentType);

        public static IEndpointRouteBuilder MapFileServerStandIn(this IEndpointRouteBuilder app, string prefix, string? folder = null)
        {
            var root = folder ?? Path.Combine(Path.GetTempPath(), "silver-fileserver");
            var group = app.MapGroup("/" + prefix.Trim('/')).AllowAnonymous().DisableAntiforgery();

            group.MapPost("", async (HttpRequest request) =>
            {
                if (!request.HasFormContentType) return Results.BadRequest("Expected a multipart form.");
                var form = await request.ReadFormAsync();
                var file = form.Files.FirstOrDefault();
                if (file == null) return Results.BadRequest("No file in the form.");

                var key = Guid.NewGuid().ToString("N");
                var directory = Path.Combine(root, key);
                Directory.CreateDirectory(directory);
                await using (var target = File.Create(Path.Combine(directory, ContentFile)))
                    await file.CopyToAsync(target);
                var fileName = Path.GetFileName(file.FileName);
                var info = new StoredFileInfo(fileName, string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
                await File.WriteAllTextAsync(Path.Combine(directory, InfoFile), JsonSerializer.Serialize(info));
                return Results.Json(new { fileKey = key, fileName });
            });

            group.MapGet("/{key}", async (string key, string? fileName) =>
            {
                if (!Guid.TryParseExact(key, "N", out _)) return Results.NotFound();
                var directory = Path.Combine(root, key);
                var content = Path.Combine(directory, ContentFile);
                if (!File.Exists(content)) return Results.NotFound();
                var info = JsonSerializer.Deserialize<StoredFileInfo>(await File.ReadAllTextAsync(Path.Combine(directory, InfoFile)));
                // Without a file name the file is shown in place (a preview), with one it is downloaded.
                return string.IsNullOrEmpty(fileName) ? Results.File(content, info.ContentType) : Results.File(content, info.ContentType, fileName);
            });

            return app;
        }
    }
}
