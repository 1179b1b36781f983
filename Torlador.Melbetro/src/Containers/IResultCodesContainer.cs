namespace Torlador.Melbetro.Containers
{
    /// <summary>
    /// 结果代码容器（EnumsContainer、ResultCodesContainer 以静态方法提供结果代码文本）
    /// </summary>
    public interface IResultCodesContainer
    {
    }
}
