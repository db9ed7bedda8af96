/*
 * Lets the host receive every log line with its numeric level.
 */
namespace ZenlaVio
{
    /// <summary>
    /// 提供此介面讓外部產品實作，此Support的所有Log都會回傳給外部
    /// </summary>
    public interface ILogger
    {
        void WriteLog(int level, string log);
    }
}
