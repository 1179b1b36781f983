/*
 * Image formats as lower-case names, between all at zero and other.
 */
namespace Torlador.Melbetro.Core;

public enum ImageFileType
{
    all,
    png,
    jpg,
    jpeg,
    svg,
    gif,
    webp,
    other,
}
