using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// The older core's timer engine the DB scheduler's JobProvider derives from (013's BaseTimerProvider is the newer one, for
    /// job contents): a timer on a plan (ITimerSchedule) that, once started, runs Run at each planned time between BeginRun
    /// and EndRun (the OnBeforeRun / OnAfterRun events) and then waits for the next planned time while AutoReset and not
    /// stopped. Stop pauses it (Start again), Close ends it (OnAfterClosed).
    /// </summary>
    public abstract class TimerProvider : IDisposable
    {
        private readonly System.Timers.Timer _timer = new System.Timers.Timer { AutoReset = false };

        public string Key { get; }
        public string Title { get; }
        public ITimerSchedule Schedule { get; }
        public bool AutoReset { get; }
        /// <summary>
        /// the resources (names) handed to each run
        /// </summary>
        public string[] Refers { get; }
        public TimerStatus Status { get; private set; } = TimerStatus.Created;
        /// <summary>
        /// the load the timer puts on its host: its plan's weight
        /// </summary>
        public int Weight => Schedule.GetWeight();

        public event EventHandler OnBeforeRun;
        public event EventHandler<TimerResult> OnAfterRun;
        public event EventHandler OnAfterClosed;

        protected TimerProvider(string key, string title, ITimerSchedule schedule, bool autoReset = true, params string[] refers)
        {
            Key = key;
            Title = title;
            Schedule = schedule;
            AutoReset = autoReset;
            Refers = refers ?? new string[0];
            _timer.Elapsed += (sender, e) => Tick();
        }

        /// <summary>
        /// 执行一次
        /// </summary>
        protected abstract TimerResult Run(params string[] referList);

        /// <summary>
        /// 启动（或唤醒）：等到计划的下次执行时间
        /// </summary>
        public void Start()
        {
            if (Status == TimerStatus.Closed) return;
            var now = DateTime.Now.ToLongTimeStamp();
            var next = Schedule.GetNextTime(now);
            if (next <= now)
            {
                AddTimerLog("定时器启动失败：无有效的执行计划。");
                return;
            }
            _timer.Interval = next - now;
            _timer.Start();
            Status = TimerStatus.Started;
            AddTimerLog($"定时器启动，距离下次执行还剩：{(next - now) / 1000}（秒）。");
        }

        private void Tick()
        {
            TimerResult result;
            BeginRun();
            try
            {
                result = Run(Refers);
            }
            catch (System.Exception ex)
            {
                result = new TimerResult(false, ex.ToString(), null);
            }
            EndRun(result);
            if (AutoReset && Status == TimerStatus.Started) Start();
        }

        protected void BeginRun()
        {
            if (Status != TimerStatus.Closed) Status = TimerStatus.Running;
            OnBeforeRun?.Invoke(this, EventArgs.Empty);
        }

        protected void EndRun(TimerResult result)
        {
            if (Status == TimerStatus.Running) Status = TimerStatus.Started;
            OnAfterRun?.Invoke(this, result);
        }

        public void Stop(string reason)
        {
            if (Status == TimerStatus.Closed) return;
            _timer.Stop();
            Status = TimerStatus.Stoped;
            AddTimerLog("定时器暂停：" + reason);
        }

        public void Close(string reason)
        {
            if (Status == TimerStatus.Closed) return;
            _timer.Stop();
            Status = TimerStatus.Closed;
            AddTimerLog("定时器关闭：" + reason);
            OnAfterClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose() => _timer.Dispose();

        /// <summary>
        /// 定时器日志
        /// </summary>
        public abstract void AddTimerLog(string log);

        /// <summary>
        /// C#: the code is compiled (CodeDom; Mono's compiler under Mono) with the core and the referred assemblies (file
        /// names or paths); the first class with a public Exe() is made and its Exe's return is the result's data.
        /// </summary>
        protected TimerResult ExecuteCSharpCode(string code, params string[] referList)
        {
            using (var compiler = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var options = new System.CodeDom.Compiler.CompilerParameters { GenerateInMemory = true };
                options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", typeof(Torlador.Melbetro.Core.IService).Assembly.Location }.Concat(referList ?? new string[0]).ToArray());
                var compiled = compiler.CompileAssemblyFromSource(options, code);
                if (compiled.Errors.HasErrors)
                    return new TimerResult(false, string.Join(Environment.NewLine, compiled.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning)), null);
                var type = compiled.CompiledAssembly.GetTypes().First(t => t.GetMethod("Exe", Type.EmptyTypes) != null);
                return new TimerResult(true, "", type.GetMethod("Exe", Type.EmptyTypes).Invoke(Activator.CreateInstance(type), null));
            }
        }

        /// <summary>
        /// SQL: the statements run on the job service's DB session
        /// </summary>
        protected TimerResult ExecuteSqlCode(string code)
        {
            string error = null;
            var count = ((IJobService)GetService(typeof(IJobService))).DbSession.DbService.Execute(e => error = e.Message, code, SqlQueryType.None);
            return new TimerResult(error == null, error, count);
        }

        /// <summary>
        /// JavaScript: evaluated by the core's JavaScript engine service (013, V8), where the program registers one
        /// </summary>
        protected TimerResult ExecuteJavaScriptCode(string code)
        {
            var engine = ServicesContainer.GetService<Torlador.Melbetro.Core.IJavaScriptEngineService>();
            return engine == null ? new TimerResult(false, "JavaScript引擎服务未注册。", null) : new TimerResult(true, "", engine.Evaluate(code));
        }

        protected TimerResult ExecuteShellCode(string code) => ExecuteScript("/bin/sh", "", ".sh", code);

        protected TimerResult ExecuteBatCode(string code) => ExecuteScript("cmd.exe", "/c ", ".bat", code);

        protected TimerResult ExecutePythonCode(string code) => ExecuteScript("python3", "", ".py", code);

        /// <summary>
        /// A script: written to a file the program runs; its output is the data, an exit code other than 0 fails with that code and its error output (its output when it wrote no error).
        /// </summary>
        private static TimerResult ExecuteScript(string program, string arguments, string extension, string code)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(file, code);
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(program, arguments + "\"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    var output = process.StandardOutput.ReadToEndAsync();
                    var error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return new TimerResult(process.ExitCode == 0, process.ExitCode == 0 ? "" : $"退出代码{process.ExitCode}：{(error == "" ? output.Result : error)}", output.Result);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        public object GetService(Type type) => ServicesContainer.GetService(type);

        protected void Error<T>(T code, params string[] args) where T : Enum => ServicesContainer.GetService<ILogService>()?.Error(code, args);
    }
}
