/*
 * Data record of a workflow's own lifecycle: the current WfSeflEntityState plus one long timestamp
 * per lifecycle step, which WfSelfEntity's action methods fill through ToLongTimeStamp. The
 * WfTemplate attribute ties it to WfSelfEntity.
 */
using Torlador.Melbetro.Workflow.Attributes;

namespace Torlador.Melbetro.Workflow.Engine
{
    [WfTemplate(typeof(WfSelfEntity))]
    class WfSelf : IWfData
    {
        public string Key { get; set; }

        /// <summary>
        /// WfSelfEntity reports this enum value, cast to int, as its workflow state.
        /// </summary>
        public WfSeflEntityState State { get; set; }

        public long LoadTime
        {
            get;
            set;
        }

        public long StartTime
        {
            get;
            set;
        }

        public long ProcessBeginTime
        {
            get;
            set;
        }

        public long ProcessEndTime
        {
            get;
            set;
        }

        public long HangupTime
        {
            get;
            set;
        }

        public long EndTime
        {
            get;
            set;
        }     

        public long StopTime
        {
            get;
            set;
        }
    }
}
