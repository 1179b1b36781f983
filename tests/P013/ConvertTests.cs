using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Xunit;

namespace Tests.P013;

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
    public void JsonObjectsReadNullValuesAndWriteValidJson()
    {
        var json = new JsonObject();
        json.Add("child", null);
        json.Add("text", "say \"hi\"\n");
        Assert.Null(json.Get<JsonObject>("child"));
        Assert.Equal("say \"hi\"\n", JsonHelper.FormatJsonString(json.ToString(false)).Get<string>("text"));
    }
}
