/*
 * Asks for a drawing image by file name, with an AnswerImage flag.
 */
namespace RennoNia.Models.Checklist
{
    public class DrawingImageRequest
    {
        public string FileName { get; set; }
        public bool AnswerImage { get; set; }
    }
}
