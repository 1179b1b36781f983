namespace Torlador.Melbetro.Core
{
    ///<summary>
    ///数据值类型
    ///</summary>
    public enum ValueType
    {
        ///<summary>
        ///未知
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("unknown")]
        Unknown = 0,
        ///<summary>
        ///字符串
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("string")]
        String = 1,
        ///<summary>
        ///小数/浮点数
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("decimal")]
        Decimal = 2,
        ///<summary>
        ///枚举值/索引
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("enum")]
        Enum,
        ///<summary>
        ///Json 对象
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("json")]
        Json,
        ///<summary>
        ///数组 
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("array")]
        Array,
        ///<summary>
        ///Json 数组
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("json array")]
        JsonArray,
        ///<summary>
        ///文件 
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("file")]
        File,
        ///<summary>
        ///数组 
        ///</summary>
        [Torlador.Melbetro.Attributes.Value("fiels")]
        FileArray
    }
}
