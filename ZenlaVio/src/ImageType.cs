namespace ZenlaVio
{
    /// <summary>
    /// 影像類型
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// BMP
        /// </summary>
        BMP = 0,
        /// <summary>
        /// JPG
        /// </summary>
        JPG = 1,
        /// <summary>
        /// PNG
        /// </summary>
        PNG = 2
    }
}
