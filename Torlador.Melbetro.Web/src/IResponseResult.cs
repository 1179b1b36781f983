namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 响应结果：ResponseData 写出其 ToString()
    /// </summary>
    public interface IResponseResult
    {
        string ToString();
    }
}
