namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 初始化方法中的异常处理程序委托
    /// </summary>
    /// <param name="msg">异常信息描述</param>
    public delegate void InitialErrorHander(string msg);
}
