/*
 * Contract for a persisted workflow entity. It carries identities (a numeric Id, a string Key, a
 * parent id and a template code), a lifecycle state, and a long timestamp for each lifecycle
 * stage. It also holds the model type it maps to and a Save operation.
 */
using System;
using Torlador.Melbetro.Workflow.Engine;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfEntity
    {
        long Id { get; }
        /// <summary>
        /// WfStateDbLoggerService stores this value as the EntityId of a state log.
        /// </summary>
        String Key { get; }
        string ParentId { get; }
        String TemplateCode { get; }


        WfEntityStates State { get; set; }
        long LoadTime { get; set; }
        long StartTime { get; set; }
        long ProcessBeginTime { get; set; }
        long ProcessEndTime { get; set; }
        long HangupTime { get; set; }
        long EndTime { get; set; }
        long StopTime { get; set; }

        Type ModelType { get; }
        void SetModelType(Type modelType);

        void Save();
    }
}
