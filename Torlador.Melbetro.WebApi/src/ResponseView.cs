/*
 * Pairs a view name with the data model to render it with; ToString is left to the default object
 * behaviour.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    public class ResponseView : IResponseResult
    {
        public string? UIView { get; set; }

        public object? DataModel { get; set; }

        public ResponseView(string view, object data)
        {
            UIView = view;
            DataModel = data;
        }

        public override string ToString()
        {
            return base.ToString()!;
        }
    }
}
