/*
 * Builds pictures from the scanner's raw lines and saves them as files or base64 strings in the
 * format of an ImageType. The raw lines run top down, each pixel blue, green, red.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ZenlaVio
{
    internal static class BitmapHelper
    {
        /// <summary>
        /// Copies height rows of width*bytesPerPixel packed bytes from buffer into a new 24 bpp
        /// bitmap. The method keeps no reference to the bitmap it returns.
        /// </summary>
        public static Bitmap BufferToBmp(byte[] buffer, int width, int height, int bytesPerPixel)
        {
            var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try
            {
                // Source rows are packed, while bitmap rows are Stride bytes apart. For example,
                // width 101 at 3 bytes gives lineSize 303 but a stride of 304, so each row is
                // copied on its own to its own start.
                int lineSize = width * bytesPerPixel;
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(buffer, y * lineSize, data.Scan0 + y * data.Stride, lineSize);
                }
            }
            finally
            {
                // Unlocking in finally leaves the bitmap unlocked even when a copy throws.
                bmp.UnlockBits(data);
            }
            return bmp;
        }

        /// <summary>
        /// Any ImageType other than BMP and JPG, including values with no case, is saved as PNG.
        /// </summary>
        static ImageFormat GetFormat(ImageType type)
        {
            switch (type)
            {
                case ImageType.BMP:
                    return ImageFormat.Bmp;
                case ImageType.JPG:
                    return ImageFormat.Jpeg;
                default:
                    return ImageFormat.Png;
            }
        }

        /// <summary>
        /// Any exception from Save is logged and returned as IOException instead of being thrown.
        /// </summary>
        public static ReturnCode SaveToFile(Bitmap bmp, ImageType type, string path)
        {
            try
            {
                bmp.Save(path, GetFormat(type));
                return ReturnCode.Success;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "SaveToFile() error: " + e);
                return ReturnCode.IOException;
            }
        }

        public static ReturnCode SaveToBase64(Bitmap bmp, ImageType type, out string base64)
        {
            // base64 stays null when encoding fails, so callers need the return code before using
            // it.
            base64 = null;
            try
            {
                using (var stream = new MemoryStream())
                {
                    bmp.Save(stream, GetFormat(type));
                    base64 = Convert.ToBase64String(stream.ToArray());
                }
                return ReturnCode.Success;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "SaveToBase64() error: " + e);
                return ReturnCode.IOException;
            }
        }
    }
}
