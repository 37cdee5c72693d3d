// Stands in for CommunityToolkit.Maui.Storage.FileSaver: saves into the "Saved" folder under the app data folder
// instead of asking the user for a folder.
namespace CommunityToolkit.Maui.Storage;

public record FileSaverResult(Exception? Exception)
{
    public bool IsSuccessful => Exception is null;
}

public sealed class FileSaver
{
    public static FileSaver Default { get; } = new();

    public static string Folder => Path.Combine(FileSystem.AppDataDirectory, "Saved");

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            await using var file = File.Create(Path.Combine(Folder, fileName));
            await stream.CopyToAsync(file);
            return new FileSaverResult(null);
        }
        catch (Exception ex)
        {
            return new FileSaverResult(ex);
        }
    }
}
