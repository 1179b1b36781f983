/*
 * Serializable settings record for a subscribed app, exposed through IWxApp. It reports the WxApp
 * type, uses Name as UnionAppName, ClientId as UnionAppId and EndTime as ExpireAt, and casts the
 * int AccessLevel to ApiAccessLevel. Serialization is reflective and keyed by property name:
 * GetObjectData writes every public property, and the serialization constructor restores each one
 * with a setter. One static property list, filled on first use, serves both paths.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS.Entities;

[Serializable]
internal class WxMpInfo : IWxApp
{
    /// <summary>
    /// Reflection is done once per process: the first call to either serialization path fills this,
    /// and all instances share it.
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
    public int                   AccessLevel        { get; set; }   //访问权限等级
    public int                   StartTime          { get; set; }   //订阅起始时间
    public int                   EndTime            { get; set; }   //订阅截止时间
    public bool                  IsClosed           { get; set; }   //是否暂停服务
    public bool                  CheckIp            { get; set; }   //是否校验IP
    public bool                  CheckController    { get; set; }   //是否校验控制器权限
    public string[]              IpList             { get; set; }   //临时IP
    public string[]              AuthControllers    { get; set; }   //授权控制器列表

    //////////////////////////////////////////////////////////
    /// 以上属性请勿修改，跟订阅应用库DD_SubscribeApp中的字段一一对应。
    /// 如果确实需要新增属性，需要在SubscribeApp类中同步添加。
    //////////////////////////////////////////////////////////
    
    public string UnionAppId => this.ClientId;

    public UnionAppStatus Status { get; set; }

    string IUnionApp.UnionAppName => this.Name;

    /// <summary>
    /// This is a fixed value with no stored field, so every instance reports WxApp regardless of
    /// its data.
    /// </summary>
    UnionAppType IUnionApp.UnionAppType => UnionAppType.WxApp;

    /// <summary>
    /// For example, an AccessLevel of 3 yields (ApiAccessLevel)3; values without a named member are
    /// not rejected.
    /// </summary>
    WebApi.ApiAccessLevel IUnionApp.AccessLevel => (WebApi.ApiAccessLevel)this.AccessLevel;

    int IUnionApp.ExpireAt => this.EndTime;

    public WxMpInfo()
    {}

    /// <summary>
    /// Serialization constructor: it rebuilds the object by reading each writable public property's
    /// value from info under that property's name, converted to the property's type.
    /// </summary>
    public WxMpInfo(SerializationInfo info, StreamingContext context)
    {
        if (_list == null)
        {
            _list = this.GetType().GetProperties();
        }

        foreach (PropertyInfo pi in _list)
        {
            // Explicit-interface properties are absent from the list, since GetProperties returns
            // only public properties; UnionAppId has no setter and is skipped.
            if (!pi.CanWrite) continue;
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
            // Every public property is written, including Status, LastUpdateTime and the read-only
            // UnionAppId; loading skips UnionAppId, which comes back through ClientId.
            info.AddValue(pi.Name, pi.GetValue(this, null));
        }
    }

}
