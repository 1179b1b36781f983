/*
 * Read-only page metadata typed by OgType, with title, image, author, URL, release date,
 * description, site name, video and audio sources and locale.
 */
using System;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IMetaProperty
    {
        string Title { get;   }
        OgType Type { get;   }
        string Image { get;   }
        string Author { get;   }
        string Url { get;   }
        string ReleaseDate { get; }

        string Description { get; }
        string SiteName { get; }

        string Videosrc { get; }
        string Audiosrc { get; } 
        string Locale { get; } 
    }
}
