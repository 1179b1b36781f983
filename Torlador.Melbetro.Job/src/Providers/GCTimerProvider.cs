using System.Runtime.InteropServices;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Job.Contents;

namespace Torlador.Melbetro.Job.Providers
{
    /// <summary>
    /// 内存清理执行器
    /// </summary>
    [MyClass("清理本机内存清理程序", MyClassAttribute.ClassType.JobProvider | MyClassAttribute.ClassType.JobProvider)]
    public class GCTimerProvider : BaseTimerProvider<GCJob>
    {
        [DllImport("psapi.dll")]
        static extern int EmptyWorkingSet(IntPtr hwProc);
        protected override Task<JobResult> Run(IJobContent jobContent)
        {
            var content = (GCJob)jobContent;

            // 运行主功能
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            foreach (System.Diagnostics.Process procss in System.Diagnostics.Process.GetProcesses())
            {
                if (procss.ProcessName != "System" && procss.ProcessName != "Idle")
                {
                    try
                    {
                        EmptyWorkingSet(procss.Handle);
                    }
                    catch { }
                }
            }
            return Task.FromResult<JobResult>(null);
        }
    }
}
