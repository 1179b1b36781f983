/*
 * Handles JobActionMessage messages on the job host. It checks that a job key is present, converts
 * the message's action to a JobActionType, and hands the key, action and text to the timer job
 * action service's queue. A message is reported as handled once it is queued. No response message
 * is built.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job.Messages;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Job.Handlers
{
    [MyClass(description: "JobActionMessage消息调度处理服务", type: MyClassAttribute.ClassType.MessageHnadler)]
    public class JobActionMessageHandler : BaseMessageHandlerService<JobActionMessage>
    {
        public override HostType HostType => HostType.JobHost;

        public JobActionMessageHandler():base()
        {
        }

        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, JobActionMessage msg, IMessageSendChannel sendChannel)
        {
            MessageEntity responseMessageEntity = null;

            // A missing key fails at once, before the action service is resolved.
            if (string.IsNullOrEmpty(msg.JobKey))
            {
                return await Task.FromResult(new MessageHandleResult<JobActionMessage>(false, "未设置JobKey属性", null));
            }

            var _actionService = GetService<ITimerJobActionService>();
            // Unknow is the default given to ConvertTo. The result is queued without any further
            // check here.
            JobActionType action = msg.Action.ConvertTo(JobActionType.Unknow);
            string JobKey = msg.JobKey;
            string text = msg.Text;
            _actionService.PutJobToQueue(JobKey, action, text);

            return await Task.FromResult(new MessageHandleResult<JobActionMessage>(true, "", responseMessageEntity));
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
