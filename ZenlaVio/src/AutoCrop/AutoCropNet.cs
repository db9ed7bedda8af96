/*
 * Finds the card on the scanner's dark background and cuts it out. AutoCrop keeps every picture
 * that its out parameter replaced, and FreeAll releases them once the caller is done.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ZenlaVio.AutoCrop
{
    internal static class AutoCropNet
    {
        // A pixel whose brightest channel is above this is part of the card
        const int BACKGROUND_LEVEL = 48;

        /// <summary>
        /// Holds each source picture that was replaced by a crop, kept alive until FreeAll disposes
        /// them all. Every access is locked because the list is static and shared by all callers.
        /// </summary>
        static readonly List<Bitmap> keptImages = new List<Bitmap>();

        public static ReturnCode AutoCrop(Bitmap source, out Bitmap cropped)
        {
            // On every failure path cropped is the unchanged source, and source is not added to
            // keptImages.
            cropped = source;
            if (source == null) return ReturnCode.InvalidParameter;

            int width = source.Width, height = source.Height;
            // The bounds start inverted so that the first card pixel sets all four. right stays -1
            // when no pixel passes the threshold.
            int left = width, top = height, right = -1, bottom = -1;
            // Locking as 24 bpp makes each pixel three bytes. Each row is copied out from Scan0
            // plus y times Stride, since the bitmap's rows are Stride bytes apart rather than
            // width*3.
            var data = source.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var line = new byte[width * 3];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, line, 0, line.Length);
                for (int x = 0; x < width; x++)
                {
                    int i = x * 3;
                    if (line[i] > BACKGROUND_LEVEL || line[i + 1] > BACKGROUND_LEVEL || line[i + 2] > BACKGROUND_LEVEL)
                    {
                        if (x < left) left = x;
                        if (x > right) right = x;
                        if (y < top) top = y;
                        // Rows are scanned top down, so the last matching row is the bottom.
                        bottom = y;
                    }
                }
            }
            source.UnlockBits(data);

            if (right < 0)
            {
                Logger.WriteLog(LOG_LEVEL.LL_SUB_FUNC, "AutoCrop() no card found.");
                return ReturnCode.NoPaper;
            }

            // The bounds are inclusive, hence the +1. Card pixels in columns 10 to 209 give a
            // width of 200.
            cropped = source.Clone(new Rectangle(left, top, right - left + 1, bottom - top + 1), PixelFormat.Format24bppRgb);
            lock (keptImages)
            {
                keptImages.Add(source);
            }
            return ReturnCode.Success;
        }

        public static void FreeAll()
        {
            lock (keptImages)
            {
                foreach (var bmp in keptImages)
                {
                    bmp.Dispose();
                }
                keptImages.Clear();
            }
        }
    }
}
