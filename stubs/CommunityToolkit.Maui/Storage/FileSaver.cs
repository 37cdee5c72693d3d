// Stands in for CommunityToolkit.Maui.Storage.FileSaver: saves into a folder the device host names instead of
// asking the user for one.
namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;
}

public sealed class FileSaver : IFileSaver
{
    static string? folder;

    public static IFileSaver Default { get; } = new FileSaver();

    /// <summary>
    /// Where files are saved; the device host may set it. Default: "Saved" under the app data folder, or
    /// under the temp folder when the platform has not set the app data folder.
    /// </summary>
    public static string Folder
    {
        get => folder ??= Path.Combine(AppDataDirectory(), "Saved");
        set => folder = value;
    }

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            var filePath = Path.Combine(Folder, fileName);
            await using var file = File.Create(filePath);
            await stream.CopyToAsync(file, cancellationToken);
            return new FileSaverResult(filePath, null);
        }
        catch (Exception ex)
        {
            return new FileSaverResult(null, ex);
        }
    }

    static string AppDataDirectory()
    {
        try
        {
            return FileSystem.AppDataDirectory;
        }
        catch (NotImplementedException)
        {
            return Path.GetTempPath();
        }
    }
}
