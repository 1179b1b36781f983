/*
 * Serializable settings record for a subscribed app, exposed through IWxApp. UnionAppId and
 * UnionAppName map to ClientId and Name, ExpireAt maps to EndTime, AccessLevel is cast to
 * ApiAccessLevel, and the app type is fixed at WxApp. Serialization goes through reflection:
 * GetObjectData stores each public property under its name, and the serialization constructor
 * reads back each writable one. Both paths share one property list cached in a static field.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS.Entities;

[Serializable]
internal class WxAppInfo : IWxApp
{
    /// <summary>
    /// Whichever of GetObjectData or the serialization constructor runs first fills this list, and
    /// every instance reuses it afterwards.
    /// </summary>
    [NonSerialized] private static PropertyInfo[]  _list;
    public          long LastUpdateTime { get; set; }

    //////////////////////////////////////////////////////////
    /// 以下属性请勿修改，跟订阅应用库DD_SubscribeApp中的字段一一对应。
    /// 如果确实需要新增属性，需要在SubscribeApp类中同步添加。
    //////////////////////////////////////////////////////////

    public long                  Id                 { get; set; }   //订阅应用ID
    public string                Key                { get; set; }   //订阅应用主键
    public string                MerchKey           { get; set; }   //商户主键
    public string                WxAppId            { get; set; }   //公众号APPID
    public string                ClientId           { get; set; }   //应用ID
    public string                Name               { get; set; }   //应用名称
    public string                ShortName          { get; set; }   //应用名称缩写
    public string                Logo               { get; set; }   //应用LOGO地址
    public LangCode              Lang               { get; set; }   //界面语言代码
    public bool                  IsClosed           { get; set; }   //是否暂停服务
    public int                   AccessLevel        { get; set; }   //访问权限等级
    public int                   StartTime          { get; set; }   //订阅起始时间
    public int                   EndTime            { get; set; }   //订阅截止时间
    public bool                  CheckIp            { get; set; }   //是否校验IP
    public bool                  CheckController    { get; set; }   //是否校验控制器权限
    public string[]              IpList             { get; set; }   //临时IP
    public string[]              AuthControllers    { get; set; }   //授权控制器列表

    //////////////////////////////////////////////////////////
    /// 以上属性请勿修改，跟订阅应用库DD_SubscribeApp中的字段一一对应。
    /// 如果确实需要新增属性，需要在SubscribeApp类中同步添加。
    //////////////////////////////////////////////////////////
    
    public string UnionAppId => this.ClientId;

    /// <summary>
    /// Status and LastUpdateTime are public settable properties too, so they are stored and loaded
    /// with the listed fields.
    /// </summary>
    public UnionAppStatus Status { get; set; }

    string IUnionApp.UnionAppName => this.Name;

    UnionAppType IUnionApp.UnionAppType => UnionAppType.WxApp;

    /// <summary>
    /// This is a plain enum cast: a stored 2 becomes (ApiAccessLevel)2, and a number with no named
    /// member passes through unchecked.
    /// </summary>
    WebApi.ApiAccessLevel IUnionApp.AccessLevel => (WebApi.ApiAccessLevel)this.AccessLevel;

    int IUnionApp.ExpireAt => this.EndTime;

    public WxAppInfo()
    {}

    /// <summary>
    /// Every settable public property must appear in the stored data, so old payloads fail to load after a
    /// property is added.
    /// </summary>
    public WxAppInfo(SerializationInfo info, StreamingContext context)
    {
        if (_list == null)
        {
            _list = this.GetType().GetProperties();
        }

        foreach (PropertyInfo pi in _list)
        {
            // Setter-less properties such as UnionAppId are listed by GetProperties and skipped.
            if (!pi.CanWrite)
            {
                continue;
            }

            // Values are matched by property name, not by position, so reordering the declarations
            // leaves stored data loadable.
            pi.SetValue(this, info.GetValue(pi.Name, pi.PropertyType));
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        if (_list == null)
        {
            _list = this.GetType().GetProperties();
        }

        foreach (PropertyInfo pi in _list)
        {
            // UnionAppId is written here although loading skips it; it comes back through
            // ClientId.
            info.AddValue(pi.Name, pi.GetValue(this, null));
        }
    }

}
