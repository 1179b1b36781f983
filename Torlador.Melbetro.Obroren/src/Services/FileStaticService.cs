/*
 * Renders HTML for model list and form views by putting the model type's full name into a JSON
 * object under "modelType" and passing it, with a template reference, to the JavaScript engine
 * service. The synchronous variants take inline template code or a local file path instead. Every
 * render call looks up the engine service again, and the class holds no fields between calls.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Obroren.Core;

namespace Torlador.Melbetro.Obroren.Services;

public class FileStaticService : BaseService, IFileStaticService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;

    public FileStaticService() : base(false)
    {
    }


    /// <summary>
    /// modelType must not be null because FullName is read directly, and FullName is null for a
    /// generic type parameter.
    /// </summary>
    public async Task<string> RenderListPageAsync(Type modelType)
    {
        var tplUrl = "";
        var tplData = new JsonObject { { "modelType", modelType.FullName } };
        return await RenderHtmlTemplateAsync(tplUrl, tplData);
    }

    /// <summary>
    /// The four model render methods build the same payload, so a change to its shape must be made
    /// in all four.
    /// </summary>
    public async Task<string> RenderListDialogAsync(Type modelType)
    {
        var tplUrl = "";
        var tplData = new JsonObject { { "modelType", modelType.FullName } };
        return await RenderHtmlTemplateAsync(tplUrl, tplData);
    }
    public async Task<string> RenderFormPageAsync(Type modelType)
    {
        var tplUrl = "";
        var tplData = new JsonObject { { "modelType", modelType.FullName } };
        return await RenderHtmlTemplateAsync(tplUrl, tplData);
    }

    public async Task<string> RenderFormDialogAsync(Type modelType)
    {
        var tplUrl = "";
        var tplData = new JsonObject { { "modelType", modelType.FullName } };
        return await RenderHtmlTemplateAsync(tplUrl, tplData);
    }

    /// <summary>
    /// tplUrl is passed through unchanged, so the engine service decides how the template is
    /// loaded.
    /// </summary>
    public async Task<string> RenderHtmlTemplateAsync(string tplUrl, JsonObject tplData)
    {
        var templateEngineService = GetService<IJavaScriptEngineService>();
        return await templateEngineService.RenderHtmlAsync(tplUrl, tplData);
    }
    /// <summary>
    /// Unlike the async overload, tplCode is the template source itself, and the call returns only
    /// once the HTML is ready.
    /// </summary>
    public string RenderHtmlTemplate(string tplCode, JsonObject tplData)
    {
        var templateEngineService = GetService<IJavaScriptEngineService>();
        return templateEngineService.RenderHtmlTemplate(tplCode, tplData);
    }

    /// <summary>
    /// tplFile is a path on the local disk, passed to the engine's file-based render.
    /// </summary>
    public string RenderHtmlTemplateFromLocalFile(string tplFile, JsonObject tplData)
    {
        var templateEngineService = GetService<IJavaScriptEngineService>();
        return templateEngineService.RenderHtmlFromLocalFile(tplFile, tplData);
    }

    public void AddLog(string filePath, string content)
    {

    }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }
}
