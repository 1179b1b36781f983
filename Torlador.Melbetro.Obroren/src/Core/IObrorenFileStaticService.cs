/*
 * Declares a service contract that renders list and form HTML for a given model type, either as a
 * full page or as a dialog, and that writes a log entry.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Obroren.Core;

public interface IObrorenFileStaticService : IService
{
    Task<string> RenderListPageAsync(Type modelType);
    Task<string> RenderListDialogAsync(Type modelType);
    Task<string> RenderFormPageAsync(Type modelType);
    Task<string> RenderFormDialogAsync(Type modelType);
    void AddLog(string filePath, string content);
}
