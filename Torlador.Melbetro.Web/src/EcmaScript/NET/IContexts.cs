/*
 * Declares the core contracts of a script runtime. IScriptable gives objects named and indexed
 * property access, a prototype and a parent scope. Other interfaces cover callable and
 * constructible functions, references with has, get, set and delete, executable scripts, and error
 * reporting. The rest are a regular-expression proxy driven by RegExpActions and unwrapping of
 * wrapped host values. Context is passed to nearly every call, so these operations run against an
 * explicit runtime context.
 */
namespace EcmaScript.NET
{
    using System;

    public delegate void ContextEventHandler(object sender, ContextEventArgs e);
    
    public delegate void ContextWrapHandler(object sender, ContextWrapEventArgs e);
    
    /// <summary>
    /// RuntimeError returns an EcmaScriptRuntimeException instead of void, unlike Warning and
    /// Error.
    /// </summary>
    public interface ErrorReporter
    {
        void Warning(String message, String sourceName, int line, String lineSource, int lineOffset);

        void Error(String message, String sourceName, int line, String lineSource, int lineOffset);

        EcmaScriptRuntimeException RuntimeError(String message, String sourceName, int line, String lineSource, int lineOffset);
    }
    
    public interface ICallable
    {
        Object Call(Context cx, IScriptable scope, IScriptable thisObj, Object[] args);
    }

    /// <summary>
    /// IFunction joins scriptable object behavior with Call and adds Construct, which returns a new
    /// IScriptable.
    /// </summary>
    public interface IFunction : IScriptable, ICallable
    {
        IScriptable Construct(Context cx, IScriptable scope, Object[] args);
    }
    
    internal interface IIdEnumerable
    {
        IdEnumeration GetEnumeration(Context cx, bool enumValues);
    }
    
    public interface IIdFunctionCall
    {
        Object ExecIdCall(IdFunctionObject f, Context cx, IScriptable scope, IScriptable thisObj, Object[] args);
    }

    public interface IRef
    {
        bool Has(Context cx);

        Object Get(Context cx);

        Object Set(Context cx, Object value);

        bool Delete(Context cx);
    }

    /// <summary>
    /// RefCall returns an IRef, which the caller can then read, write or delete, instead of a plain
    /// value.
    /// </summary>
    public interface IRefCallable : ICallable
    {
        IRef RefCall(Context cx, IScriptable thisObj, Object[] args);
    }

    public interface IScript
    {
        Object Exec(Context cx, IScriptable scope);
    }
    
    public interface IScriptable
    {
        String ClassName
        {
            get;
        }

        IScriptable ParentScope
        {
            get; set;
        }

        /// <summary>
        /// Every lookup and store takes a start object as well as the key, in both name and index
        /// forms.
        /// </summary>
        Object Get(String name, IScriptable start);

        Object Get(int index, IScriptable start);

        bool Has(String name, IScriptable start);

        bool Has(int index, IScriptable start);

        Object Put(String name, IScriptable start, Object value);

        Object Put(int index, IScriptable start, Object value);

        void Delete(String name);

        void Delete(int index);

        IScriptable GetPrototype();

        void SetPrototype(IScriptable prototype);

        Object[] GetIds();

        Object GetDefaultValue(Type hint);

        bool HasInstance(IScriptable instance);
    }
    
    /// <summary>
    /// Chooses the operation that RegExpProxy.Perform carries out.
    /// </summary>
    public enum RegExpActions
    {
        None = 0,
        Match = 1,
        Replace = 2,
        Search = 3
    }

    public interface RegExpProxy
    {
        bool IsRegExp(IScriptable obj);
        Object Compile(Context cx, String source, String flags);
        IScriptable Wrap(Context cx, IScriptable scope, Object compiled);

        Object Perform(Context cx, IScriptable scope, IScriptable thisObj, Object[] args, RegExpActions actionType);

        /// <summary>
        /// FindSplit reports its results through the ip, matchlen, matched and parensp arrays as
        /// well as its int return.
        /// </summary>
        int FindSplit(Context cx, IScriptable scope, String target, String separator, IScriptable re, int[] ip, int[] matchlen, bool[] matched, String[][] parensp);
    }
    
    public interface Wrapper
    {
        Object Unwrap();
    }
}
