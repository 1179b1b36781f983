using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Ladder.Core
{
    /// <summary>
    /// Marks the Ladder's ORM models (payments, refunds, users, Wechat configs), the ones
    /// LdDataStorage.InitialTable&lt;T&gt; may create tables for.
    /// </summary>
    public interface ILadderModel : IBizObject
    {
    }
}
