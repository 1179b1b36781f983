/*
 * Pairs a view name with its data model as a service reply. ToString is the one from object, so it
 * gives the type's full name.
 */
namespace Torlador.Melbetro.Web
{
    public class ResponseView : IResponseResult
    {
        public string UIView { get; set; }
        public object DataModel { get; set; }
        public ResponseView(string view, object data)
        {
            this.UIView = view;
            this.DataModel = data;
        }
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
