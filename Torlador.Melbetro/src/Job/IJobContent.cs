namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 作业内容（由作业提供器执行的内容对象）
    /// </summary>
    public interface IJobContent
    {
    }
}
