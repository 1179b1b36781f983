/*
 * Holds the string keys of a generic workflow record. The WfTemplate attribute ties this data type
 * to WfCommonEntity, and a WfTemplate reads that attribute to find its entity type.
 */
using Torlador.Melbetro.Workflow.Attributes;

namespace Torlador.Melbetro.Workflow.Engine
{
    [WfTemplate(typeof(WfCommonEntity))]
    class WfCommonData : IWfData
    {
       
        public string Key { get; set; }

        public string FormModelType
        {
            get;
            set;
        }

        public string FormObjectKey
        {
            get;
            set;
        }

        public string TemplateKey
        {
            get;
            set;
        }

    }
}
