/*
 * Reads and fills a table of enum item texts. GetEnumText builds a key from the enum type's full
 * name, a dot and the item code, loads the matching EnumLang row, and formats its text with the
 * caller's arguments. It returns null when there is no row or the row has no text. SyncEnumItems
 * walks every enum type that MyType reports and inserts a row for each item whose full name is not
 * stored yet. The service is created per request and reads through the DB session of the ORM meta
 * plugin config.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using System;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Developer.Services
{
    internal class LangService : BizBaseService, ILangService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Request;

        /// <summary>
        /// The cast requires Config.GetConfig() to return an OrmMetaPlugin; any other config type
        /// throws InvalidCastException.
        /// </summary>
        protected override IDBSession DbSession => ((OrmMetaPlugin)Config.GetConfig()).DbSession;

        public LangService() : base(false)
        { }

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public string GetEnumText<T>(T code,LangCode lang = LangCode.zh_CN, params object[] args) where T : struct
        {
            // For a defined enum member, ToString gives its name, so a value named A produces a
            // key ending in ".A". An undefined numeric value gives its number instead.
            return this.GetEnumText(typeof(T), code.ToString(), lang, args);
        }

        public string GetEnumText(Type enumType, string code, LangCode lang = LangCode.zh_CN, params object[] args)
        {
            string fullName = enumType.FullName + "." + code;
            var enumLang = this.GetObject<EnumLang>(p => p.FullName == fullName);

            // a row without a text (an item synced with none) holds no text either
            if(enumLang is not null && enumLang.Text is not null)
            {
                // Each {0}, {1} placeholder in the stored text takes the matching entry of args. A
                // placeholder with no matching argument throws FormatException.
                return string.Format(enumLang.Text, args);
            }

            return null;
        }

        /// <summary>
        /// 同步枚举项文本：每个尚无记录的枚举项写入一行（全名为枚举类型全名.项名，文本取其登记的文本），返回枚举类型数
        /// </summary>
        public int SyncEnumItems()
        {
            var enumTypes = MyType.GetEnumTypes();
            // Every stored FullName is loaded once into a set, so checking each enum item costs no
            // further query.
            var saved = new HashSet<string>(GetObjects<EnumLang>(p => p.Id > 0).Select(p => p.FullName));
            var posts = new List<EnumLang>();
            foreach (var enumType in enumTypes)
            {
                foreach (var item in enumType.Items)
                {
                    var enumLang = new EnumLang() { FullName = enumType.TypeName + "." + item.Code, Lang = enumType.Lang, TextCN = item.Text, Text = item.Text };
                    // HashSet.Add returns false for a name that is already present, so an item
                    // that is already stored is skipped. A name that repeats across enum types is
                    // also queued only once.
                    if (saved.Add(enumLang.FullName))
                    {
                        enumLang.SetState(ObjectStateType.New);
                        posts.Add(enumLang);
                    }
                }
            }
            // SaveObjects runs even when posts is empty, that is, when every item was already
            // stored.
            SaveObjects(posts.ToArray());
            // The result counts the enum types that were scanned, not the rows inserted. For
            // example, three types with nothing new still return 3.
            return enumTypes.Length;
        }
    }
}
