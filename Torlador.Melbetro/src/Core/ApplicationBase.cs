/*
 * Base for the framework's application types. Its constructor registers the option with
 * ServicesContainer and builds the core services, choosing the log provider from the
 * ApplicationType each derived class supplies. Its methods fetch encrypted project settings and
 * database configuration from a remote endpoint and decrypt them with a key derived from
 * ProjectKey. ApplicationEntryId is cached in a static field, so every instance in the process
 * shares the first value computed.
 */
using System.Net;
using System.Reflection;
using System.Text.Json;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Security;

namespace Torlador.Melbetro.Core;

public abstract class ApplicationBase
{

    /// <summary>
    /// 程序标识
    /// </summary>
    private static string _appEntryId = "";
    /// <summary>
    /// 程序类型
    /// </summary>
    public abstract ApplicationType ApplicationType { get; }
    /// <summary>
    /// 程序入口注册标识
    /// </summary>
    public string ApplicationEntryId
    {
        get
        {
            // The id is built once and kept in the static field, so a second ApplicationBase
            // object in the same process gets the first one's id.
            if (string.IsNullOrEmpty(_appEntryId))
            {
                // an application hosted in an application domain of its own (a System.Web site) has no entry assembly:
                // the application's own type stands for the entry point there
                var entryType = Assembly.GetEntryAssembly()?.EntryPoint?.DeclaringType ?? GetType();
                // Example: with an entry assembly whose Main sits in a class Program, the string
                // joins that assembly's full name, Program's full name and the value of TypeGuid()
                // for Program as comma-separated key=value pairs.
                _appEntryId = "EntryAssembly=" + entryType.Assembly.FullName + ",EntryPointClass=" + entryType.FullName + ",EntryPointClassGUID=" + entryType.TypeGuid().ToString();
            }
            return _appEntryId;
        }
    }
    /// <summary>
    /// 授权最大日期
    /// </summary>
    public string ExpireAt => ServicesContainer.ExpireAt;
    /// <summary>
    /// 项目Id
    /// </summary>
    public string ProjectId => ServicesContainer.ProjectId;
    /// <summary>
    /// 项目密钥
    /// </summary>
    public string ProjectKey { get; private set; }
    /// <summary>
    /// 应用系统环境
    /// </summary>
    public SystemEnvironment SystemEnvironment { get; set; } = SystemEnvironment.Production;

    public ApplicationBase(ApplicationOption option)
    {
        System.Console.Write($"\r\n\r\n{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Info 】");
        System.Console.ForegroundColor = ConsoleColor.Red;
        System.Console.Write("【应用构造函数】- >>>>>>>>>>>>>>>>>>>>系统启动 Power by MELBETRO Framework<<<<<<<<<<<<<<<<<<\r\n"); System.Console.ResetColor();
        this.ProjectKey = option.ProjectKey;
        // Regist runs before any AddServices call below, and it is passed the entry id computed
        // above.
        ServicesContainer.Regist(option, this.ApplicationEntryId, this.ApplicationType);
        //构建日志服务
        LogService logService = new LogService(option.LogLevel);
        // Only the console branch, and any ApplicationType not listed, registers an
        // ExceptionService; web and Windows applications get a log provider but no exception
        // service here.
        switch (this.ApplicationType)
        {
            case ApplicationType.WebApplication:
                logService.AddInnerServices(new ConsoleLogProvider());
                break;
            case ApplicationType.WinApplication:
                // Windows applications log to text files under a relative logs folder instead of
                // the console.
                logService.AddInnerServices(new FileLogProvider("logs", LogFileType.Txt));
                break;
            case ApplicationType.ConsoleApplication:
            default:
                logService.AddInnerServices(new ConsoleLogProvider());
                // The ExceptionService receives logService directly, before logService itself is
                // added to the container below.
                ServicesContainer.AddServices(new ExceptionService(new ExceptionObjectContainerService(),new ConsoleExceptionHandlerService(logService),new LogExceptionHandlerService()));
                break;
        }
        // Registered after the switch, once its inner provider has been attached.
        ServicesContainer.AddServices(logService);  
        ServicesContainer.AddServices(new ValueRuleCheckService());
        ServicesContainer.AddServices(new CacheChannelHubService());
        ServicesContainer.AddServices(new SerializeHelper());
        ServicesContainer.AddServices(new EncryptService());
        ServicesContainer.AddServices(new OnceStateCodeService("<ONCE_STATE_CODE_KEY>"));
        ServicesContainer.AddServices(new MessageHandlersFactory());
    }

    /// <summary>
    /// 获取项目配置
    /// </summary>
    /// <param name="environment">使用环境</param>
    /// <param name="apiUrl"></param>
    /// <returns></returns>
    public ActionExecuteResult<JsonObject> GetProjectSettings(SystemEnvironment environment = SystemEnvironment.Production,string apiUrl= "http://project-service.example/project/v2/GetProjectSettingShort/{projectid}/{edition}")
    {
          bool success = true;
          string msg = "";
          JsonObject data = new JsonObject();
          try
          {
            // The {projectid} and {edition} placeholders are passed through FormatUrl with
            // ProjectId and the environment's enum name, for example Production.
            if (IsUrl(apiUrl))
            {
                //从远端获取授权信息
                string url = apiUrl.FormatUrl("projectid", ProjectId).FormatUrl("edition",environment.ToString());
                string str ="";
                #region  获取远端授权

                try
                {
                    // The async request is waited on synchronously, so the caller blocks until a
                    // response arrives or the request throws. An exception here is caught and its
                    // message kept in msg.
                    var req = HttpHelper.HttpRequestAsync(url);
                    req.Wait();
                    var rsp = req.Result;
                    if (rsp.Success)
                    {
                        str = rsp.Respone!;
                    }
                    else
                    {
                        success = false;
                        // On a failed response, the response's message goes into str rather than
                        // msg.
                        str = rsp.Message;
                    }
                }
                catch (System.Exception ex)
                {
                    success = false;
                    msg = ex.Message;
                }
                #endregion

                if (success)
                {
                    //获取成功
                    var resp = str!.FormatJsonString();
                    // If the body does not parse to an object, success stays true and the empty
                    // data is returned.
                    if (resp != null)
                    {
                        if (resp.Get<bool>("success"))
                        {
                            // The encrypted payload is the third line of the newline-separated
                            // data field. With fewer than three lines, parts[2] throws
                            // IndexOutOfRangeException, which the outer catch turns into a
                            // failure.
                            string[] parts = resp.Get<string>("data")!.Split('\n');
                            // The AES key is ProjectKey with its hyphens removed, right-padded
                            // with '0' to at least 32 characters. A 36-character hyphenated GUID
                            // string loses four hyphens and is exactly 32 characters, so nothing
                            // is padded; a longer key is not truncated.
                            string pwd = ProjectKey.Replace("-", "").PadRight(32, '0');
                            var encryptService = new EncryptService();
                            data = encryptService.AesDecrypt(parts[2], pwd)!.FormatJsonString();
                        }
                        else
                        {
                            success = false;
                            // When the server's success flag is false, its msg field becomes the
                            // result's message.
                            msg = resp.Get<string>("msg")!;
                        }
                    }
                 }
             }
         }
         catch (System.Exception ex)
         {
             success = false;
             // The outer catch keeps the full exception text, stack trace included, wrapped in
             // brackets.
             msg = "[" + ex.ToString() + "]";
         }
         // The true passed to the constructor is overwritten by the initializer, so Success
         // reflects the steps above.
         return new ActionExecuteResult<JsonObject>(true) { Data = data, Message = msg, Success = success };
    }
    /// <summary>
    /// 获取数据库配置
    /// </summary>
    /// <param name="dbid">数据库Id</param>
    /// <param name="apiUrl">API</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public ActionExecuteResult<JsonObject> GetDatabaseConfig(string dbid, string apiUrl = "http://project-service.example/project/v2/GetDatabaseConfig/{dbid}/{projectid}")
    {
        // Only a null or empty dbid throws; every later failure is reported through the result
        // instead.
        if (string.IsNullOrEmpty(dbid))
        {
            throw new ArgumentNullException(nameof(dbid));
        }
        bool success = true;
        string msg = "";
        JsonObject data = new JsonObject() ;
        try
        {
            // The {projectid} and {dbid} placeholders are filled the same way, and the response is
            // fetched with the synchronous WebRequest API and read as UTF-8.
            if (IsUrl(apiUrl))
            {
               //从远端获取数据库配置
                var req = WebRequest.Create(apiUrl.FormatUrl("projectid", this.ProjectId).FormatUrl("dbid", dbid));
                string str = "";
                #region  数据库配置
                try
                {
                    using (StreamReader reader = new StreamReader(req.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        str = reader.ReadToEnd();
                    }
                }
                catch (System.Exception ex)
                {
                    success = false;
                    msg = ex.Message;
                }
                #endregion
                // Here the body is deserialized with System.Text.Json rather than
                // FormatJsonString. A body that is not valid JSON throws, which ends in the outer
                // catch.
                if (success)
                {
                    //获取成功
                    var resp = JsonSerializer.Deserialize<JsonObject>(str, (JsonSerializerOptions?)null);
                    if (resp != null)
                    {
                        if (resp.Get<bool>("success"))
                        {
                            // Unlike the project settings, the database configuration is the
                            // second line of the data field. It is decrypted with the same
                            // hyphen-stripped, zero-padded key.
                            string[] parts = resp.Get<string>("data")!.Split('\n');
                            string pwd = ProjectKey.Replace("-", "").PadRight(32, '0');
                            var encryptService = new EncryptService();
                            data = encryptService.AesDecrypt(parts[1], pwd)!.FormatJsonString();
                        }
                        else
                        {
                            success = false;
                            msg = resp.Get<string>("msg")!;
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            success = false;
            msg = "[" + ex.ToString() + "]";
        }
        return new ActionExecuteResult<JsonObject>(true) { Data = data, Message = msg, Success = success };
    }
    /// <summary>
    /// 数据解密
    /// </summary>
    /// <param name="str">密文</param>
    /// <param name="pwd">密钥</param>
    /// <returns></returns>
    public string Decrypt(string str,string pwd="")
    {
        string keyPwd = pwd;
        // Without an explicit pwd, each hyphen in ProjectKey becomes '9' and the first 32
        // characters are kept, so a 36-character hyphenated GUID string keeps 32 of its 36
        // characters. A ProjectKey shorter than 32 characters makes Substring throw
        // ArgumentOutOfRangeException. This key is derived differently from the one used for the
        // remote payloads above.
        if (string.IsNullOrEmpty(keyPwd))
        {
            keyPwd = this.ProjectKey.Replace("-", "9").Substring(0,32);
        }
        var encryptService = new EncryptService();
        return encryptService.AesDecrypt(str,keyPwd);
    }
    /// <summary>
    /// 数据加密
    /// </summary>
    /// <param name="str">原文</param>
    /// <param name="pwd">密钥</param>
    /// <returns></returns>
    public string Encrypt(string str,string pwd="")
    {
        string keyPwd = pwd;
        // Derives the same default key as Decrypt when pwd is empty.
        if (string.IsNullOrEmpty(keyPwd))
        {
            keyPwd = this.ProjectKey.Replace("-", "9").Substring(0, 32);
        }
        var encryptService = new EncryptService();
        return encryptService.AesEncrypt(str, keyPwd);
    }

    internal static bool IsUrl(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        // The prefix check is case-insensitive; null or empty input returns false before ToLower
        // is reached.
        return str.ToLower().StartsWith("http://") || str.ToLower().StartsWith("https://");
    }

}
