/*
 * Contracts for runnable test actions: the base runs once and reports an ActionExecuteResult,
 * while the input-taking forms queue test cases and run them in order, one result per case.
 * TestAction and TestFunc implement them, and the testing services hand them out.
 */
using Torlador.Melbetro.Test.Models;

using System.Threading.Tasks;

namespace Torlador.Melbetro.Test.Core
{
    public interface ITestAction
    {
        ActionExecuteResult Execute();
        Task<ActionExecuteResult> ExecuteAsync();
        ITestAction AddCaseData(string no, string name, ExpectOut expectOut = null);
    }
    public interface ITestAction<Tin>:ITestAction
    {
        ITestAction<Tin> AddCaseData(string no,string name,Tin data, ExpectOut expectOut = null);
        ITestAction<Tin> AddCaseData(params ActionCase<Tin>[] testCaseList);
        ActionExecuteResult[] ExecuteAll();
        Task<ActionExecuteResult[]> ExecuteAllAsync();
        void AddSandboxData(string sandboxId, object data);
        void ExecuteInSandbox(string sandboxId);
    }
    /// <summary>
    /// Functions without input; they run once through Execute.
    /// </summary>
    public interface ITestFunc<TResult> : ITestAction
    {
    }
    public interface ITestFunc <Tin, TResult>:ITestAction
    {
        /// <summary>
        /// In TestFunc a defaulted returnValue still becomes the expectation: null for reference
        /// types, the type's default value otherwise.
        /// </summary>
        ITestFunc<Tin, TResult> AddCaseData(string no, string name, Tin data, TResult returnValue = default(TResult));
        ITestFunc<Tin, TResult> AddCaseData(params ActionCase<Tin, TResult>[] testCaseList);
        ActionExecuteResult[] ExecuteAll();
        Task<ActionExecuteResult[]> ExecuteAllAsync();
        void AddSandboxData(string sandboxId, object data);
        void ExecuteInSandbox(string sandboxId);
    }
}
