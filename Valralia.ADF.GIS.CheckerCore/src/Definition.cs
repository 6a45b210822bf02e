/*
 * Shared string constants for the instruction words checking processes exchange, a temporary file
 * extension and template configuration file names, so the sender and the reader use the same text.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 常量：检查子进程发给主进程的指令、临时文件扩展名、模板配置文件名。
    /// </summary>
    public static class Definition
    {
        /// <summary>子进程检查结束（主进程按“;”分隔的第二段识别指令）</summary>
        public const string CONST_PROCESS_OVER = "Over";
        public const string CONST_PROCESS_EXCEPTION = "Exception";
        public const string CONST_PROCESS_CONTINUE = "Continue";

        /// <summary>持久化范围（IEnvelope）的临时文件扩展名</summary>
        public const string CONST_EXT_ENVELOPE = ".env";

        /// <summary>Template\profile 下点、线方向符号的配置文件</summary>
        public const string CONST_FILENAME_DIRECTEDPOINT = "有向点符号配置.ini";
        public const string CONST_FILENAME_DIRECTEDLINE = "有向线符号配置.ini";
    }
}
