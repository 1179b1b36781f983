/*
 * All (0x03) is QueryString (0x01) combined with FormData (0x02); None (0x00) is neither.
 */
namespace Torlador.Melbetro.WebApi.Core
{
	public enum ArgumentNullKeyType
	{
        None =0x00,
        QueryString = 0x01,
        FormData = 0x02,
        All = 0x03
	}
}
