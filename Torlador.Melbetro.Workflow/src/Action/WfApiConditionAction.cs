/*
 * Wraps a call to a URL as a condition action whose handler sends an HTTP request and reports
 * success. The constructor builds the handler from url and method. The request carries only those
 * two values and a form content type, so the JsonObject passed to Execute does not go into it.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Net;
using System;

namespace Torlador.Melbetro.Workflow.Action
{
    public class WfApiConditionAction
    {
        public bool Success{get;private set;}
        public ActionHandler<JsonObject> Handler { get; set; }
       
        public WfApiConditionAction(string url, string method = "POST")
        {
            this.Success = true;
            SetHandler(url, method);
        }

        protected virtual void SetHandler(string url, string method = "POST")
        {
            // With a null url or method no handler is built, and Handler stays as it was.
            if (url != null && method != null)
            {
                // The handler returns true whether the request succeeds or throws, because every
                // exception is swallowed.
                Handler =  delegate (JsonObject obj)
                 {
                     try
                     {
                         HttpRequestData httpReqData = new HttpRequestData();
                         httpReqData.Url = url;
                         httpReqData.Method = method;
                         httpReqData.ContentType = "application/x-www-form-urlencoded;charset=utf-8";

                        HttpRequest http = new HttpRequest();
                         http.GoSearch(httpReqData);
                     }
                     catch (Exception)
                     { }
                     return true;
                 };
            }
        }

        public bool Execute(JsonObject data)
        {
            dynamic rs = null;
            if (Success)
            {
                rs = Handler(data);
            }
            return rs;
        }
    }
}
