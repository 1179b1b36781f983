/*
 * Result codes for admin errors. Each Text label is a zh-CN message, and {0} marks its argument:
 * SysController passes a type name, a method signature or a serialized login URL. Start and End
 * mark the ends of the range.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Admin.Core
{
    internal enum ResultCode
    {
        Start = 0,

        [Text("会话检查|{0}", LangCode.zh_CN)]
        Info_CheckSession = 1,

        [Text("对象不存在|SDK应用配置信息", LangCode.zh_CN)]
        SDKReferenceNotExists = 2,

        [Text("配置信息错误|登录地址未配置", LangCode.zh_CN)]
        SDKReferenceLoginUrlIsNull = 3,

        [Text("配置信息错误|类型{0}不存在", LangCode.zh_CN)]
        SDKReferenceClientTypeNotFound = 4,

        [Text("SDK类型错误|方法{0}不存在", LangCode.zh_CN)]
        SDKClientTypeMethodNotFound = 5,

        [Text("SDK测试登录失败：{0}", LangCode.zh_CN)]
        SDKReferenceTestLoginFail = 6,

        End = 7,
    }
}
