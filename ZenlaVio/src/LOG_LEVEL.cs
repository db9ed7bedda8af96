/*
 * Severity levels sent to the logger as ints. A lower number is more severe, from 1 for serious
 * errors to 4 for trace.
 */
namespace ZenlaVio
{
    internal enum LOG_LEVEL : int
    {
        LL_SERIOUS_ERROR  = 1,	    // 重大錯誤
        LL_SUB_FUNC       = 2,	    // 重要的副function: 如interpolation, usb write, usb read, 副程式參數
        LL_NORMAL_LOG     = 3,	    // normal log 釔D Function enter (而且Trace不用打開即看得到) 
        LL_TRACE_LOG      = 4,	    // 各副程式的trace, 如Data size, offset, count, 包含interpolation result
    }
}
