/*
 * Internal enum of result and log codes. Each code has a Chinese message template in its Text
 * attribute, and {0}-style slots take arguments in order. Codes fall into numbered bands by area:
 * runtime, cache and security; serialization and HTTP; value conversion; sockets; message
 * handling; jobs; monitoring; exception handling and licensing; and debug. Most templates put a
 * short title before a vertical bar and the detail after it.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Log;
using System.Diagnostics.CodeAnalysis;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 日志代码
    /// </summary>
    [MyClass("日志代码", MyClassAttribute.ClassType.ReturnCode)]
    enum MetaCodes
    {
        /// <summary>
        /// Zero means success, so a default-initialised code reads as processed successfully.
        /// </summary>
        [Text("处理成功", LangCode.zh_CN)]
        None = 0,

        #region 100-199|运行时|缓存|安全
        [Text("参数{0}类型不是继承接口IService。", LangCode.zh_CN)]
        TYPE_IS_NOT_BASE_INTERFACE_ISERVICE = 100,

        [Text("服务标识【{0}】已存在。", LangCode.zh_CN)]
        SERVICE_ID_EXIST_FORMAT = 101,

        /// <summary>
        /// Three slots: the discouraged method, its replacement and the reason. This template uses
        /// a full-width bar as its separator.
        /// </summary>
        [Text("不建议操作｜不建议使用方法{0}，可以使用{1}代替。原因：{2}", LangCode.zh_CN)]
        CacheNotSuggestionOperation = 102,

        /// <summary>
        /// The slot takes the cache channel name. For channel orders it renders
        /// 操作无效|缓存(orders)未启用FIFO功能; code 104 is the LIFO counterpart.
        /// </summary>
        [Text("操作无效|缓存({0})未启用FIFO功能", LangCode.zh_CN)]
        CacheFIFODisable = 103,

        [Text("操作无效|缓存({0})未启用LIFO功能", LangCode.zh_CN)]
        CacheLIFODisable = 104,

        [Text("生成OnceCode码冲突|生成OnceCode({0})码冲突，已重新生成。", LangCode.zh_CN)]
        OnceCodeRepeat = 105,

        /// <summary>
        /// Three slots: the stored signature, the computed signature, and then the raw data after a
        /// CRLF line break.
        /// </summary>
        [Text("签名验证失败|原签名:{0}，计算签名:{1}\r\n原始数据:{2}", LangCode.zh_CN)]
        SignatureCheckFailure = 106,

        [Text("克隆对象数据是发生异常|属性：{0}，错误：{1}", LangCode.zh_CN)]
        CloneObjectError = 107,

        [Text("API安全验证失败|验证OnceCode不通过:{0}\r\n验证数据:once:{1},state:{2}。", LangCode.zh_CN)]
        CheckOnceStateCode = 108,

        [Text("加密失败|{0}", LangCode.zh_CN)]
        OnceStateEncryptCodeError = 109,

        [Text("解密密失败|{0}", LangCode.zh_CN)]
        OnceStateDecryptCodeError = 110,

        /// <summary>
        /// Reports a failure while formatting another code's message: {0} is that code and {1} the
        /// error.
        /// </summary>
        [Text("格式化错误代码异常|代码({0}),{1}", LangCode.zh_CN)]
        S131 = 131,

        /// <summary>
        /// Slots are the missing JsonObject key and the call site; the separator is a full-width
        /// bar again.
        /// </summary>
        [Text("JsonObject对象中键值不存在｜不包含键值:{0},调用位置:{1}", LangCode.zh_CN)]
        KeyNotExistsInJson = 132,
        #endregion

        #region 200-299|序列化|缓存管理|HTTP
        /// <summary>
        /// The failure text names the EnableUnsafeBinaryFormatterSerialization setting as the thing
        /// to check; code 203 mirrors it for deserialization.
        /// </summary>
        [Text("序列化失败|请检查EnableUnsafeBinaryFormatterSerialization配置是否正确。\r\n错误:{0}", LangCode.zh_CN)]
        SerializeFailed = 201,

        [Text("序列化为JsonObject对象失败|原因：{0}\r\n字符串：{1}", LangCode.zh_CN)]
        SerializeToJsonFailed = 202,

        [Text("反序列化失败|请检查EnableUnsafeBinaryFormatterSerialization配置是否正确。\r\n错误:{0}", LangCode.zh_CN)]
        DeserializeFailed = 203,

        [Text("序列化Xml失败|错误:{0}", LangCode.zh_CN)]
        SerializeXmlFailed = 204,

        [Text("反序列化失败|反序列化压缩后的内容异常:{0}", LangCode.zh_CN)]
        DeserializeGZipContentError = 205,

        [Text("缓存管理|{0}", LangCode.zh_CN)]
        Info_CacheManage = 206,

        [Text("HTTP请求失败|{0},错误信息：{1}", LangCode.zh_CN)]
        HttpSendFailed = 207,

        [Text("HTTP Get请求失败|{0},错误信息：{1}", LangCode.zh_CN)]
        HttpGetFailed = 208,

        [Text("HTTP Post请求失败|{0},错误信息：{1}", LangCode.zh_CN)]
        HttpPostFailed = 209,
        #endregion

        #region 300-499|值转换服务
        /// <summary>
        /// {0} is a code and {1} extra detail; a second bar separates the detail.
        /// </summary>
        [Text("参数错误|代码({0})，参数为Null。|{1}", LangCode.zh_CN)]
        ArgumentIsNull = 301,

        /// <summary>
        /// S400 to S405 cover value conversion. S400 takes a fourth slot for the place where the
        /// conversion was attempted.
        /// </summary>
        [Text("值转化失败|不支持将类型为{0},值({1})转化为复杂类型({2})。\r\n发生位置：{3}", LangCode.zh_CN)]
        S400 = 400,

        [Text("值转化失败|将{0}转化为类型({1})发生异常：{2}", LangCode.zh_CN)]
        S401 = 401,

        [Text("值转化失败|将{0}转化为枚举类型({1})失败：{2}", LangCode.zh_CN)]
        S402 = 402,

        [Text("值转化失败|将{0}转化为类型({1})失败：{2}", LangCode.zh_CN)]
        S403 = 403,

        [Text("值转化失败|将值{0}（类型{1}）转化为类型({2})失败。", LangCode.zh_CN)]
        S404 = 404,

        [Text("值转化失败|将{0}转化为JsonObject类型失败：{1}", LangCode.zh_CN)]
        S405 = 405,
        #endregion

        #region 500-599|Socket
        /// <summary>
        /// S501 to S503 and S511 to S513 carry the same three texts, for a missing, closed or
        /// expired connection, under separate numbers.
        /// </summary>
        [Text("向客户端发送消息失败：链接不存在。", LangCode.zh_CN)]
        S501 = 501,

        [Text("向客户端发送消息失败：链接已关闭。", LangCode.zh_CN)]
        S502 = 502,

        [Text("向客户端发送消息失败：链接已失效。", LangCode.zh_CN)]
        S503 = 503,

        [Text("向客户端回复消息失败：{0}", LangCode.zh_CN)]
        S506 = 506,

        [Text("客户端连接处理异常：{0}", LangCode.zh_CN)]
        S510 = 510,

        [Text("向客户端发送消息失败：链接不存在。", LangCode.zh_CN)]
        S511 = 511,

        [Text("向客户端发送消息失败：链接已关闭。", LangCode.zh_CN)]
        S512 = 512,

        [Text("向客户端发送消息失败：链接已失效。", LangCode.zh_CN)]
        S513 = 513,
        #endregion

        #region 600-699|消息处理服务端
        [Text("消息({0})处理发生异常|{1}", LangCode.zh_CN)]
        HandleMessageError = 600,

        [Text("服务端消息处理失败|{0}\r\n消息类型:{1}", LangCode.zh_CN)]
        MessageHandleFailed = 601,

        [Text("反序列化消息Body失败|反序列化压缩后的消息Body异常:{0}", LangCode.zh_CN)]
        DeserializeMessageBodyError = 602,

        [Text("消息传递不是base64|{0}", LangCode.zh_CN)]
        MessageEntityIsNotBase64 = 603,

        [Text("解码base64失败|{0}", LangCode.zh_CN)]
        MessageEntityDecodeBase64Error = 604,

        [Text("消息发送(Http通道)返回失败|返回:{0},消息标识:{1},消息类型：{2}", LangCode.zh_CN)]
        HttpChannelSendMessageResponeFailed = 605,
        #endregion

        #region 700-799|Job作业服务端-内容抓取器
        [Text("JobContent类存在不支持的属性类型|类型{0}，属性【{1}】，类型（{2}）为不支持类型，请使用简单类型代替。", LangCode.zh_CN)]
        JobContentNotSupportType = 701,

        [Text("JobContent投料服务获取内容失败|{0}", LangCode.zh_CN)]
        JobContentFeedingError = 702,
        #endregion

        #region 900-999|信息监控|调度|文件等管理类
        [Text("获取服务器信息|获取本机IP失败:{0}", LangCode.zh_CN)]
        S900 = 900,

        [Text("请求地址{0}失败|原因：{1}", LangCode.zh_CN)]
        S901 = 901,

        [Text("方法({0})执行异常|{1}", LangCode.zh_CN)]
        MethodExecutedError = 902,

        [Text("Service未注册|{0}", LangCode.zh_CN)]
        S903 = 903,

        /// <summary>
        /// Used when a session-scoped service is requested with an empty SessionId; {0} is the
        /// service.
        /// </summary>
        [Text("获取服务异常|获取会话级服务（{0}）时,参数SessionId不允许为空。", LangCode.zh_CN)]
        S904 = 904,

        /// <summary>
        /// Slots: the service, its token, and the scope level that blocks access.
        /// </summary>
        [Text("获取服务异常|服务{0}(token:{1})为{2}级 ,无法访问。", LangCode.zh_CN)]
        S905 = 905,

        [Text("获取服务发生错误|目标类型{0}，获取到类型{1}", LangCode.zh_CN)]
        S906 = 906,

        [Text("检查服务实体是否存在发生异常|{0}\r\nSessionId:{1}", LangCode.zh_CN)]
        S907 = 907,

        [Text("文件日志服务异常|{0}", LangCode.zh_CN)]
        FileLogServiceError = 908,

        [Text("SDK客户端不存在方法|{0}.{1}\r\n位置:{2}", LangCode.zh_CN)]
        SDKClientMethodNotEixsts = 909,
        #endregion

        #region 9800-9999|异常处理|授权
        [Text("异常处理发生错误|{0}", LangCode.zh_CN)]
        S9800 = 9800,

        /// <summary>
        /// S9998 and S9999 are the licence near-expiry and expired notices; {0} takes the expiry
        /// moment.
        /// </summary>
        [Text("授权即将到期提示|该项目使用的Rsd.Dudu框架相关服务即将到期（{0}），请及时联系厂家购买授权。", LangCode.zh_CN)]
        S9998 = 9998,

        [Text("授权过期提示|该项目使用的Rsd.Dudu框架相关服务已到期（{0}），请联系厂家购买授权。", LangCode.zh_CN)]
        S9999 = 9999,
        #endregion

        #region 调试|10000-10999
        /// <summary>
        /// Codes from 10000 are debug-level: cache-management tracing, a watched variable's name
        /// and value, and not-implemented warnings.
        /// </summary>
        [Text("缓存管理调试|{0}", LangCode.zh_CN)]
        Debug_CacheManage = 10000,

        [Text("变量监控|名称:{0},值:{1}", LangCode.zh_CN)]
        DebugWatchValue = 10001,

        [Text("功能未实现|{0}", LangCode.zh_CN)]
        WarnNotImplemented = 10002,
        #endregion
    }
}
