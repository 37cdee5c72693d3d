/*
 * Reads an image file, shrinks it to a fifth of its width and height, turns it upright from its
 * EXIF orientation tag and returns it re-encoded as JPEG bytes. ResizeImage hands only the file
 * path to ResizeImageAndroid, which does all the work inside one try block. The decoded, scaled
 * and rotated bitmaps are recycled and disposed before returning, and any failure yields null.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Java.IO;
using Android.Drm;

namespace DorraNor.Services
{
    public static class ImageResizer
    {
        public static byte[] ResizeImage(string filePath, Stream stream)
        {
            return ResizeImageAndroid(filePath);
        }

        public static byte[] ResizeImageAndroid(string filePath)
        {
            try
            {
                var image = new Android.Media.ExifInterface(filePath);
                // The tag is read before decoding, and a null value skips the rotation switch
                // entirely.
                var orientation = image.GetAttribute(Android.Media.ExifInterface.TagOrientation);
                Bitmap originalImage = BitmapFactory.DecodeFile(filePath);

                // Both sides are multiplied by 0.2 and truncated by the int casts, so a 4000 x
                // 3000 photo becomes 800 x 600 and a 1001-pixel side becomes 200.
                var imageScale = 0.2;
                // Quality 100 asks for the least JPEG compression, so the size saving comes from
                // the scaling alone.
                var quality = 100;

                var imageHeight = originalImage.Height * imageScale;
                var imageWidth = originalImage.Width * imageScale;
                var resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)imageWidth, (int)imageHeight, true);
                // Keeps the scaled bitmap reachable, because a rotating case replaces resizedImage
                // with a new bitmap and the scaled copy must still be freed.
                var scaledImage = resizedImage;

                Matrix matrix = new Matrix();

                if (orientation != null)
                {
                    // Values 1 and 2, and any unlisted value, leave the scaled bitmap as it is;
                    // every other listed value rotates it by the angle in its case.
                    switch (orientation)
                    {
                        case "6":
                            matrix.PreRotate(90);
                            // CreateBitmap with a rotation matrix returns a new bitmap; the
                            // earlier scaled one is recycled with the others below.
                            resizedImage = Bitmap.CreateBitmap(resizedImage, 0, 0,
                            resizedImage.Width, resizedImage.Height, matrix,
                            true);
                            matrix?.Dispose();
                            matrix = null;
                            break;
                        case "7":
                            matrix.PreRotate(-90);
                            resizedImage = Bitmap.CreateBitmap(resizedImage, 0, 0,
                            resizedImage.Width, resizedImage.Height, matrix,
                            true);
                            matrix?.Dispose();
                            matrix = null;
                            break;
                        case "3":
                            matrix.PreRotate(180);
                            resizedImage = Bitmap.CreateBitmap(resizedImage, 0, 0,
                            resizedImage.Width, resizedImage.Height, matrix,
                            true);
                            matrix?.Dispose();
                            matrix = null;
                            break;
                        case "8":
                            matrix.PreRotate(-90);
                            resizedImage = Bitmap.CreateBitmap(resizedImage, 0, 0,
                            resizedImage.Width, resizedImage.Height, matrix,
                            true);
                            matrix?.Dispose();
                            matrix = null;
                            break;
                        case "1":
                            break;
                        case "2":
                            break;
                        case "4":
                            matrix.PreRotate(180);
                            resizedImage = Bitmap.CreateBitmap(resizedImage, 0, 0,
                            resizedImage.Width, resizedImage.Height, matrix,
                            true);
                            matrix?.Dispose();
                            matrix = null;
                            break;
                        case "5":
                            matrix.PreRotate(90);
                            resizedImage = Bitmap.CreateBitmap(resizedImage, 0, 0,
                            resizedImage.Width, resizedImage.Height, matrix,
                            true);
                            matrix?.Dispose();
                            matrix = null;
                            break;
                        default:
                            break;
                    }
                }

                byte[] buffer;
                // The JPEG bytes are copied out with ToArray before the stream is disposed at the
                // end of the using block.
                using (var memoryStream = new MemoryStream())
                {
                    resizedImage.Compress(Bitmap.CompressFormat.Jpeg, quality, memoryStream);
                    buffer = memoryStream.ToArray();
                }

                originalImage.Recycle();
                resizedImage.Recycle();
                originalImage?.Dispose();
                resizedImage?.Dispose();
                // Without rotation both variables point to the same bitmap, already recycled
                // above, so this only frees the scaled copy a rotation left behind.
                if (scaledImage != resizedImage)
                {
                    scaledImage.Recycle();
                    scaledImage.Dispose();
                }

                return buffer;
            }
            catch (Exception)
            {
                // Any exception, such as a file that cannot be read or decoded, ends here and the
                // caller gets null instead of bytes.
                return null;
            }
        }
    }
}
