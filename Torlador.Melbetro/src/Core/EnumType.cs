using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 枚举项：编码、值、文本
    /// </summary>
    public class EnumTypeItem
    {
        /// <summary>
        /// 编码（枚举项名称）
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 枚举值
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// 枚举结构（由 EnumsContainer 缓存）
    /// </summary>
    public class EnumType
    {
        private Type _type;

        /// <summary>
        /// 类型全名
        /// </summary>
        public string TypeName { get; private set; }
        /// <summary>
        /// 各项文本的语言
        /// </summary>
        public LangCode Lang { get; private set; }
        /// <summary>
        /// 枚举项
        /// </summary>
        public EnumTypeItem[] Items { get; private set; }

        /// <summary>
        /// 读取一个枚举类型的各项，文本取自结果代码容器
        /// </summary>
        public EnumType(Type type, LangCode lang)
        {
            _type = type;
            TypeName = type.FullName;
            Lang = lang;
            Items = type.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => new EnumTypeItem
                {
                    Code = f.Name,
                    Value = Convert.ToInt32(f.GetValue(null)),
                    Text = EnumsContainer.GetResultCodeText(type, f.Name, lang)
                })
                .ToArray();
        }

        /// <summary>
        /// 按编码或值取一项，语言不同时取该语言的文本
        /// </summary>
        public EnumTypeItem GetEnumItem(string value, LangCode lang)
        {
            var item = Items.FirstOrDefault(p => p.Code == value || p.Value.ToString() == value);
            if (item == null || lang == Lang)
                return item;
            return new EnumTypeItem { Code = item.Code, Value = item.Value, Text = EnumsContainer.GetResultCodeText(_type, item.Code, lang) };
        }
    }
}
