namespace YunvaIM
{
    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum YvNet
    {
        /// <summary>
        /// Implicitly 0, so a default or zero-initialised YvNet reads as disconnected; keeping this
        /// member first keeps that default.
        /// </summary>
        YvNetDisconnect,
        /// <summary>
        /// Implicitly 1; adding a member above it would shift this value, so any code that stores
        /// or compares the number instead of the name would read a different state.
        /// </summary>
        YvNetConnect
    }

    /// <summary>
    /// 日志级别
    /// </summary>
    public enum YvlogLevel
    {
        /// <summary>
        /// 不输出日志
        /// </summary>
        LOG_LEVEL_OFF,

        /// <summary>
        /// 输出调试日志
        /// </summary>
        LOG_LEVEL_DEBUG,

        /// <summary>
        /// 输出一般信息日志
        /// </summary>
        LOG_LEVEL_INFO,

        /// <summary>
        /// 输出错误日志
        /// </summary>
        LOG_LEVEL_ERROR,
    };

    /// <summary>
    /// 语音类型
    /// </summary>
    public enum yvspeech
    {
        /// <summary>
        /// 本地文件
        /// </summary>
        speech_file,

        /// <summary>
        /// 本地文件和服务器url两份
        /// </summary>
        speech_file_and_url,

        /// <summary>
        /// 只有服务器url
        /// </summary>
        speech_url,

        /// <summary>
        /// 未来功能预留
        /// </summary>
        speech_live
    }

    /// <summary>
    /// 语音转文字语言类型
    /// </summary>
    public enum Yvimspeech_language
    {
        /// <summary>
        /// 中文
        /// </summary>
        im_speech_zn = 1,

        /// <summary>
        /// 繁体
        /// </summary>
        im_speech_ct,

        /// <summary>
        /// 英文
        /// </summary>
        im_speech_en
    }

    /// <summary>
    /// 转文字期望输出语言
    /// </summary>
    public enum yvimspeech_outlanguage
    {
        /// <summary>
        /// 简体
        /// </summary>
        im_speechout_simplified,

        /// <summary>
        /// 繁体
        /// </summary>
        im_speechout_traditional
    }

    /// <summary>
    /// 对端操作好友类型
    /// </summary>
    public enum e_oper_friend_act
    {
        /// <summary>
        /// 增加到黑名单
        /// </summary>
        oper_add_blacklist = 3,

        /// <summary>
        /// 从黑名单删除
        /// </summary>
        oper_del_blacklist = 4
    }

    /// <summary>
    /// 添加好友确认接收类型
    /// </summary>
    public enum e_addfriend_affirm
    {
        /// <summary>
        /// 拒绝
        /// </summary>
        af_refuse,

        /// <summary>
        /// 接受
        /// </summary>
        af_agree,

        /// <summary>
        /// 接受并且添加请求方到好友
        /// </summary>
        af_agree_add
    }

    /// <summary>
    /// 删除好友
    /// </summary>
    public enum e_delfriend
    {
        /// <summary>
        /// 仅将操作方移出对方的好友列表
        /// </summary>
        df_exit_in_list,
        
        /// <summary>
        /// 将对方移出好友列表并不再接受对方消息
        /// </summary>
        df_remove_from_list
    }


    /// <summary>
    /// CmdChannel回调方法
    /// </summary>
    /// <param name="type">云娃协议枚举</param>
    /// <param name="cmdid">协议id</param>
    /// <param name="parser">解析器id</param>
    /// <param name="context">标志</param>
    public delegate void YvCallBack(CmdChannel type, uint cmdid, uint parser, uint context);
}
