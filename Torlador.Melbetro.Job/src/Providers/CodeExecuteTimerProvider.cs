using System.Reflection;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job.Contents;

namespace Torlador.Melbetro.Job.Providers
{
    using Exception = System.Exception;
    /// <summary>
    /// 代码执行器~Job任务驱动
    /// </summary>
    [MyClass("code定时执行程序", MyClassAttribute.ClassType.JobProvider | MyClassAttribute.ClassType.JobProvider)]
    public class CodeExecuteTimerProvider : BaseTimerProvider<CodeExecuteJob>
    {
        /// <summary>
        /// 代码执行器初始化
        /// </summary>
        public CodeExecuteTimerProvider() : base()
        {
        }

        /// <summary>
        /// 运行
        /// </summary>
        /// <param name="jobContent"></param>
        /// <returns></returns>
        protected override async Task<JobResult> Run(IJobContent jobContent)
        {
            JobResult jobResult = null;
            var content = (CodeExecuteJob)jobContent;

            switch (content.Language)
            {
                case CodeLanguage.CSharp:
                    jobResult = await ExecuteCSharpScriptAsync(content.Code);
                    break;

            }

            return jobResult;
        }

        /// <summary>
        /// 执行C#脚本
        /// </summary>
        /// <param name="code">C#代码段字符串,不指定入口函数;</param>
        /// <param name="dllList">通过C#脚本代码的复杂度，自行决定是否需要添加DLL的引用</param>
        /// <returns></returns>
        protected Task<JobResult> ExecuteCSharpScriptAsync(string code, params string[] dllList)
        {
            return Task.Run(() =>
            {
                var message = "";
                object res = null;
                bool isSuccess = true;

                var options = ScriptOptions.Default;
                var sys = typeof(object).Assembly;
                var linq = typeof(System.Linq.Enumerable).Assembly;

                var objLib = typeof(IObject).Assembly;
                var jobLib = typeof(ITimerJob).Assembly;
                options = options.AddReferences(sys).AddReferences(linq).AddReferences(objLib).AddReferences(jobLib);
                options = options.AddImports("System", "System.Linq", "System.Collections.Generic");
                options = options.AddImports(dllList);

                try
                {
                    var script = CSharpScript.RunAsync(code, options);

                    if (script.Result.ReturnValue != null)
                    {
                        res = script.Result.ReturnValue;
                    }

                    message = "定时器(" + GetType().FullName + ")执行CSharp任务代码完成。";
                }
                catch (Exception ex)
                {
                    isSuccess = false;
                    message = "定时器(" + GetType().FullName + ")执行CSharp任务代码发生异常：" + ex.ToString();
                }
                AddTimerLog(message);
                return new JobResult(isSuccess, message, res);
            });
        }
    }
}
