/*
 * Hosts a console application. Create builds a single process-wide instance and a default .NET
 * generic host builder, Build lets the caller configure that builder, and Run builds and runs the
 * host. Create must come first, because Build and Run use the static builder it sets.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Torlador.Melbetro.Core;

/// <summary>
/// 表示控制台应用程序基础类
/// </summary>
public class ConsoleApplication : ApplicationBase
{
    public override ApplicationType ApplicationType => ApplicationType.ConsoleApplication;
    private static ConsoleApplication _instance;

    private static IHostBuilder _host;
    public ConsoleApplication(ApplicationOption option)
        : base(option)
    {
    }

    /// <summary>
    /// 单例
    /// </summary>
    public static ConsoleApplication Instance => _instance;

    /// <summary>
    /// 构建控制台应用程序
    /// </summary>
    /// <param name="option">应用配置</param>
    /// <param name="args">参数</param>
    public static ConsoleApplication Create(ApplicationOption option,  params string[] args)
    {
        // A second Create returns the existing instance and ignores its option and args.
        if (_instance != null) { return _instance; }
        _instance = new ConsoleApplication(option);
        //App主机
        _host = Host.CreateDefaultBuilder(args);
        return _instance;
    }

    /// <summary>
    /// 应用构建
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public ConsoleApplication Build(Action<IHostBuilder> action)
    {
        // Hands the shared builder to the caller and returns this, so calls can be chained.
        action.Invoke(_host);
        return this;
    }

    /// <summary>
    /// 运行应用方法
    /// </summary>
    public void Run()
    {
            var app = _host.Build();
            // Blocks until the host shuts down.
            app.Run();
    }
    /// <summary>
    /// AppSettings.json配置文件
    /// </summary>
    /// <param name="configFile"></param>
    /// <returns></returns>
    public static IConfigurationRoot GetAppSettings(string configFile="appsettings.json")
    {
        // Environment variables are added after the JSON file, so they override its values. A
        // missing file is allowed, and file edits reload the configuration.
        var builder = new ConfigurationBuilder()
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile(configFile, optional: true, reloadOnChange: true)
            .AddEnvironmentVariables();
        return builder.Build();
    }
}
