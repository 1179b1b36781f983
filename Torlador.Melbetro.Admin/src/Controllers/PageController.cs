/*
 * Serves admin endpoints that list pages and maintain the form fields, grid columns and search
 * conditions attached to a page. Each write endpoint first takes the caller's union app id from
 * the request's client id, then finds the page by that app id plus the page number, so a page
 * number only matches pages of the calling app. Child records are upserted by page id and name: a
 * found one is marked modified, a missing one is created and marked added, then every field from
 * the form is copied over and saved. Database work goes through the session held by the shared
 * config, and the request terminal is built lazily once per controller instance.
 */
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Entities;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.DBServices;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Admin.Controllers
{
    /// <summary>
    /// 页面控制器
    /// </summary>
    [ControllerRoute(
        ApiAccessLevel.API_INTERNAL,
        "页面管理"
    )]
    public class PageController : BaseController
    {
        /// <summary>
        /// The session is read from the global config on every access, so all reads and saves in
        /// this controller use whatever session that config holds at the time.
        /// </summary>
        protected override Torlador.Melbetro.Core.IDBSession DbSession { get { return Config.GetConfig().DbSession; } }

        /// <summary>
        /// 终端对象
        /// </summary>
        protected RequestTerminal Terminal { get; private set; }
        /// <summary>
        /// 页面
        /// </summary>
        public PageController() { }

        /// <summary>
        /// 获取页面列表
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        [ArgumentRule("keyword", "关键字【keyword】", 1, 100, false, ValueFilterLevel.Strict)]

        [HttpGetService("获取页面列表")]
        public object[] GetPageList([FromQuery]string keyword)
        {
            // A null or empty keyword skips filtering and returns the pages ordered by SortIndex,
            // highest first.
            if (string.IsNullOrEmpty(keyword))
                return GetObjects<Page, int>(null, obj => obj.SortIndex, SortType.DESC);

            // A non-empty keyword matches as a substring of name, class name or description; for
            // example "ord" finds a page named "Orders" even if its description lacks it. The
            // ordering is the same descending SortIndex as the unfiltered case.
            return GetObjects<Page, int>(obj => obj.Name.Contains(keyword) || obj.ClassName.Contains(keyword) || obj.Description.Contains(keyword), obj=>obj.SortIndex,SortType.DESC);
        }

        /// <summary>
        /// 页面
        /// </summary>
        /// <returns></returns>
        internal object DownloadPageAllConfig([Service] IPageService pageSerivce, string key)
        {
            // The page is found by its key and handed to the service, which builds the complete
            // configuration for it.
            Page p = GetObject<Page>(key);
           return pageSerivce.GetPageAllConfig(p);
        }

        internal object GetPageConfig([Service] IPageService pageSerivce, string key)
        {
            // Same lookup as DownloadPageAllConfig, but the page goes to the service's
            // GetPageConfig instead.
            Page p = GetObject<Page>(key);
            return pageSerivce.GetPageConfig(p);
        }

        /// <summary>
        /// 获取页面配置
        /// </summary>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        [HttpGetService("获取页面配置")]
        public object AddPageConfig(string pageNo)
        {
            string authorization = this.GetRequestAuthorization();
            string unappId = GetUnionAppId(authorization);
            // The page must belong to the caller's app; a page number that exists only under
            // another app is treated as missing.
            Page page = GetObject<Page>(p => p.UnionAppId == unappId && p.PageNO == pageNo);
            // A missing page yields the framework's not-exists result instead of null.
            if (page == null)
                return ObjectNotExists<Page>();
            // Unlike the page, a missing config is not turned into a not-exists result.
            return GetObject<PageConfig>(p => p.PageId == page.Id);
        }

        /// <summary>
        /// 添加页面Form字段
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="name"></param>
        /// <param name="text"></param>
        /// <param name="dataIndex"></param>
        /// <param name="xtype"></param>
        /// <param name="require"></param>
        /// <param name="length"></param>
        /// <param name="width"></param>
        /// <param name="labelWidth"></param>
        /// <param name="sortIndex"></param>
        /// <returns></returns>
        [HttpPostService("添加页面Form字段")]
        public object AddFormField(string pageNo,
            [FromForm] string name,
            [FromForm]string text,
            [FromForm] string dataIndex,
            [FromForm] string xtype,
            [FromForm] bool require,
            [FromForm] int length,
            [FromForm] string width,
            [FromForm] string labelWidth,
            [FromForm] int sortIndex)
        {
            string authorization = this.GetRequestAuthorization();
            string unappId = GetUnionAppId(authorization);
            Page page = GetObject<Page>(p => p.UnionAppId == unappId && p.PageNO == pageNo);
            if (page == null)
                return ObjectNotExists<Page>();
            // Name is the per-page key of a form field, so posting the same name again for the
            // same page edits that field instead of adding a second one.
            PageFormField pff = GetObject<PageFormField>(p => p.PageId == page.Id && p.Name == name);
            if (pff == null)
            {
                // PageId and Name are set only when creating; on update they already equal the
                // lookup values, so the key of an existing field never changes.
                pff = new PageFormField() { PageId = page.Id, Name = name };
                // Marking the new object as Added lets the later SaveObject treat it as a new row,
                // while the other branch marks the loaded row as Modified.
                pff.SetState(ObjectStateType.Added);
            }
            else
            {
                pff.SetState(ObjectStateType.Modified);
            }

            // Every editable field is overwritten from the form, even when a value is omitted: a
            // missing sortIndex or length binds as 0 and a missing require as false.
            pff.Xtype = xtype;
            pff.DataIndex = dataIndex;
            pff.LabelContent = text;
            pff.Width = width;
            pff.LabelWidth = labelWidth;
            pff.Require = require;
            pff.Length = length;
            pff.SortIndex = sortIndex;
            // The saved object is returned so the caller sees the values as stored.
            SaveObject(pff);
            return pff;
        }

        /// <summary>
        /// 添加页面Grid字段
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="name"></param>
        /// <param name="text"></param>
        /// <param name="dataIndex"></param>
        /// <param name="xtype"></param>
        /// <param name="sortable"></param>
        /// <param name="nobr"></param>
        /// <param name="width"></param>
        /// <param name="isFixed"></param>
        /// <param name="formatString"></param>
        /// <param name="format"></param>
        /// <param name="sortIndex"></param>
        /// <returns></returns>
        [HttpPostService("添加页面Grid字段")]
        public object AddGridColumn(string pageNo,
            [FromForm] string name,
            [FromForm] string text,
            [FromForm] string dataIndex,
            [FromForm] string xtype,
            [FromForm] bool sortable,
            [FromForm] bool nobr,
            [FromForm] string width,
            [FromForm] bool isFixed,
            [FromForm] string formatString,
            [FromForm]string format,
            [FromForm] int sortIndex)
        {
            string authorization = this.GetRequestAuthorization();
            string unappId = GetUnionAppId(authorization);
            Page page = GetObject<Page>(p => p.UnionAppId == unappId && p.PageNO == pageNo);
            if (page == null)
                return ObjectNotExists<Page>();
            // Grid columns follow the same upsert as form fields, keyed by page id and column
            // name.
            PageGridColumn pgc = GetObject<PageGridColumn>(p => p.PageId == page.Id && p.Name == name);
            if (pgc == null)
            {
                pgc = new PageGridColumn() { PageId = page.Id, Name = name };
                pgc.SetState(ObjectStateType.Added);
            }
            else
            {
                pgc.SetState(ObjectStateType.Modified);
            }
            
            pgc.Xtype = xtype;
            pgc.DataIndex = dataIndex;
            // The posted text goes to the column's Text, whereas form and search fields store it
            // as LabelContent.
            pgc.Text = text;
            pgc.Width = width;
            pgc.FormatString = formatString;
            pgc.Format = format;
            pgc.Sortable = sortable;
            pgc.IsFixed = isFixed;
            pgc.Nobr = nobr;
            // As with form fields, an omitted sortIndex binds as 0 and omitted flags as false,
            // replacing the stored values.
            pgc.SortIndex = sortIndex;
            SaveObject(pgc);
            return pgc;
        }
        /// <summary>
        /// 添加页面条件字段
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="name"></param>
        /// <param name="xtype"></param>
        /// <param name="text"></param>
        /// <param name="labelWidth"></param>
        /// <param name="width"></param>
        /// <param name="dataIndexList"></param>
        /// <param name="sortIndex"></param>
        /// <returns></returns>
        [HttpPostService("添加页面条件字段")]
        public object AddSearchColumn(string pageNo,
            [FromForm] string name,
            [FromForm] string xtype,
            [FromForm] string text,
            [FromForm] string labelWidth,
            [FromForm] string width,
            [FromForm] string dataIndexList,
            [FromForm] int sortIndex)
        {
            string authorization = this.GetRequestAuthorization();
            string unappId = GetUnionAppId(authorization);
            Page page = GetObject<Page>(p => p.UnionAppId == unappId && p.PageNO == pageNo);
            if (page == null)
                return ObjectNotExists<Page>();
            // Search conditions use the same upsert keyed by page id and name.
            PageSearchColumn psc = GetObject<PageSearchColumn>(p => p.PageId == page.Id && p.Name == name);
            if (psc == null)
            {
                psc = new PageSearchColumn() { PageId = page.Id, Name = name };
                psc.SetState(ObjectStateType.Added);
            }
            else
            {
                psc.SetState(ObjectStateType.Modified);
            }

            psc.Xtype = xtype;
            // dataIndexList is stored exactly as received; this controller neither splits nor
            // checks it.
            psc.DataIndexList = dataIndexList;
            psc.LabelWidth = labelWidth;
            psc.LabelContent = text;
            psc.Width = width;
            psc.SortIndex = sortIndex;
            SaveObject(psc);
            return psc;
        }

        /// <summary>
        /// 获取应用程序ID
        /// </summary>
        /// <param name="authorizationString"></param>
        /// <returns></returns>
        private string GetUnionAppId(string authorizationString)
        {
            // a request carries its union app as its clientId: in its authorization data, else its clientId header or cookie
            return GetClientId();
        }

        /// <summary>
        /// The same terminal is returned whatever checkToken and checkAuthorization are.
        /// </summary>
        protected override IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // The terminal is created on the first call and reused afterwards, with no user passed
            // in and the client info and IP captured at that first call.
            if (Terminal == null)
            {
                Terminal = new RequestTerminal(null, GetClientInfo(), GetClientIp());
            }
            return Terminal;
        }
    }
}
