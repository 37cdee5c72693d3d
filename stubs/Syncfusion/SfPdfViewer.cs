// Stands in for Syncfusion.Maui.PdfViewer.SfPdfViewer: like the unlicensed viewer it shows the licence notice,
// then the document, here as text (page count and the text it can read), in Labels the device host renders.
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Syncfusion.Licensing;

namespace Syncfusion.Maui.PdfViewer;

public enum FlattenOptions
{
    None
}

public class SfPdfViewer : ContentView
{
    readonly Label document = new();

    public SfPdfViewer()
    {
        Content = new VerticalStackLayout { Children = { new Label { Text = SyncfusionLicenseProvider.UnlicensedNotice }, document } };
    }

    public bool ShowToolbars { get; set; } = true;

    /// <summary>
    /// Reads the whole stream (the caller keeps it open); a stream that is not a PDF shows a load failure, as the
    /// real viewer reports one instead of throwing.
    /// </summary>
    public void LoadDocument(Stream stream, string? password, FlattenOptions flattenOptions)
    {
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        var bytes = buffer.ToArray();
        var raw = Encoding.Latin1.GetString(bytes);
        if (!raw.StartsWith("%PDF-"))
        {
            document.Text = "The document could not be loaded: it is not a PDF file.";
            return;
        }

        var pageCount = Regex.Matches(raw, @"/Type\s*/Page(?![A-Za-z])").Count;
        var text = ReadText(bytes, raw);
        document.Text = $"PDF, {pageCount} page{(pageCount == 1 ? "" : "s")}" + (text.Length > 0 ? Environment.NewLine + text : "");
    }

    public void UnloadDocument() => document.Text = string.Empty;

    /// <summary>
    /// The strings shown by Tj/TJ operators in the content streams (inflated when Flate-compressed).
    /// </summary>
    static string ReadText(byte[] bytes, string raw)
    {
        var text = new StringBuilder();
        foreach (Match stream in Regex.Matches(raw, @"(?<!end)stream\r?\n"))
        {
            var start = stream.Index + stream.Length;
            var end = raw.IndexOf("endstream", start, StringComparison.Ordinal);
            if (end < 0)
            {
                break;
            }

            var content = Inflate(bytes, start, end - start) ?? raw.Substring(start, end - start);
            foreach (Match shown in Regex.Matches(content, @"\[(.*?)\]\s*TJ|\((.*?)(?<!\\)\)\s*Tj", RegexOptions.Singleline))
            {
                var part = shown.Groups[1].Success
                    ? string.Concat(Regex.Matches(shown.Groups[1].Value, @"\((.*?)(?<!\\)\)").Select(m => m.Groups[1].Value))
                    : shown.Groups[2].Value;
                text.AppendLine(Regex.Replace(part, @"\\(.)", "$1"));
            }
        }
        return text.ToString().Trim();
    }

    static string? Inflate(byte[] bytes, int start, int length)
    {
        try
        {
            using var zlib = new ZLibStream(new MemoryStream(bytes, start, length), CompressionMode.Decompress);
            using var reader = new StreamReader(zlib, Encoding.Latin1);
            return reader.ReadToEnd();
        }
        catch (InvalidDataException)
        {
            return null;
        }
    }
}
