using System.Reflection;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Obroren;

/// <summary>
/// 插件配置类：模板服务（TemplateEngineService）记录日志所用的数据库会话
/// </summary>
public class Config
{
    static OrmMetaPlugin _config;

    /// <summary>
    /// 获取插件配置对象；Initial 之前为 null
    /// </summary>
    public static OrmMetaPlugin GetConfig() => _config;

    /// <summary>
    /// 插件初始化：注册引擎、文件与模板服务（ObrorenV8.Initial）。只有第一次调用生效，之后返回第一次的结果。
    /// </summary>
    /// <param name="dbSession">数据库会话对象</param>
    /// <param name="obrorenUrl">Obroren 引擎脚本地址</param>
    public static OrmMetaPlugin Initial(IDBSession dbSession, string obrorenUrl = "")
    {
        if (_config == null)
        {
            ObrorenV8.Initial(obrorenUrl);
            _config = new OrmMetaPlugin(Assembly.GetExecutingAssembly(), "Obroren模板服务", dbSession, true, typeof(IBizObject));
        }
        return _config;
    }
}
