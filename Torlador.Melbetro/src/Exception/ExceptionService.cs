/*
 * Collects ExceptionObject records into a concurrent dictionary supplied by
 * IExceptionObjectContainerService and later hands them to the registered IExceptionHandlerService
 * providers. The Submit overloads turn an enum error code into formatted text, split an optional
 * title from it, build an ExceptionObject and store it under its Id. The Throw operation type
 * instead throws at once and stores nothing. HandleAsync drains the stored records and, through
 * the base class ExecuteAction, gives them to handlers by operation type. Dispose runs
 * HandleAsync, clears what remains and then disposes the base.
 */
using System;
using System.Linq;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.Exception;

/// <summary>
/// 异常处理服务
/// </summary>
public class ExceptionService : ExecutorServicesFactoryBase<IExceptionHandlerService, ExceptionHandleResult>, IExceptionService
{
    /// <summary>
    /// 监控信息
    /// </summary>
    public override Core.IMonitorInfo GetMonitorInfo()
    {
        return new Core.MonitorInfo(this);
    }
    private IExceptionObjectContainerService _containerService;

    /// <summary>
    /// 获取服务生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Session;

    /// <summary>
    /// 获取或设置异常处理服务的执行策略
    /// </summary>
    public override ServiceExecutePolicy ExecutePolicy { get; set; } = ServiceExecutePolicy.All;

    /// <summary>
    /// 创建异常处理类
    /// </summary>
    /// <param name="containerService">异常容器服务</param>
    /// <param name="handleServices">实现 IExceptionHandlerService接口的异常处理提供程序列表</param>
    public ExceptionService(IExceptionObjectContainerService containerService, params IExceptionHandlerService[] handleServices) : base(handleServices)
    {
        // The container service is required because every store and query goes through it; if it
        // returns a null container, those calls store nothing and report no exceptions.
        if (containerService == null)
        {
            throw new ArgumentNullException(nameof(containerService));
        }
        _containerService = containerService;
    }

    /// <summary>
    /// 提交异常
    /// </summary>
    /// <typeparam name="T">错误码类型</typeparam>
    /// <param name="code">错误码</param>
    /// <param name="args">格式化参数值</param>
    /// <returns>异常记录(@链接)</returns>
    public string Submit<T>(T code, params string[] args) where T : Enum
    {
        // Defaults to CommitAndError and the System source, so the default title becomes the
        // system-error one.
        return Submit(code, OperationType.CommitAndError, LogSource.System, args);
    }

    /// <summary>
    /// 提交异常
    /// </summary>
    /// <typeparam name="T">错误码类型</typeparam>
    /// <param name="code">错误码</param>
    /// <param name="opType">操作类型</param>
    /// <param name="args">格式化参数值</param>
    /// <returns>异常记录(@链接)</returns>
    public string Submit<T>(T code, OperationType opType, params string[] args) where T : Enum
    {
        // Unlike the overload without an operation type, this one marks the source as Operation.
        return Submit(code, opType, LogSource.Operation, args);
    }

    /// <summary>
    /// 提交异常
    /// </summary>
    /// <typeparam name="T">错误码类型</typeparam>
    /// <param name="code">错误码</param>
    /// <param name="source">来源类型</param>
    /// <param name="opType">操作类型</param>
    /// <param name="args">格式化参数值</param>
    /// <returns>异常记录(@链接)</returns>
    public string Submit<T>(T code, OperationType opType, LogSource source, params string[] args) where T : Enum
    {
        // The text comes from the code's resource entry in the zh_CN language, filled in with
        // args.
        var err = EnumsContainer.FormatResultCodeText(code, LangCode.zh_CN, args);
        if (opType == OperationType.Throw)
        {
            // Throw skips storage and handlers entirely; the message is the code name in
            // parentheses followed by the formatted text.
            throw new System.Exception($@"({code.ToString()}){err}");
        }

        //默认标题
        var title = source == LogSource.System ? "系统异常" : "操作失败";
        var content = err;

        //提取资源xml抛出异常描述配置中是否有自定义的标题，在后端代码抛出异常中为"|"链接，标题和内容见管道分开即可
        var errs = err.Split('|', StringSplitOptions.RemoveEmptyEntries);
        // Only the first two non-empty pieces are used: "Save failed|Disk full|x" gives title
        // "Save failed" and content "Disk full". "|Disk full" splits into one piece, so the
        // default title stays and the content keeps the whole text, bar included.
        if (errs.Length > 1)
        {
            title = errs[0];
            content = errs[1];
        }

        // The code name and the value ConvertTo yields for it go to the string overload, which
        // builds and stores the record.
        return Submit(code.ToString(), code.ConvertTo(0), title, content, opType, source);
    }

    /// <summary>
    /// 提交异常
    /// </summary>
    /// <param name="code">错误码</param>
    /// <param name="codeValue">错误码值</param>
    /// <param name="title">标题</param>
    /// <param name="content">内容</param>
    /// <param name="type">异常类型</param>
    /// <param name="source">来源类型</param>
    /// <returns>异常记录(@链接)</returns>
    public string Submit(string code, int codeValue, string title, string content, OperationType type = OperationType.CommitAndError, LogSource source = LogSource.System)
    {
        var exception = new ExceptionObject(code, codeValue, title, content, type, source);
        AddExceptionObject(exception);
        // The record's ToString form is what callers receive as the reference to the stored
        // exception.
        return exception.ToString();
    }

    /// <summary>
    /// 添加一个异常对象
    /// </summary>
    /// <param name="exception">异常对象</param>
    protected virtual void AddExceptionObject(ExceptionObject exception)
    {
        if (exception == null)
        {
            return;
        }

        var dic = _containerService.GetContainer();

        // With no container the record is dropped; TryAdd keeps an existing entry with the same Id
        // instead of replacing it.
        dic?.TryAdd(exception.Id, exception);
    }

    /// <summary>
    /// 检查是否存在异常
    /// </summary>
    /// <returns></returns>
    public bool HasExceptions()
    {
        var dic = _containerService.GetContainer();

        // True only when a container exists and holds at least one record.
        return dic is { Count: > 0 };

    }

    /// <summary>
    /// 获取所有的异常集合
    /// </summary>
    /// <param name="remove">获取后是否移除</param>
    /// <returns></returns>
    public ExceptionObject[] GetExceptions(bool remove = false)
    {
        var list = Array.Empty<ExceptionObject>();

        var dic = _containerService.GetContainer();

        if (dic is { Count: > 0 })
        {
            try
            {
                // Takes a snapshot of the values; if copying fails, the error is logged under S906
                // and an empty array is returned, so nothing is removed either.
                list = dic.Values.ToArray();
            }
            catch (System.Exception ex)
            {
                this.LogError(MetaCodes.S906, ex.ToString());
            }

            if (remove)
            {
                foreach (var exception in list)
                {
                    if (exception != null)
                    {
                        // Removing by key and value deletes the entry only while its Id still maps
                        // to an equal object, so a different record stored under that Id after the
                        // snapshot stays.
                        dic.TryRemove(new System.Collections.Generic.KeyValuePair<string, ExceptionObject>(exception.Id, exception));
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// 清除指定异常
    /// </summary>
    /// <param name="exceptions">异常对象列表</param>
    public virtual void ClearExceptions(ExceptionObject[] exceptions)
    {
        var dic = _containerService.GetContainer();

        if (dic != null)
        {
            foreach (var exception in exceptions)
            {
                // Uses the same key-and-value removal as GetExceptions; records already gone are
                // skipped.
                dic.TryRemove(new System.Collections.Generic.KeyValuePair<string, ExceptionObject>(exception.Id, exception));
            }
        }
    }

    /// <summary>
    /// 清除所有异常
    /// </summary>

    public virtual void ClearAllExceptions()
    {
        var dic = _containerService.GetContainer();

        dic?.Clear();
    }

    /// <summary>
    /// 异步执行异常处理逻辑
    /// </summary>
    /// <returns></returns>
    public async Task<ExceptionHandleResult> HandleAsync()
    {
        _ = Array.Empty<ExceptionObject>();

        var hangup = false;
        object data = null;
        // Records are removed from the container before handling, so a later call does not see
        // them again.
        var _list = GetExceptions(true);

        // ExecuteAction from the base class supplies handlers to this callback; each call walks
        // the whole snapshot with the handler it is given.
        ExecuteAction(handler =>
        {
            ExceptionHandleResult? result = null;
            foreach (var exception in _list)
            {
                // Throw goes to handler.Throw, any Hidden type to Hide, and every other type,
                // CommitAndError included, to Commit.
                result = exception.OperationType switch
                {
                    OperationType.Throw => handler.Throw(exception),
                    OperationType.HiddenAndInfo or OperationType.HiddenAndWarn or OperationType.HiddenAndDebug or OperationType.HiddenAndError => handler.Hide(exception),
                    OperationType.CommitAndInfo or OperationType.CommitAndWarn => handler.Commit(exception),
                    _ => handler.Commit(exception)
                };

                // A later hang-up result overwrites the data from an earlier one, so the last
                // hang-up seen decides the returned data; hangup is never reset to false.
                if (result != null && result.HangUp)
                {
                    hangup = true;
                    data = result.ReusltData;
                }
            }
            // Hands the last record's result, or null when there were none, back to ExecuteAction;
            // this method's own result is built from hangup and data instead.
            return result;
        });

        // Everything above runs synchronously, so the returned task is already complete.
        return await Task.FromResult(new ExceptionHandleResult(hangup, data));
    }

    /// <summary>
    /// 异步执行异常处理逻辑
    /// </summary>
    /// <param name="handler">异常托管处理方法</param>
    /// <returns></returns>
    public async Task<ExceptionHandleResult> HandleAsync(ExceptionHandleDelegate handler)
    {
        // The delegate receives the drained records, possibly an empty array, and its result is
        // returned unchanged.
        var _list = GetExceptions(true);
        if (_list == null)
        {
            return null;
        }

        return await Task.FromResult(handler.Invoke(_list));
    }

    /// <summary>
    /// 销毁异常处理服务
    /// </summary>
    public override async void Dispose()
    {
        // Pending records are handled before clearing, so exceptions still stored at disposal
        // reach the handlers.
        await HandleAsync();
        ClearAllExceptions();

        base.Dispose();
    }

}
