using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Obroren.Core;
using Torlador.Melbetro.Obroren.Models;
using Torlador.Melbetro.Template;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Obroren.Services
{
    public class TemplateEngineService : BizBaseService, ITemplateService
    {
        public TemplateEngineService() : base(false)
        {
        }

        /// <summary>
        /// 服务的生命周期范围。
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;

        /// <summary>
        /// 对应的数据库会话。
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        /// <summary>
        /// 根据 代码 渲染 HTML
        /// </summary>
        /// <param name="tplCode"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        public string RenderHtmlCode(string tplCode, JsonObject tplData)
        {
            // A fresh V8 engine (013's, with document file loading and full access to exposed host
            // members) is created on each call and disposed at the end of the using block, so no
            // script state carries over between renders.
            var engineService = new JavaScriptEngineService();
            using (V8ScriptEngine engine = engineService.Engine)
            {
                return engineService.RenderHtmlTemplate(tplCode, tplData);
            }
        }
        /// <summary>
        /// 根据 本机文件 渲染 HTML
        /// </summary>
        /// <param name="tplFile"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        public string RenderHtmlLocalFile(string tplFile, JsonObject tplData)
        {
            string tplCode = "";
            // A missing file yields an empty string rather than an exception; an existing file is
            // read whole into memory.
            if (File.Exists(tplFile))
            {
                tplCode = File.ReadAllText(tplFile);
                return RenderHtmlCode(tplCode,tplData);
            }
            return "";
        }
        /// <summary>
        /// 根据 网络文件 渲染 HTML
        /// </summary>
        /// <param name="tplUrl"></param>
        /// <param name="tplData"></param>
        /// <returns></returns>
        public async Task<string> RenderHtmlUrlAsync(string tplUrl, JsonObject tplData)
        {
            var reqRet = await HttpGetAsync(tplUrl);
            // A failed request also yields an empty string, matching the missing-file case.
            if (reqRet.Success)
            {
                // Angle brackets in the downloaded text become &lt; and &rt; (the engine's marks,
                // turned back after rendering) before it reaches RenderHtmlCode, so the code passed on
                // holds no literal tags; the local file path does no such replacement.
                var tplCode = reqRet.Respone.Replace("<","&lt;").Replace(">", "&rt;");
                return RenderHtmlCode(tplCode, tplData);
            }
            return "";
        }

        /// <summary>
        /// 添加一个日志
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="content"></param>
        public void AddLog(string filePath, string content)
        {
            ObrorenLog log = new ObrorenLog();
            log.FilePath = filePath;
            log.Content = content;
            // The log is marked Added before SaveObject is called.
            log.SetState(ORM.BizModel.ObjectStateType.Added);
            this.SaveObject(null, log);
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
