using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Message;
using Xunit;

namespace Tests.P013;

public class P013Note : SubscribeMessage
{
    public override bool DefaultReceipt { get; set; }
    public string Text { get; set; } = "";
    public int Count { get; set; }
    public override string GetText() => Text;
}

[Collection(P013App.Name)]
public class ConvertTests
{
    [Fact]
    public void ValuesConvertToTheTargetTypeOrTheDefault()
    {
        Assert.Equal(12, "12".ConvertTo<int>(0));
        Assert.Equal(5, "abc".ConvertTo<int>(5));
        Assert.Equal(new DateTime(2024, 3, 7, 10, 20, 30), "2024-03-07 10:20:30".ConvertTo<DateTime>(default));
        var ms = new DateTime(2024, 3, 7, 10, 20, 30).ToLongTimeStamp();
        Assert.Equal(new DateTime(2024, 3, 7, 10, 20, 30), ms.ToString().ConvertTo<DateTime>(default));
        Assert.Equal(3, "{\"a\":3}".ConvertTo<JsonObject>(null).Get<int>("a"));
    }

    [Fact]
    public void NumbersAndFlagsConvertToEveryIntegerAndFloatType()
    {
        Assert.Equal((sbyte)-3, (-3).ConvertTo<sbyte>(0));
        Assert.Equal((ushort)7, 7L.ConvertTo<ushort>(0));
        Assert.Equal(12u, "12".ConvertTo<uint>(0u));
        Assert.Equal(5ul, 5.9.ConvertTo<ulong>(0ul));
        Assert.Equal((byte)200, 200.ConvertTo<byte>(0));
        Assert.Equal('x', "x".ConvertTo<char>(' '));
        Assert.Equal(1u, true.ConvertTo<uint>(0u));
        Assert.Equal(1L, true.ConvertTo<long>(0L));
        Assert.Equal((short)1, "true".ConvertTo<short>(0));
        Assert.Equal(1f, true.ConvertTo<float>(0f));
    }

    [Fact]
    public void AMessageBodyKeepsACommaAndAColonInItsText()
    {
        var body = new MessageEntity(new P013Note { Text = "a, b:c", Count = 2 }, MessageFromHostType.Client).GetBody<P013Note>();
        Assert.Equal("a, b:c", body.Text);
        Assert.Equal(2, body.Count);
    }

    [Fact]
    public void JsonObjectsReadNullValuesAndWriteValidJson()
    {
        var json = new JsonObject();
        json.Add("child", null);
        json.Add("text", "say \"hi\"\n");
        Assert.Null(json.Get<JsonObject>("child"));
        Assert.Equal("say \"hi\"\n", JsonHelper.FormatJsonString(json.ToString(false)).Get<string>("text"));
    }
}
