/*
 * Replaces placeholders in a text template with values from a JsonObject, using one of three
 * placeholder syntaxes chosen by TemplateFormat. The template can be a string, a local file or an
 * HTTP response; the file and HTTP paths only load the text, hand it to RenderTextTemplate, and
 * return an empty string when loading fails.
 */
namespace Torlador.Melbetro.Template
{
    using Torlador.Melbetro.Core;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    public class TextTemplateEngineService : BaseService, ITextTemplateEngineService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public TextTemplateEngineService() : base(false)
        {
        }

        public string RenderTextTemplate(string tpl, JsonObject tplData, TemplateFormat format = TemplateFormat.Double)
        {
            // A null or empty template returns an empty string before tplData is touched.
            if (string.IsNullOrEmpty(tpl))
            {
                return "";
            }

            string regStrCode = @"<%=(.+?)%>";
            string regStrDouble = @"{{=(.+?)}}";
            string regStrSingle = @"{(.+?)}";
            string rlt = tpl;
            // Only the syntax named by format is replaced; placeholders written in the other
            // syntaxes stay as literal text, and an unknown format returns the template unchanged.
            switch (format)
            {
                case TemplateFormat.Code:
                    //<%=my name is zhangsan%>
                    rlt = Regex.Replace(rlt, regStrCode, new MatchEvaluator((match) =>
                    {
                        // Strips the 3-character "<%=" and the 2-character "%>": "<%=name%>" has
                        // length 9, so Substring(3, 4) gives "name". The key is not trimmed, so
                        // spaces inside the markers become part of it, and a key missing from
                        // tplData renders as an empty string.
                        string key = match.Value.Substring(3, match.Value.Length - 5);
                        if (!tplData.ContainsKey(key))
                        {
                            return "";
                        }
                        return tplData[key]?.ToString();

                    }));
                    break;
                case TemplateFormat.Double:
                    //{{=my name is zhangsan}}
                    rlt = Regex.Replace(rlt, regStrDouble, new MatchEvaluator((match) =>
                    {
                        // Uses the same trimming for "{{=" and "}}": "{{=name}}" is 9 characters
                        // long and gives Substring(3, 4) = "name".
                        string key = match.Value.Substring(3, match.Value.Length - 5);
                        if (!tplData.ContainsKey(key))
                        {
                            return "";
                        }
                        return tplData[key]?.ToString();

                    }));
                    break;
                case TemplateFormat.Single:
                    //{my name is zhangsan}
                    rlt = Regex.Replace(rlt, regStrSingle, new MatchEvaluator((match) =>
                    {
                        // Drops one brace at each end: "{name}" is 6 characters long and yields
                        // Substring(1, 4) = "name"; the lazy pattern stops at the first closing
                        // brace.
                        string key = match.Value.Substring(1, match.Value.Length - 2) ?? "";
                        if (!tplData.ContainsKey(key))
                        {
                            return "";
                        }
                        return tplData[key]?.ToString();
                    }));
                    break;
                default:
                    break;
            }
            return rlt;
        }

        public async Task<string> RenderTextAsync(string tplUrl, JsonObject tplData, TemplateFormat format = TemplateFormat.Double)
        {
            HttpRequestResult req = await HttpGetAsync(tplUrl);
            if (req.Success)
            {
                // The response text is rendered as is, the same way as a local template file.
                return RenderTextTemplate(req.Respone, tplData, format);
            }
            return "";
        }

        public string RenderTextFromLocalFile(string tplFile, JsonObject tplData, TemplateFormat format = TemplateFormat.Double)
        {
            // A missing file yields an empty string instead of an exception.
            if (File.Exists(tplFile))
            {
                return RenderTextTemplate(File.ReadAllText(tplFile), tplData, format);
            }
            return "";
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
