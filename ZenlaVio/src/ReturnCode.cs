namespace ZenlaVio
{
    /// <summary>
    /// 回傳狀況的值
    /// </summary>
    public enum ReturnCode
    {
        
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 忙碌
        /// </summary>
        Busy = 1,
        /// <summary>
        /// 不正確的參數
        /// </summary>
        InvalidParameter = 2,
        /// <summary>
        /// I/O異常，通常是資料傳輸上面的錯誤
        /// </summary>
        IOException = 3,
        /// <summary>
        /// 沒有掃描器
        /// </summary>
        ScannerNotFound = 4,
        /// <summary>
        /// 掃描器搜尋到了，但是開啟失敗
        /// </summary>
        ScannerOpenFailed = 5,
        /// <summary>
        /// 沒有紙
        /// </summary>
        NoPaper = 6,
        /// <summary>
        /// 卡紙
        /// </summary>
        PaperJam = 7,
        /// <summary>
        /// 需要校正
        /// </summary>
        NeedCalibrate = 8,
        /// <summary>
        /// 外部Dll檔遺失
        /// </summary>
        DllNotFound = 9,
        /// <summary>
        /// 驅動程式錯誤
        /// </summary>
        DriverError = 10,
        /// <summary>
        /// 沒有初始化
        /// </summary>
        Uninitalized = 11,
        /// <summary>
        /// 其他異常狀況
        /// </summary>
        OtherError = 12
        
    }
}
