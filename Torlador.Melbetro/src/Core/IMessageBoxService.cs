using System;

namespace Torlador.Melbetro.Core
{
    using Exception = System.Exception;
    /// <summary>
    /// 消息框服务接口
    /// </summary>
    [Obsolete("没有使用场景，远期版本中删除该接口")]
    public interface IMessageBoxService : IService
    {
        /// <summary>
        /// 显示消息 
        /// </summary>
        /// <param name="text"></param>
        void ShowMessage(string text);

        /// <summary>
        /// 显示警告
        /// </summary>
        /// <param name="text"></param>
        void ShowWarn(string text);
        /// <summary>
        /// 显示错误
        /// </summary>
        /// <param name="text"></param>
        void ShowError(string text);
        /// <summary>
        /// 显示异常
        /// </summary>
        /// <param name="ex"></param>
        void ShowException(Exception ex);
        /// <summary>
        /// 显示是否
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        bool ShowYesOrNo(string text);
    }
}
