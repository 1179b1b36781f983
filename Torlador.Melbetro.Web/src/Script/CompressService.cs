/*
 * Wraps the YUI compressor to minify JavaScript and CSS text. Any failure is reported through the
 * error submitter, and the input is handed back unchanged so callers always get usable text.
 */
using EcmaScript.NET;
using System;
using Yahoo.Yui.Compressor;

namespace Torlador.Melbetro.Web.Script
{
    public class CompressService
    {
        public CompressService()
        { }

        public string CompressJs(string js)
        {
            // result starts as the input, so any exception below leaves the original script as the
            // return value.
            string result = js;
            JavaScriptCompressor compressor = new JavaScriptCompressor();
            compressor.ObfuscateJavascript = true;
            try
            {
                result = compressor.Compress(js);
            }
            catch(EcmaScriptRuntimeException ex)
            {
                // Script runtime errors are caught first because they carry the failing line
                // number and source, which are reported with W2018. The general handler after it
                // reports W2017 together with the whole script.
                Exception.ExtendMethods.SubmitError(ErrorCodes.W2018, Torlador.Melbetro.Exception.OperationType.ModifyData, ex.LineNumber.ToString(), ex.LineSource, ex.Message);
            }
            catch (System.Exception ex)
            {
                Exception.ExtendMethods.SubmitError(ErrorCodes.W2017, Torlador.Melbetro.Exception.OperationType.ModifyData, ex.Message, js);
            }
            return result;
        }

        public string CompressCss(string css)
        {
            string result = css;
            CssCompressor compressor = new CssCompressor();
            try
            {
                result = compressor.Compress(css);
            }
            catch(System.Exception ex)
            {
                Exception.ExtendMethods.SubmitError(ErrorCodes.W2019, Torlador.Melbetro.Exception.OperationType.ModifyData, ex.Message, css);
            }
            return result;
        }
    }
}
