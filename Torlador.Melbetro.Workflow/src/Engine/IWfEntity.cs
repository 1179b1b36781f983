/*
 * Declares the stored record of one workflow instance: identity and parent, template code, its
 * WfEntityStates lifecycle state, a long timestamp for each lifecycle step, and the model type,
 * persisted through Save.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.Engine
{
    public interface IWfEntity  
    {
        long Id { get; }
        string Key { get; }
        string ParentId { get; }
        string TemplateCode { get; }
        WfEntityStates State { set; get; }
        long LoadTime { set; get; }
        long StartTime { set; get; }
        long ProcessBeginTime { set; get; }
        long ProcessEndTime { set; get; }
        long HangupTime { set; get; }
        long EndTime { set; get; }
        long StopTime { set; get; }
        Type ModelType { get; }

        void SetModelType(Type modelType);
        void Save();
    }
}
