namespace Torlador.Melbetro.Core;

/// <summary>
/// Member names are lower-case and "all" is first, so it has the value 0 and is the default of an
/// unset field.
/// </summary>
public enum ApplicationFileType
{
    all,
    msword,
    ms_excel,
    x_ppt,
    pdf,
    json,
    other,
    // the name the Admin plug-in (011) gives a page's configuration file (JSON)
    PageJsonOrHtml = json,
}
