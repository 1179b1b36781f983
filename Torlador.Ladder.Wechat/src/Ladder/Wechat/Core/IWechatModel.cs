using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Marks the plug-in's ORM models (the vx_* tables), the ones IWxDbStorage.InitialTable&lt;T&gt; may create tables for.
    /// </summary>
    public interface IWechatModel : IBizObject
    {
    }
}
