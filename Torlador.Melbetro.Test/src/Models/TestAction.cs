/*
 * Implements the runnable test actions. Each wraps a delegate; the one-input forms keep a queue of
 * cases, and ExecuteAll or ExecuteAllAsync run the queued cases in order, turning each return
 * value or exception into an ActionExecuteResult that judges the case. Execute runs the base
 * delegate once with a blank case. TestFunc<Tin, TResult> calls its typed delegate directly,
 * whereas TestAction<Tin> and Execute go through DynamicInvoke, which changes how thrown
 * exceptions are recorded.
 */
using Torlador.Melbetro.Test.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Test.Models
{
    using Exception = System.Exception;
    public class TestAction : ITestAction
    {
        /// <summary>
        /// Untyped delegate for the single run; a value-type result comes back boxed.
        /// </summary>
        private Func<Object> _func;

        protected TestAction()
        {
        }
        public TestAction(Func<Object> action)
        {
            _func = action;
        }      

        public virtual ActionExecuteResult Execute()
        {
            ActionExecuteResult result = null;
            // A blank case with no expectation, so the run passes when no exception is thrown and
            // the returned value is not checked.
            var caseData = new ActionCase();
            try
            {
                // DynamicInvoke wraps any exception the delegate throws in a
                // TargetInvocationException, so that wrapper becomes ActualOut here.
                var returnVal = _func.DynamicInvoke();
                result = new ActionExecuteResult(caseData, returnVal);
            }
            catch (Exception ex)
            {
                result = new ActionExecuteResult(caseData, ex);
            }
            return result;
        }

        public async Task<ActionExecuteResult> ExecuteAsync()
        {
            ActionExecuteResult result = null;
            var caseData = new ActionCase();
            try
            {
                // Runs the delegate on the thread pool; awaiting rethrows the delegate's own
                // exception rather than a wrapper, unlike Execute.
                var returnVal = await Task.Run(_func);
                result = new ActionExecuteResult(caseData, returnVal);
            }
            catch (Exception ex)
            {
                result = new ActionExecuteResult(caseData, ex);
            }
            return result;
        }
        
        public ITestAction AddCaseData(string no, string name, ExpectOut expectOut = null)
        {
            return this;
        }
    }

    public class TestAction<Tin> : TestAction, ITestAction<Tin>
    {
        private Func<Tin, Object> _func;
        /// <summary>
        /// Cases in the order they were added; running them does not dequeue them, so each
        /// ExecuteAll call runs every queued case again.
        /// </summary>
        protected ConcurrentQueue<ActionCase<Tin>> caseDataContainer = new ConcurrentQueue<ActionCase<Tin>>();

        public TestAction(Func<Tin, Object> func)
        {
            _func = func;
        }

        ~TestAction()
        {
            caseDataContainer.Clear();
        }

        public ITestAction<Tin> AddCaseData(string no, string name, Tin data, ExpectOut expectOut = null)
        {
            caseDataContainer.Enqueue(new ActionCase<Tin>(no, name, "", data, expectOut));
            return this;
        }
        /// <summary>
        /// Enqueues the cases in array order; an empty array adds nothing.
        /// </summary>
        public ITestAction<Tin> AddCaseData(params ActionCase<Tin>[] testCaseList)
        {
            foreach (var caseData in testCaseList)
            {
                caseDataContainer.Enqueue(caseData);
            }
            return this;
        }

        public ActionExecuteResult[] ExecuteAll()
        {
            List<ActionExecuteResult> list = new List<ActionExecuteResult>();
            // ToArray takes a snapshot, so cases added while this runs wait for the next call; an
            // empty queue gives an empty array.
            foreach (var item in caseDataContainer.ToArray())
            {
                ActionExecuteResult result;
                try
                {
                    // Exceptions arrive wrapped in TargetInvocationException because of
                    // DynamicInvoke.
                    var returnVal = _func.DynamicInvoke(item.InData);
                    result = new ActionExecuteResult(item, returnVal);
                }
                catch (Exception ex)
                {
                    result = new ActionExecuteResult(item, ex);
                }

                list.Add(result);
            }

            return list.ToArray();
        }

        public async Task<ActionExecuteResult[]> ExecuteAllAsync()
        {
            List<ActionExecuteResult> list = new List<ActionExecuteResult>();
            var caseDataArr = caseDataContainer.ToArray();
            foreach (var item in caseDataArr)
            {
                // Each case is awaited before the next starts, so cases still run one at a time,
                // in queue order, just off the calling thread.
                var result = await Task.Run(() =>
                {
                    try
                    {
                        var returnVal = _func.DynamicInvoke(item.InData);
                        return new ActionExecuteResult(item, returnVal);
                    }
                    catch (Exception ex)
                    {
                        return new ActionExecuteResult(item, ex);
                    }
                });

                list.Add(result);
            }

            return list.ToArray();
        }



        public void ExecuteInSandbox(string sandboxId)
        {

        }

        public void AddSandboxData(string sandboxId, object data)
        {

        }
    }


    public class TestFunc<TResult> : TestAction, ITestFunc<TResult>
    {
        private Func<TResult> _func;
        /// <summary>
        /// The base gets a wrapper that returns the result as object, so Execute and ExecuteAsync
        /// run this delegate.
        /// </summary>
        public TestFunc(Func<TResult> action) : base(() => action())
        {
            _func = action;
        }
    }
    public class TestFunc<Tin, TResult> : TestAction, ITestFunc<Tin, TResult>
    {
        private Func<Tin, TResult> _func;
        /// <summary>
        /// Cases with typed expectations, kept in order and not removed when run.
        /// </summary>
        protected ConcurrentQueue<ActionCase<Tin, TResult>> caseDataContainer = new ConcurrentQueue<ActionCase<Tin, TResult>>();

        public TestFunc(Func<Tin, TResult> func)
        {
            _func = func;
        }

        ~TestFunc()
        {
            caseDataContainer.Clear();
        }

        public ITestFunc<Tin, TResult> AddCaseData(string no, string name, Tin data, TResult returnValue = default(TResult))
        {
            // Builds the expectation from returnValue through ActionCase's constructor, so
            // omitting it expects the type's default.
            caseDataContainer.Enqueue(new ActionCase<Tin, TResult>(no, name, "", data, returnValue));
            return this;
        }
        public ITestFunc<Tin, TResult> AddCaseData(params ActionCase<Tin, TResult>[] testCaseList)
        {
            foreach (var caseData in testCaseList)
            {
                caseDataContainer.Enqueue(caseData);
            }
            return this;
        }

        /// <summary>
        /// Same snapshot and ordering rules as TestAction&lt;Tin&gt;.ExecuteAll.
        /// </summary>
        public ActionExecuteResult[] ExecuteAll()
        {
            List<ActionExecuteResult> list = new List<ActionExecuteResult>();
            foreach (var item in caseDataContainer.ToArray())
            {
                ActionExecuteResult result;
                try
                {
                    // Called directly, so a thrown exception is recorded as itself rather than
                    // wrapped.
                    var returnVal = _func(item.InData);
                    result = new ActionExecuteResult(item, returnVal);
                }
                catch (Exception ex)
                {
                    result = new ActionExecuteResult(item, ex);
                }

                list.Add(result);
            }

            return list.ToArray();
        }

        public async Task<ActionExecuteResult[]> ExecuteAllAsync()
        {
            List<ActionExecuteResult> list = new List<ActionExecuteResult>();
            var caseDataArr = caseDataContainer.ToArray();
            foreach (var item in caseDataArr)
            {
                // Sequential like ExecuteAll: each case finishes on the thread pool before the
                // next begins.
                var result = await Task.Run(() =>
                {
                    try
                    {
                        var returnVal = _func(item.InData);
                        return new ActionExecuteResult(item, returnVal);
                    }
                    catch (Exception ex)
                    {
                        return new ActionExecuteResult(item, ex);
                    }
                });

                list.Add(result);
            }

            return list.ToArray();
        }



        public void ExecuteInSandbox(string sandboxId)
        {

        }

        public void AddSandboxData(string sandboxId, object data)
        {

        }

    }
}
