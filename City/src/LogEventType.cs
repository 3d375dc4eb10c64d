namespace City
{
    /// <summary>
    /// 日志消息类型
    /// </summary>
    public enum LogEventType
    {
        /// <summary>
        ///  状态消息
        /// </summary>
        Status = 5,

        /// <summary>
        /// 一般消息
        /// </summary>
        Infomation = 4,

        /// <summary>
        /// 错误消息
        /// </summary>
        Erro = 3,

        /// <summary>
        /// 警告消息
        /// </summary>
        Waring = 2,

        /// <summary>
        /// 完成消息
        /// </summary>
        Success = 1,

        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0
    }
}
