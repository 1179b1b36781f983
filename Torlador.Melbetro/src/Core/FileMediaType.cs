/*
 * Top-level media categories, with All first at zero and Other last.
 */
namespace Torlador.Melbetro.Core;

public enum FileMediaType
{
    All,
    Image,
    Text,
    Message,
    Audio,
    Video,
    Application,
    Other
}
