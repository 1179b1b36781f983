/*
 * Declares the entry kinds and initiator kinds of performance entries as plain enums without
 * display labels.
 */
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.ClientLogger.Models
{
    public enum EntryType
    {
        Mark = 0,
        /// <summary>
        /// Unnumbered members count up from zero, so inserting one renumbers every member after it.
        /// </summary>
        Measure,
        Resource,
        Navigation,
        Frame,
        Server,
        Paint
    }

    public enum InitiatorType
    {
        Link = 0,
        Script,
        Img,
        Iframe,
        Css,
        Xmlhttprequest,
        Navigation,
        Icon,
        Other
    }
}
