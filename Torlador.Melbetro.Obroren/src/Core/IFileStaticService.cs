/*
 * Extends the model page rendering contract with rendering of a raw template, given as inline
 * code, a local file or a URL, filled with JSON data.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Obroren.Core;

public interface IFileStaticService : IObrorenFileStaticService
{
    string RenderHtmlTemplate(string tplCode, JsonObject tplData);
    string RenderHtmlTemplateFromLocalFile(string tplFile, JsonObject tplData);
    Task<string> RenderHtmlTemplateAsync(string tplUrl, JsonObject tplData);
}
