/*
 * Empty result type with no members; instances carry no data.
 */
namespace Torlador.Melbetro.SAAS.Entities
{
    public class MessagePublishResult
    {
    }
}
