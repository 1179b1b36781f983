/*
 * Defines an action over JsonObject data whose handler sends an HTTP request to the URL and method
 * given at construction. Condition actions can run before or after it. The typed Handler is a view
 * over the base object[] handler, and the conditions hook into the base events through e.Success.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Net;

namespace Torlador.Melbetro.Workflow.Action
{
    public class WfApiAction : WfAction<JsonObject>
    {
        
        public string Url { set; get; }
        public string Method { set; get; }

        public new ActionHandler<JsonObject> Handler
        {
            get
            {
                // Packs the single argument into a one-element array for the base handler.
                return (args) => base.Handler(new object[] { args });
            }
            set
            {
                // The first array element is cast with as, so an element that is not a JsonObject
                // reaches the handler as null.
                base.Handler = (args) => value(args[0] as JsonObject);
            }
        }

        public WfApiAction(string name, string url, string method = "POST")
            : base(name, false, false)
        {
            SetHandler(url, method);
        }

        public void AddBeforeAction(WfApiConditionAction action)
        {
            // Each call adds another subscriber. Once Success is false or Data is null, later
            // conditions are skipped and Success stays false.
            BeforeActions += (sender, e) =>
            {
                if (e.Success && e.Data != null)
                {
                    e.Success = action.Execute(e.Data);
                }
            };
        }

        public void AddAfterAction(WfApiConditionAction action)
        {
            AfterActions += (sender, e) =>
            {
                if (e.Success && e.Data != null)
                {
                    e.Success = action.Execute(e.Data);
                }
            };
        }

        private void SetHandler(string url, string method)
        {
            // With a null url or method, no handler is assigned.
            if (method != null && url != null)
            {
                Handler = (obj) =>
                {
                    try
                    {
                        var request = new HttpRequest();
                        request.GoSearch(new HttpRequestData
                        {
                            Url = url,
                            Method = method,
                            ContentType = "application/x-www-form-urlencoded;charset=utf-8"
                        });
                    }
                    catch (System.Exception)
                    {
                    }
                    return true;
                };
            }
        }
    }
}
