/*
 * Internal contract for a Page's configuration: initialise it, fetch it as PageConfig, export all
 * config or definition code as strings, and delete it.
 */
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Admin.Core
{
    internal interface IPageService : IService
    {
        void InitialPageConfig(Models.Page page);

        PageConfig GetPageConfig(Models.Page page);

        string GetPageAllConfig(Models.Page page);

        string GetPageDefineCode(Models.Page page);

        void DeleteAllConfig(Models.Page page);
    }
}
