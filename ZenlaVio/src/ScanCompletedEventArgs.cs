/*
 * The outcome of one scan: its ReturnCode and either the saved file names or the images as base64
 * strings. A new instance reads as Success with no output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZenlaVio.AutoCrop;

namespace ZenlaVio
{
    public class ScanCompletedEventArgs : EventArgs
    {
        public ReturnCode Result { get; set; } = ReturnCode.Success;
        public string[] FileName { get; set; }
        public string[] ImageData { get; set; }

        // Crop each image (the first alone for a card scanner), then save it to saveFileName (a folder
        // for a document feeder) or to base64
        internal static ScanCompletedEventArgs FromResult(ScannerType type, List<Bitmap> images, ImageType imageType, string saveFileName)
        {
            var args = new ScanCompletedEventArgs();
            var outputs = new List<string>();
            bool isAdf = ScannerId.IsAdf(type);
            string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
            foreach (var scanned in images)
            {
                args.Result = AutoCropNet.AutoCrop(scanned, out Bitmap image);
                if (args.Result == ReturnCode.Success)
                {
                    if (string.IsNullOrEmpty(saveFileName))
                    {
                        // Save image to stream
                        args.Result = BitmapHelper.SaveToBase64(image, imageType, out string base64str);
                        outputs.Add(base64str);
                    }
                    else
                    {
                        // Save image to file, one a page in the folder of a document feeder
                        string path = isAdf ? Path.Combine(saveFileName, string.Format("{0}_{1}.{2}", stamp, outputs.Count + 1, imageType.ToString().ToLowerInvariant())) : saveFileName;
                        args.Result = BitmapHelper.SaveToFile(image, imageType, path);
                        outputs.Add(path);
                    }
                }
                image?.Dispose();
                if (args.Result != ReturnCode.Success || !isAdf)
                {
                    break;
                }
            }

            if (args.Result == ReturnCode.Success && outputs.Count > 0)
            {
                if (string.IsNullOrEmpty(saveFileName))
                    args.ImageData = outputs.ToArray();
                else
                    args.FileName = outputs.ToArray();
            }
            return args;
        }
    }
}
