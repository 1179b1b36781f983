/*
 * A job content holding message keys as one comma-separated string; for example "a,,b" yields the
 * list ["a", "b"].
 */
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.MessageContents;

/// <summary>
/// 发布消息作业
/// </summary>
public class PublishMessageJob : ContentBase
{
    public PublishMessageJob() : base()
    {

    }

    public string MessageKeys { get; set; } = "";

    public string[] MessageKeyList => MessageKeys.Split(',', System.StringSplitOptions.RemoveEmptyEntries);
}
