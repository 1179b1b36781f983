/*
 * Result of adding a member: a success flag and message, plus the member key, an OpenId and a
 * code.
 */
namespace Torlador.Melbetro.SAAS.DTO
{
    public interface IAddMemberResult
    {
        bool Success { get; }

        string Message { get; }
        /// <summary>
        /// 会员主键或识别名
        /// </summary>
        string Key { get; }

        string OpenId { get; }

        string Code { get; }
    }
}
