using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizSessions;
using Torlador.Melbetro.Obroren.Core;
using Torlador.Melbetro.Obroren.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Obroren.Services
{
    public class TemplateEngineService : BizBaseService
    {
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
            // A fresh V8 engine is created on each call and disposed at the end of the using
            // block, so no script state carries over between renders.
            using (var engine = new V8ScriptEngine())
            {
                engine.DocumentSettings.AccessFlags = DocumentAccessFlags.EnableFileLoading;
                // Scripts get full access to exposed host members, and document file loading is
                // enabled.
                engine.DefaultAccess = ScriptAccess.Full;
                engine.ExecuteDocument("");

                string testJsFun = @"function GetValue(a,b,c){ return a+b+c; }";
                engine.Execute(testJsFun);


                dynamic n = engine.Script.GetValue(1, 2, 3);

            }
            return null;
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
                // Angle brackets in the downloaded text become &lt; and &gt; before it reaches
                // RenderHtmlCode, so the code passed on holds no literal tags; the local file path
                // does no such replacement.
                var tplCode = reqRet.Respone.Replace("<","&lt;").Replace(">", "&gt;");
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
            this.SaveObject(log);
        }

        public override object GetMonitorInfo()
        {
            return null;
        }
    }
}
