// Stand-in for Yahoo.Yui.Compressor's JavaScriptCompressor and CssCompressor and for EcmaScript.NET's
// EcmaScriptRuntimeException: the script or style sheet is minified by NUglify; a script NUglify cannot parse throws
// EcmaScriptRuntimeException with the line of the first error, as the YUI parser does.
using System.Linq;
using NUglify;
using NUglify.JavaScript;

namespace Yahoo.Yui.Compressor
{
    public class JavaScriptCompressor
    {
        /// <summary>
        /// Local names are shortened when true; kept when false.
        /// </summary>
        public bool ObfuscateJavascript { get; set; } = true;

        public string Compress(string source)
        {
            var settings = new CodeSettings { LocalRenaming = ObfuscateJavascript ? LocalRenaming.CrunchAll : LocalRenaming.KeepAll };
            var result = Uglify.Js(source ?? "", settings);
            var error = result.Errors.FirstOrDefault(e => e.IsError);
            if (error != null)
            {
                var lines = (source ?? "").Split('\n');
                var line = error.StartLine > 0 && error.StartLine <= lines.Length ? lines[error.StartLine - 1].TrimEnd('\r') : "";
                throw new EcmaScript.NET.EcmaScriptRuntimeException(error.Message, error.StartLine, line);
            }
            return result.Code;
        }
    }

    public class CssCompressor
    {
        public string Compress(string source)
        {
            var result = Uglify.Css(source ?? "");
            var error = result.Errors.FirstOrDefault(e => e.IsError);
            if (error != null)
            {
                throw new System.InvalidOperationException(error.ToString());
            }
            return result.Code;
        }
    }
}

namespace EcmaScript.NET
{
    public class EcmaScriptRuntimeException : System.Exception
    {
        public int LineNumber { get; private set; }

        public string LineSource { get; private set; }

        public EcmaScriptRuntimeException(string message, int lineNumber, string lineSource) : base(message)
        {
            LineNumber = lineNumber;
            LineSource = lineSource;
        }
    }
}
