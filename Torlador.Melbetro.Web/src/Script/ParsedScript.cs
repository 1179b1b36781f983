using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Globalization;

namespace Torlador.Melbetro.Web.Script
{
    /// <summary>
    /// Code which has been parsed and can be executed multiple times.
    /// </summary>
    public sealed class ParsedScript : IDisposable
    {
        private object _dispatch;
        private readonly ScriptEngine _engine;

        /// <summary>
        /// Wraps the raw COM pointer in a runtime callable wrapper that Dispose releases.
        /// </summary>
        internal ParsedScript(ScriptEngine engine, IntPtr dispatch)
        {
            this._engine = engine;
            this._dispatch = Marshal.GetObjectForIUnknown(dispatch);
        }

        /// <summary>
        /// Invokes a procedure by name.
        /// </summary>
        /// <param name="methodName">The name of the function to evaluate.</param>
        /// <param name="arguments">The method arguments.</param>
        /// <returns>The return value of the method.</returns>
        public object CallMethod(string methodName, params object[] arguments)
        {
            // Calls after Dispose throw, because the wrapper has been released.
            if (_dispatch == null)
            {
                throw new InvalidOperationException();
            }

            if (methodName == null)
            {
                throw new ArgumentNullException("methodName");
            }

            // this raises COMException on script error
            try
            {
                // Late-bound IDispatch call by name. Arguments are converted using the current
                // culture.
                return _dispatch.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null, _dispatch, arguments, null, CultureInfo.CurrentCulture, null);
            }
            catch
            {
                // The engine site's recorded exception is thrown instead of the COM error when
                // present, so script details reach the caller.
                if(_engine.Site.LastException != null)
                {
                    throw _engine.Site.LastException;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This is an explicit implementation, so the object must be disposed through IDisposable
        /// or a using block. Setting the field to null makes repeat calls do nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            if(_dispatch != null)
            {
                Marshal.ReleaseComObject(_dispatch);
                _dispatch = null;
            }
        }
    }
}
