namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// Json对象
    /// </summary>
    public interface IJsonObject : IObject, IXmlNode
    {
        /// <summary>
        /// 转化为字符串（带转义符）
        /// </summary>
        /// <param name="toUnioncode">是否转化为统一码格式（支持跨平台，默认转化）: 
        /// <para> True: 是（默认）。</para>
        /// <para> False: 否。</para>
        /// 
        /// <para class="en">Whether to convert to Union Code format (supports cross platform, default conversion): </para>
        /// <para class="en">True: Yes (default).</para>
        /// <para class="en">False: No.</para>
        /// </param>
        /// <returns></returns>
        string ToString(bool toUnioncode = true);
    }

}
