/*
 * Job content that keeps message keys as one comma-separated string.
 */
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.Message.Contents
{
    public class PublishMessageJob : ContentBase
    {
        /// <summary>
        /// Empty entries are dropped, so an empty MessageKeys gives an empty array.
        /// </summary>
        public string[] MessageKeyList => MessageKeys.Split(',', StringSplitOptions.RemoveEmptyEntries);

        public string MessageKeys { get; set; } = "";

        public PublishMessageJob()
        {
        }
    }
}
