/*
 * Holds the url, method and form body that HttpRequestTimerProvider reads to send one HTTP
 * request.
 */
namespace Torlador.Melbetro.Job.Contents
{
    public class HttpRequestJob : ContentBase
    {
        public string Url
        {
            get;set;
        }
        public string Method
        {
            get;set;
        }
        public string FormData
        {
            get;set;
        }
    }
}
