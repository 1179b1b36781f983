/*
 * Audio file kinds; only the catch-all values all and other exist.
 */
namespace Torlador.Melbetro.Core;

public enum AudioFileType
{
    all,
    other,
}
