using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.WebApi.AOP;

namespace Torlador.Melbetro.WebApi_Demo.Services.Aops;

/// <summary>
/// AOP-事件
/// </summary>
[ApiAop("aop/ctrl")]
public class Events : IApiAopService
{
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="context">Action执行过滤器上下文</param>
    /// <returns></returns>
    [ApiAopActionName("init", ApiAopActionExecuteType.Executing)]
    public object Init(ActionExecutingContext context)
    {
        // Items.Add throws if "init" is already present, so two before-handlers on one request
        // that both run this would fail the second.
        context.HttpContext.Items.Add("init", 1);
        return null;
    }

    /// <summary>
    /// 处理
    /// </summary>
    /// <param name="context">Action执行过滤器上下文</param>
    /// <returns></returns>
    [ApiAopActionName("handle", ApiAopActionExecuteType.Executed)]
    public void Handle(ActionExecutedContext context)
    {
        // The item is absent if the before-handler did not run for this request, because it registers
        // under "aop/ctrl/init" while this reads from "aop/ctrl/handle"; a request hits only one
        // of those paths.
        var init = context.HttpContext.Items["init"] as int?;
        if (init == 1 && context.Exception == null)
        {
            // Replaces whatever the action returned when the action did not throw; result is null.
            context.Result = new ObjectResult(new {code = 200, msg = "操作成功" , result = (string)null });
        }
    }
}


/// <summary>
/// AOP-类型事件
/// </summary>
[ApiAop(nameof(AOP_ActionName))]
public class AopTypeEvents : IApiAopService
{
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="context">Action执行过滤器上下文</param>
    /// <returns></returns>
    [ApiAopActionName("init", ApiAopActionExecuteType.Executing)]
    public object Init(ActionExecutingContext context)
    {
        // Path key here is the literal text "AOP_ActionName" from nameof, so it registers
        // "aop_actionname/init".
        context.HttpContext.Items.Add("init", 1);
        return null;
    }

    /// <summary>
    /// 处理
    /// </summary>
    /// <param name="context">Action执行过滤器上下文</param>
    /// <returns></returns>
    [ApiAopActionName("handle", ApiAopActionExecuteType.Executed)]
    public void Handle(ActionExecutedContext context)
    {
        var init = context.HttpContext.Items["init"] as int?;
        if (init == 1)
        {
            // Unlike Events, this replaces the result even when the action threw, and has no result field.
            context.Result = new ObjectResult(new { code = 200, msg = "操作成功2" });
        }
    }
}
