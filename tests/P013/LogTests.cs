using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Xunit;

namespace Tests.P013;

public enum P013Codes
{
    [Text("测试标题|参数{0}与{1}", LangCode.zh_CN)]
    Sample = 7,
}

[Collection(P013App.Name)]
public class LogTests
{
    [Fact]
    public void LogServiceWritesToTheConsoleAndToAFile()
    {
        var dir = Path.Combine(Path.GetTempPath(), "p013-logs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var console = new StringWriter();
        var old = Console.Out;
        Console.SetOut(TextWriter.Synchronized(console));
        try
        {
            // the app's own log service writes to the console; a file provider writes to a folder
            ServicesContainer.GetService<ILogService>().Warn(P013Codes.Sample, "x", "y");
            new LogService(LogLevel.ALL, false, new FileLogProvider(dir, LogFileType.Txt)).Warn(P013Codes.Sample, "x", "y");

            string file = null;
            Assert.True(SpinWait.SpinUntil(() =>
                (file = Directory.GetFiles(dir).FirstOrDefault()) != null && console.ToString().Contains("参数x与y"), 10000));
            Assert.EndsWith("OperationLog.Txt", file);
            Assert.True(SpinWait.SpinUntil(() => ReadShared(file).Contains("警告（Sample）:测试标题,参数x与y"), 10000));
        }
        finally
        {
            Console.SetOut(old);
        }
    }

    private static string ReadShared(string file)
    {
        using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new StreamReader(stream).ReadToEnd();
    }
}
