/*
 * Stand-in for the scan settings of the TWAIN library that ScanControl uses: the members that
 * ScanControl sets. The stand-in's StartScanning reads UseDocumentFeeder; the rest are carried.
 */
namespace TwainDotNet
{
    namespace TwainNative
    {
        /// <summary>
        /// Each enum has one value here, whereas TwainDotNet's also list other units, page types
        /// and colours.
        /// </summary>
        public enum Units
        {
            Inches = 0
        }

        public enum PageType
        {
            None = 0
        }
    }

    public enum ColourSetting
    {
        Colour
    }

    public class AreaSettings
    {
        /// <summary>
        /// The arguments are dropped here, whereas TwainDotNet keeps them as properties.
        /// </summary>
        public AreaSettings(TwainNative.Units units, float top, float left, float bottom, float right)
        {
        }
    }

    public class ResolutionSettings
    {
        public ColourSetting ColourSetting { get; set; }
        public int Dpi { get; set; }
    }

    public class RotationSettings
    {
        public bool AutomaticRotate { get; set; }
        public bool AutomaticBorderDetection { get; set; }
    }

    public class PageSettings
    {
        public TwainNative.PageType Size { get; set; }
    }

    public class ScanSettings
    {
        public AreaSettings Area { get; set; }
        public ResolutionSettings Resolution { get; set; }
        public RotationSettings Rotation { get; set; }
        public PageSettings Page { get; set; }
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public bool? UseDocumentFeeder { get; set; }
        public bool? UseDuplex { get; set; }
        public bool ShowTwainUI { get; set; }
        public bool? ShowProgressIndicatorUI { get; set; }
        public bool ShouldTransferAllPages { get; set; }
        public bool AbortWhenNoPaperDetectable { get; set; }
    }
}
