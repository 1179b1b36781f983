using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// WebApi日志代码(Text为"标题|详情"，{n}为参数)
    /// </summary>
    [MyClass("WebApi日志代码", MyClassAttribute.ClassType.ReturnCode)]
    internal enum MetaCodes
    {
        [Text("处理成功")]
        None = 0,

        #region 0-999|请求
        [Text("接口未声明|方法{0}未标记ApiService特性，不允许访问。")]
        W0003 = 3,
        #endregion

        #region 200-299|通用增删改查
        [Text("保存数据失败|新增对象({0})失败：{1}")]
        S0204 = 204,
        [Text("保存数据失败|修改对象({0})失败：{1}")]
        S0205 = 205,
        [Text("保存数据失败|类型({0})是抽象类型，不能新增。")]
        S0206 = 206,
        [Text("修改数据失败|类型({0})是抽象类型，不能修改。")]
        S0207 = 207,
        [Text("修改数据失败|类型({0})没有对应的数据表。")]
        S0208 = 208,
        [Text("保存数据失败|类型({0})没有对应的数据表。")]
        S0209 = 209,
        [Text("删除数据失败|删除对象({0})失败：{1}")]
        S0210 = 210,
        [Text("删除数据失败|类型({0})没有对应的数据表。")]
        S0211 = 211,
        [Text("删除数据失败|类型({0})是抽象类型，不能删除。")]
        S0213 = 213,
        #endregion

        #region 1000-1999|运行时
        [Text("类型不存在|类型({0})不存在或未注册。")]
        W1002 = 1002,
        [Text("读取会话标识失败|{0}")]
        W1004 = 1004,
        [Text("读取接口参数规则失败|{0}.{1}：{2}")]
        W1005 = 1005,
        [Text("来源IP不允许访问|IP({0})不在允许访问的范围内。")]
        W1006 = 1006,
        [Text("跨域请求不允许|来源({0})不允许访问。")]
        W1007 = 1007,
        [Text("参数规则不存在|参数{0}未设置规则。")]
        W1010 = 1010,
        [Text("代码解析失败|代码{0}的文本解析失败：{1}")]
        W1110 = 1110,
        #endregion

        #region 2000-2999|权限|会话
        [Text("无操作权限|当前控制器未开放该模型的此项操作。")]
        W2007 = 2007,
        [Text("写入API日志失败|{0}")]
        W2008 = 2008,
        [Text("会话不存在|会话已失效或不存在，请重新登录。")]
        W2110 = 2110,
        [Text("会话IP发生变化|会话IP:{0}，请求IP:{1}，URL:{2}")]
        W2111 = 2111,
        [Text("未登录|请求未携带会话标识，请先登录。")]
        W2112 = 2112,
        [Text("会话已过期|会话已过期，请重新登录。")]
        W2113 = 2113,
        [Text("客户端IP发生变化|会话IP:{0}，请求IP:{1}，URL:{2}")]
        W2114 = 2114,
        #endregion

        #region 3000-3999|参数
        [Text("参数未声明|参数{0}未声明。")]
        W3000 = 3000,
        [Text("参数格式错误|参数{0}的值({1})不符合规则。")]
        W3001 = 3001,
        [Text("参数不能为空|参数{0}不能为空。")]
        W3003 = 3003,
        [Text("参数值过小|参数{0}不能小于{1}。")]
        W3004 = 3004,
        [Text("参数值过大|参数{0}不能大于{1}。")]
        W3005 = 3005,
        [Text("参数类型错误|参数{0}的值({1})类型不正确。")]
        W3006 = 3006,
        [Text("参数长度过短|参数{0}的长度不能小于{1}。")]
        W3007 = 3007,
        [Text("参数长度过长|参数{0}的长度不能大于{1}。")]
        W3008 = 3008,
        [Text("参数转换失败|参数{0}的值({1})不能转换为{2}：{3}")]
        W3011 = 3011,
        [Text("查询字段不存在|字段{0}({1})不存在。")]
        W3012 = 3012,
        [Text("参数不能为空|参数{0}不能为空。")]
        W3013 = 3013,
        [Text("参数无数据|参数{0}没有可保存的数据。")]
        W3014 = 3014,
        [Text("参数不能为空|参数{0}不能为空。")]
        W3015 = 3015,
        [Text("属性不存在|属性{0}不存在。")]
        W3016 = 3016,
        [Text("参数验证失败|{0}")]
        W3099 = 3099,
        [Text("参数范围错误|参数{0}的最大值{1}不能小于最小值{2}。")]
        W3100 = 3100,
        [Text("页面不存在|页面({0})不存在。")]
        W3102 = 3102,
        #endregion

        #region 4000-8999|WebSocket|请求读取|组件
        [Text("WebSocket异常|{0}")]
        W4001 = 4001,
        [Text("读取客户端IP失败|{0}")]
        W5002 = 5002,
        [Text("读取请求头失败|{0}")]
        W5004 = 5004,
        [Text("来源IP不允许访问|请求({0})的来源IP不被允许。")]
        W6003 = 6003,
        [Text("组件重复加载|组件({0})已加载。")]
        W8001 = 8001,
        [Text("读取授权数据失败|{0}")]
        W8002 = 8002,
        #endregion

        #region 9000-9999|异常处理
        [Text("请求处理异常|{0}")]
        W9000 = 9000,
        [Text("请求处理异常|异常服务({0})未返回数据。")]
        W9001 = 9001,
        [Text("请求处理异常|异常服务({0})未返回处理结果。")]
        W9002 = 9002,
        [Text("请求处理异常|异常服务({0})返回了数据。")]
        W9003 = 9003,
        [Text("请求处理异常|{0}({1})")]
        W9005 = 9005,
        [Text("组件初始化异常|{0}")]
        W9007 = 9007,
        [Text("组件缓存MyType异常|{0}")]
        W9008 = 9008,
        [Text("系统未授权|服务({0})不可用，请检查授权信息。")]
        W9999 = 9999,
        #endregion

        #region 20000-20999|控制器|页面
        [Text("Action执行异常|{0}\r\n{1}\r\nURL:{2}")]
        ActionExecuteException = 20000,
        [Text("异步Action执行异常|{0}\r\n{1}\r\nURL:{2}")]
        AsyncActionExecuteException = 20001,
        [Text("发生错误|错误代码：{0}")]
        ErrorInfo = 20002,
        [Text("页面不存在|无法找到访问的页面：{0}")]
        NotFound = 20003,
        [Text("对象不存在|对象({0})不存在。")]
        ObjectNotExists = 20004,
        [Text("获取模型架构失败|模型({0})：{1}")]
        GetModelSchemaError = 20005,
        [Text("属性已加密|属性{0}({1})已加密，不能直接读取。")]
        PropertyHasEncryptedAttribute = 20006,
        [Text("属性未加密|属性{0}({1})未加密。")]
        PropertyHasNoEncryptedAttribute = 20007,
        [Text("属性不是文件|属性{0}({1})未标记文件特性。")]
        PropertyHasNoFileAttribute = 20008,
        [Text("读取请求内容失败|{0}")]
        GetRequestBodyError = 20009,
        [Text("获取异常容器失败|{0}")]
        GetWebExceptionObjectContainerError = 20010,
        #endregion

        #region 21000-21999|授权|会话
        [Text("应用未授权|WebSocket连接的应用未授权。")]
        AppNoAuthorization = 21000,
        [Text("应用未授权|来自WebSocket的请求未获得应用授权。")]
        AppNoAuthorizationFromWebSocket = 21001,
        [Text("应用API授权验证失败|{0}")]
        CheckAppApiAuthorizationFailed = 21002,
        [Text("应用授权验证失败|{0}")]
        CheckAppAuthorizationFailed = 21003,
        [Text("权限验证异常|{0}")]
        CheckPermissionException = 21004,
        [Text("无访问权限|{0}")]
        CheckPermissionFailure = 21005,
        [Text("会话验证失败|{0}")]
        CheckSessionFailed = 21006,
        [Text("读取会话数据失败|{0}")]
        GetSessionDataFailure = 21007,
        [Text("读取会话失败|{0}")]
        GetSessionFailed = 21008,
        [Text("新建会话|{0}")]
        Info_AddSeesion = 21009,
        #endregion

        #region 22000-22999|WebSocket|消息
        [Text("创建WebSocket失败|{0}")]
        CreateWebSocketFailed = 22000,
        [Text("WebSocket服务不存在|未注册WebSocket服务。")]
        NoWebSocketServerService = 22001,
        [Text("WebSocket关闭|{0}")]
        Info_WebSocketCloseMessage = 22002,
        [Text("WebSocket收到消息|{0}")]
        Info_WebSocketReceivedMessage = 22003,
        [Text("消息处理异常|{0}")]
        MessageHandleError = 22004,
        [Text("收到服务端消息通知|请求:{0}，文件:{1}({2})，URL:{3}")]
        MessageNotifyFromServer = 22005,
        #endregion

        #region 23000-23999|应用|缓存
        [Text("应用初始化完成|{0}")]
        Info_InitialApp = 23000,
        [Text("不建议操作|不建议使用方法{0}，可以使用{1}代替。原因：{2}")]
        CacheNotSuggestionOperation = 23001,
        [Text("缓存管理|{0}")]
        Info_CacheManage = 23002,
        #endregion

        #region 30000-30999|调试
        [Text("缓存管理|{0}")]
        Debug_CacheManage = 30000,
        [Text("数据库缓存|{0}")]
        Debug_DbMemoryCache = 30001,
        [Text("监视值|{0}:{1}")]
        Debug_WatchValue = 30002,
        #endregion
    }
}
