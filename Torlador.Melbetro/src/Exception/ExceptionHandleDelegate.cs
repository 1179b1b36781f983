using System;

namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// 异常处理方法委托
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public delegate ExceptionHandleResult ExceptionHandleDelegate(ExceptionObject[] list);
}
