using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using System;

namespace Torlador.Melbetro.Developer.Services
{
    /// <summary>
    /// Resolves localized texts for enum members from stored EnumLang rows.
    /// </summary>
    internal class LangService : BizBaseService, ILangService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Request;

        protected override IDBSession DbSession => ((OrmMetaPlugin)Config.GetConfig()).DbSession;

        public LangService() : base(false)
        { }

        public string GetEnumText<T>(T code,LangCode lang = LangCode.Chinese, params object[] args) where T : struct
        {
            return this.GetEnumText(typeof(T), code.ToString(), lang, args);
        }

        /// <summary>
        /// The lookup key is the enum type's full name, a dot and the member name; with no matching
        /// row the result is null, and the lang argument is not used in the lookup.
        /// </summary>
        public string GetEnumText(Type enumType, string code, LangCode lang = LangCode.Chinese, params object[] args)
        {
            string fullName = enumType.FullName + "." + code;
            var enumLang = this.GetObject<EnumLang>(p => p.FullName == fullName);

            if(enumLang is not null)
            {
                return string.Format(enumLang.Text, args);
            }

            return null;
        }

        /// <summary>
        /// Only counts the enum types found; nothing is written.
        /// </summary>
        public int SyncEnumItems()
        {
            var enumTypes = MyType.GetEnumTypes();
            return enumTypes.Length;
        }
    }
}
