using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Xunit;

namespace Tests.P013;

[Collection(P013App.Name)]
public class ExceptionTests
{
    [Fact]
    public async Task SubmittedExceptionsReachTheHandlerOnce()
    {
        var service = ServicesContainer.GetService<IExceptionService>();
        service.ClearAllExceptions();

        var record = new ExceptionHook<P013Codes>(P013Codes.Sample, "a", "b").Submit(OperationType.CommitAndError);

        Assert.Contains("测试标题(Sample):参数a与b", record);
        Assert.True(service.HasExceptions());
        ExceptionObject[] handled = null;
        await service.HandleAsync(list => { handled = list; return new ExceptionHandleResult(false, null); });
        Assert.Equal(7, Assert.Single(handled).CodeValue);
        Assert.False(service.HasExceptions());
    }

    [Fact]
    public void ThrowRaisesTheFormattedText()
    {
        var ex = Assert.Throws<System.Exception>(() => new ExceptionHook<P013Codes>(P013Codes.Sample, "1", "2").Throw());
        Assert.Equal("(Sample)测试标题|参数1与2", ex.Message);
    }
}
