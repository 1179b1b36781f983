/*
 * One state-log entry: the state's code, its display text and a message. WfSelfEntity fills one
 * with the enum name, its text and an exit or enter note on each transition.
 */
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Workflow.Engine
{
    class WfLog : ILogData
    {
        public string StateCode
        {
            get;
            set;
        }

        public string StateText
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public WfLog()
        {

        }

        public WfLog(string code,string text, string message)
        {
            this.StateCode = code;
            this.StateText = text;
            this.Message = message;
        }
    }
}
