/*
 * Maps a file name to a MIME content-type string by its extension. A static constructor fills one
 * shared, case-sensitive dictionary whose keys are lowercase extensions with a leading dot.
 * GetContentType takes the text from the last dot onward, lowercases it and looks it up in that
 * table. Names with no dot, and extensions missing from the table, get UnknownContentType. That
 * fallback is read at call time, so assigning it changes the result of later lookups. The table
 * and the fallback are static, so every caller in the process shares them, and any code can add or
 * replace entries through the public field.
 */
namespace Torlador.Melbetro.Containers;

/// <summary>
/// The class has only static members and no instance state, so all uses go through the type name,
/// and the static constructor has finished before any member is used.
/// </summary>
public class ContentTypesContainer
{
    /// <summary>
    /// Extension-to-type table shared by the whole process. It is created with the default string
    /// comparer, which is ordinal and case-sensitive, and GetContentType lowercases the extension
    /// before every lookup. A key added here must therefore be lowercase and begin with a dot, or
    /// no file name can reach it. For example, a key ".JPG" would never match, because "photo.JPG"
    /// is looked up as ".jpg".
    /// </summary>
    public static Dictionary<string, string> _mapping = new();

    /// <summary>
    /// Fallback returned for names without a dot and for extensions missing from the table.
    /// GetContentType reads it on each call instead of keeping a copy. Assigning a new value, such
    /// as "application/unknown", therefore changes every later lookup from every caller in the
    /// process, including lookups already in progress that have not yet reached their return.
    /// </summary>
    public static string UnknownContentType { get; set; } = "application/octet-stream";

    /// <summary>
    /// Runs once, before the first access to any static member, so the table is complete before
    /// GetContentType or the field is first used. The entries are not sorted. They form two long
    /// alphabetical runs, and several extensions appear in both runs with different types. Only the
    /// first value for each extension is kept, as the comment below explains.
    /// </summary>
    static ContentTypesContainer()
    {
        // Every entry goes through TryAdd, which leaves an existing key untouched and returns
        // false instead of throwing. When an extension appears more than once, the earliest line
        // wins and later ones have no effect. For example, ".tif" keeps "application/x-tif" and
        // the two later "image/tiff" lines are ignored. ".jpg" keeps "image/jpeg", ".png"
        // keeps "image/png" and ".ico" keeps "application/x-ico". To change the type for an
        // extension, edit its first occurrence or remove the earlier one; adding a new line below
        // does nothing.
        _mapping.TryAdd(".a11", "application/x-a11");
        _mapping.TryAdd(".ai", "application/postscript");
        _mapping.TryAdd(".aifc", "audio/aiff");
        _mapping.TryAdd(".anv", "application/x-anv");
        _mapping.TryAdd(".asa", "text/asa");
        _mapping.TryAdd(".asp", "text/asp");
        _mapping.TryAdd(".au", "audio/basic");
        _mapping.TryAdd(".awf", "application/vnd.adobe.workflow");
        _mapping.TryAdd(".bmp", "application/x-bmp");
        _mapping.TryAdd(".c4t", "application/x-c4t");
        _mapping.TryAdd(".cal", "application/x-cals");
        _mapping.TryAdd(".cdf", "application/x-netcdf");
        _mapping.TryAdd(".cel", "application/x-cel");
        _mapping.TryAdd(".cg4", "application/x-g4");
        _mapping.TryAdd(".cit", "application/x-cit");
        _mapping.TryAdd(".cml", "text/xml");
        _mapping.TryAdd(".cmx", "application/x-cmx");
        _mapping.TryAdd(".crl", "application/pkix-crl");
        _mapping.TryAdd(".csi", "application/x-csi");
        _mapping.TryAdd(".csv", "text/csv");
        _mapping.TryAdd(".dbf", "application/x-dbf");
        _mapping.TryAdd(".dbx", "application/x-dbx");
        _mapping.TryAdd(".dcx", "application/x-dcx");
        _mapping.TryAdd(".dgn", "application/x-dgn");
        _mapping.TryAdd(".dll", "application/x-msdownload");
        _mapping.TryAdd(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
        _mapping.TryAdd(".dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template");
        _mapping.TryAdd(".dtd", "text/xml");
        // This line comes first, so ".dwf" resolves to "application/x-dwf". The later
        // "Model/vnd.dwf" line for the same key never takes effect.
        _mapping.TryAdd(".dwf", "application/x-dwf");
        _mapping.TryAdd(".dxb", "application/x-dxb");
        _mapping.TryAdd(".edn", "application/vnd.adobe.edn");
        _mapping.TryAdd(".eml", "message/rfc822");
        _mapping.TryAdd(".epi", "application/x-epi");
        // ".eps" keeps "application/postscript". The later "application/x-ps" line for ".eps" is
        // ignored.
        _mapping.TryAdd(".eps", "application/postscript");
        _mapping.TryAdd(".exe", "application/x-msdownload");
        _mapping.TryAdd(".fdf", "application/vnd.fdf");
        _mapping.TryAdd(".fo", "text/xml");
        _mapping.TryAdd(".g4", "application/x-g4");
        // Key made of the dot alone. It is reached only when a name's last character is a dot. For
        // example, "report." gives the extension "." and returns "application/x-", not
        // UnknownContentType.
        _mapping.TryAdd(".", "application/x-");
        _mapping.TryAdd(".gl2", "application/x-gl2");
        _mapping.TryAdd(".hgl", "application/x-hgl");
        _mapping.TryAdd(".hpg", "application/x-hpgl");
        _mapping.TryAdd(".hqx", "application/mac-binhex40");
        _mapping.TryAdd(".hta", "application/hta");
        _mapping.TryAdd(".htm", "text/html");
        _mapping.TryAdd(".htt", "text/webviewhtml");
        _mapping.TryAdd(".icb", "application/x-icb");
        _mapping.TryAdd(".ico", "application/x-ico");
        _mapping.TryAdd(".ig4", "application/x-g4");
        _mapping.TryAdd(".iii", "application/x-iphone");
        _mapping.TryAdd(".ins", "application/x-internet-signup");
        _mapping.TryAdd(".isp", "application/x-internet-signup");
        _mapping.TryAdd(".java", "java/*");
        // ".jpe" keeps "image/jpeg" from this line. The later "application/x-jpe" line is ignored.
        _mapping.TryAdd(".jpe", "image/jpeg");
        _mapping.TryAdd(".jpeg", "image/jpeg");
        _mapping.TryAdd(".jpg", "image/jpeg");
        _mapping.TryAdd(".jsp", "text/html");
        _mapping.TryAdd(".lar", "application/x-laplayer-reg");
        _mapping.TryAdd(".lavs", "audio/x-liquid-secure");
        _mapping.TryAdd(".lmsff", "audio/x-la-lms");
        _mapping.TryAdd(".ltr", "application/x-ltr");
        _mapping.TryAdd(".m2v", "video/x-mpeg");
        _mapping.TryAdd(".m4e", "video/mpeg4");
        _mapping.TryAdd(".man", "application/x-troff-man");
        // ".mdb" resolves to "application/msaccess". The later "application/x-mdb" line for the
        // same key has no effect.
        _mapping.TryAdd(".mdb", "application/msaccess");
        _mapping.TryAdd(".mfp", "application/x-shockwave-flash");
        _mapping.TryAdd(".mhtml", "message/rfc822");
        _mapping.TryAdd(".mid", "audio/mid");
        _mapping.TryAdd(".mil", "application/x-mil");
        _mapping.TryAdd(".mnd", "audio/x-musicnet-download");
        _mapping.TryAdd(".mocha", "application/x-javascript");
        _mapping.TryAdd(".movie", "video/x-sgi-movie");
        _mapping.TryAdd(".mp2", "audio/mp2");
        _mapping.TryAdd(".mp3", "audio/mpeg");
        _mapping.TryAdd(".mpa", "video/x-mpg");
        _mapping.TryAdd(".mpe", "video/x-mpeg");
        _mapping.TryAdd(".mpg", "video/mpg");
        _mapping.TryAdd(".mpp", "application/vnd.ms-project");
        _mapping.TryAdd(".mpt", "application/vnd.ms-project");
        _mapping.TryAdd(".mpv2", "video/mpeg");
        _mapping.TryAdd(".mpx", "application/vnd.ms-project");
        _mapping.TryAdd(".mxp", "application/x-mmxp");
        _mapping.TryAdd(".nrf", "application/x-nrf");
        _mapping.TryAdd(".odc", "text/x-ms-odc");
        _mapping.TryAdd(".p10", "application/pkcs10");
        _mapping.TryAdd(".p7b", "application/x-pkcs7-certificates");
        _mapping.TryAdd(".p7m", "application/pkcs7-mime");
        _mapping.TryAdd(".p7s", "application/pkcs7-signature");
        _mapping.TryAdd(".pci", "application/x-pci");
        _mapping.TryAdd(".pcx", "application/x-pcx");
        _mapping.TryAdd(".pdb", "chemical/x-pdb");
        _mapping.TryAdd(".pfx", "application/x-pkcs12");
        _mapping.TryAdd(".pic", "application/x-pic");
        _mapping.TryAdd(".pl", "application/x-perl");
        _mapping.TryAdd(".pls", "audio/scpls");
        _mapping.TryAdd(".png", "image/png");
        _mapping.TryAdd(".pot", "application/vnd.ms-powerpoint");
        _mapping.TryAdd(".ppa", "application/vnd.ms-powerpoint");
        _mapping.TryAdd(".pps", "application/vnd.ms-powerpoint");
        // ".ppt" keeps "application/vnd.ms-powerpoint". The later "application/x-ppt" line is
        // ignored. The same first-wins rule makes ".ps" below resolve to "application/postscript"
        // rather than "application/x-ps".
        _mapping.TryAdd(".ppt", "application/vnd.ms-powerpoint");
        _mapping.TryAdd(".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
        _mapping.TryAdd(".prf", "application/pics-rules");
        _mapping.TryAdd(".prt", "application/x-prt");
        _mapping.TryAdd(".ps", "application/postscript");
        _mapping.TryAdd(".pwz", "application/vnd.ms-powerpoint");
        _mapping.TryAdd(".ra", "audio/vnd.rn-realaudio");
        _mapping.TryAdd(".ras", "application/x-ras");
        _mapping.TryAdd(".rdf", "text/xml");
        _mapping.TryAdd(".red", "application/x-red");
        _mapping.TryAdd(".rjs", "application/vnd.rn-realsystem-rjs");
        _mapping.TryAdd(".rlc", "application/x-rlc");
        _mapping.TryAdd(".rm", "application/vnd.rn-realmedia");
        _mapping.TryAdd(".rmi", "audio/mid");
        _mapping.TryAdd(".rmm", "audio/x-pn-realaudio");
        _mapping.TryAdd(".rms", "application/vnd.rn-realmedia-secure");
        _mapping.TryAdd(".rmx", "application/vnd.rn-realsystem-rmx");
        _mapping.TryAdd(".rp", "image/vnd.rn-realpix");
        _mapping.TryAdd(".rsml", "application/vnd.rn-rsml");
        // ".rtf" resolves to "application/msword" from this line. The later "application/x-rtf"
        // entry is ignored, so a lookup of "notes.rtf" returns the Word type.
        _mapping.TryAdd(".rtf", "application/msword");
        _mapping.TryAdd(".rv", "video/vnd.rn-realvideo");
        _mapping.TryAdd(".sat", "application/x-sat");
        _mapping.TryAdd(".sdw", "application/x-sdw");
        _mapping.TryAdd(".sisx", "application/vnd.symbian.install");
        _mapping.TryAdd(".slb", "application/x-slb");
        _mapping.TryAdd(".sldx", "application/vnd.openxmlformats-officedocument.presentationml.slide");
        _mapping.TryAdd(".smi", "application/smil");
        _mapping.TryAdd(".smk", "application/x-smk");
        _mapping.TryAdd(".sol", "text/plain");
        _mapping.TryAdd(".spc", "application/x-pkcs7-certificates");
        _mapping.TryAdd(".spp", "text/xml");
        _mapping.TryAdd(".sst", "application/vnd.ms-pki.certstore");
        _mapping.TryAdd(".stm", "text/html");
        _mapping.TryAdd(".svg", "image/svg+xml");
        _mapping.TryAdd(".tdf", "application/x-tdf");
        _mapping.TryAdd(".tga", "application/x-tga");
        _mapping.TryAdd(".tif", "application/x-tif");
        _mapping.TryAdd(".tld", "text/xml");
        _mapping.TryAdd(".torrent", "application/x-bittorrent");
        _mapping.TryAdd(".txt", "text/plain");
        _mapping.TryAdd(".uls", "text/iuls");
        _mapping.TryAdd(".vda", "application/x-vda");
        _mapping.TryAdd(".vml", "text/xml");
        // ".vsd" keeps "application/vnd.visio" over the later "application/x-vsd". ".vst" two
        // lines down goes the other way: its first line maps it to "application/x-vst", so the
        // later "application/vnd.visio" line for ".vst" does nothing.
        _mapping.TryAdd(".vsd", "application/vnd.visio");
        _mapping.TryAdd(".vss", "application/vnd.visio");
        _mapping.TryAdd(".vst", "application/x-vst");
        _mapping.TryAdd(".vsx", "application/vnd.visio");
        _mapping.TryAdd(".vxml", "text/xml");
        _mapping.TryAdd(".wax", "audio/x-ms-wax");
        _mapping.TryAdd(".wb2", "application/x-wb2");
        _mapping.TryAdd(".wbmp", "image/vnd.wap.wbmp");
        _mapping.TryAdd(".wk3", "application/x-wk3");
        _mapping.TryAdd(".wkq", "application/x-wkq");
        _mapping.TryAdd(".wm", "video/x-ms-wm");
        _mapping.TryAdd(".wmd", "application/x-ms-wmd");
        _mapping.TryAdd(".wml", "text/vnd.wap.wml");
        _mapping.TryAdd(".wmx", "video/x-ms-wmx");
        _mapping.TryAdd(".wp6", "application/x-wp6");
        _mapping.TryAdd(".wpg", "application/x-wpg");
        _mapping.TryAdd(".wq1", "application/x-wq1");
        _mapping.TryAdd(".wri", "application/x-wri");
        _mapping.TryAdd(".ws", "application/x-ws");
        _mapping.TryAdd(".wsc", "text/scriptlet");
        _mapping.TryAdd(".wvx", "video/x-ms-wvx");
        _mapping.TryAdd(".x_b", "application/x-x_b");
        _mapping.TryAdd(".xdr", "text/xml");
        _mapping.TryAdd(".xfdf", "application/vnd.adobe.xfdf");
        // ".xls" keeps "application/vnd.ms-excel". The later "application/x-xls" line is ignored.
        _mapping.TryAdd(".xls", "application/vnd.ms-excel");
        _mapping.TryAdd(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        _mapping.TryAdd(".xlw", "application/x-xlw");
        _mapping.TryAdd(".xpl", "audio/scpls");
        _mapping.TryAdd(".xql", "text/xml");
        _mapping.TryAdd(".xsd", "text/xml");
        _mapping.TryAdd(".xslt", "text/xml");
        _mapping.TryAdd(".x_t", "application/x-x_t");
        _mapping.TryAdd(".yml", "text/vnd.yml");
        // From here on, many keys already appear above, and each of those repeats is a silent
        // no-op. To see which type a file actually gets, look only at the first line for its key.
        _mapping.TryAdd(".tar", "application/x-tar");
        _mapping.TryAdd(".tif", "image/tiff");
        _mapping.TryAdd(".acp", "audio/x-mei-aac");
        _mapping.TryAdd(".aif", "audio/aiff");
        _mapping.TryAdd(".aiff", "audio/aiff");
        _mapping.TryAdd(".apk", "application/vnd.android.package-archive");
        _mapping.TryAdd(".asf", "video/x-ms-asf");
        _mapping.TryAdd(".asx", "video/x-ms-asf");
        _mapping.TryAdd(".avi", "video/avi");
        _mapping.TryAdd(".biz", "text/xml");
        _mapping.TryAdd(".bot", "application/x-bot");
        _mapping.TryAdd(".c90", "application/x-c90");
        _mapping.TryAdd(".cat", "application/vnd.ms-pki.seccat");
        _mapping.TryAdd(".cdr", "application/x-cdr");
        _mapping.TryAdd(".cer", "application/x-x509-ca-cert");
        _mapping.TryAdd(".cgm", "application/x-cgm");
        _mapping.TryAdd(".class", "java/");
        _mapping.TryAdd(".cmp", "application/x-cmp");
        _mapping.TryAdd(".cot", "application/x-cot");
        _mapping.TryAdd(".crt", "application/x-x509-ca-cert");
        _mapping.TryAdd(".css", "text/css");
        _mapping.TryAdd(".cut", "application/x-cut");
        _mapping.TryAdd(".dbm", "application/x-dbm");
        _mapping.TryAdd(".dcd", "text/xml");
        _mapping.TryAdd(".der", "application/x-x509-ca-cert");
        _mapping.TryAdd(".dib", "application/x-dib");
        _mapping.TryAdd(".doc", "application/msword");
        _mapping.TryAdd(".dot", "application/msword");
        _mapping.TryAdd(".drw", "application/x-drw");
        _mapping.TryAdd(".dwf", "Model/vnd.dwf");
        _mapping.TryAdd(".dwg", "application/x-dwg");
        _mapping.TryAdd(".dxf", "application/x-dxf");
        _mapping.TryAdd(".emf", "application/x-emf");
        _mapping.TryAdd(".ent", "text/xml");
        _mapping.TryAdd(".eps", "application/x-ps");
        _mapping.TryAdd(".etd", "application/x-ebx");
        _mapping.TryAdd(".fax", "image/fax");
        _mapping.TryAdd(".fif", "application/fractals");
        _mapping.TryAdd(".frm", "application/x-frm");
        _mapping.TryAdd(".gbr", "application/x-gbr");
        _mapping.TryAdd(".gif", "image/gif");
        _mapping.TryAdd(".gp4", "application/x-gp4");
        _mapping.TryAdd(".hmr", "application/x-hmr");
        _mapping.TryAdd(".hpl", "application/x-hpl");
        _mapping.TryAdd(".hrf", "application/x-hrf");
        _mapping.TryAdd(".htc", "text/x-component");
        _mapping.TryAdd(".html", "text/html");
        _mapping.TryAdd(".htx", "text/html");
        _mapping.TryAdd(".ico", "image/x-icon");
        _mapping.TryAdd(".iff", "application/x-iff");
        _mapping.TryAdd(".igs", "application/x-igs");
        _mapping.TryAdd(".img", "application/x-img");
        _mapping.TryAdd(".ipa", "application/vnd.iphone");
        _mapping.TryAdd(".ivf", "video/x-ivf");
        _mapping.TryAdd(".jfif", "image/jpeg");
        _mapping.TryAdd(".jpe", "application/x-jpe");
        _mapping.TryAdd(".jpg", "image/jpeg");
        _mapping.TryAdd(".js", "application/x-javascript");
        _mapping.TryAdd(".la1", "audio/x-liquid-file");
        _mapping.TryAdd(".latex", "application/x-latex");
        _mapping.TryAdd(".lbm", "application/x-lbm");
        _mapping.TryAdd(".ls", "application/x-javascript");
        _mapping.TryAdd(".m1v", "video/x-mpeg");
        _mapping.TryAdd(".m3u", "audio/mpegurl");
        _mapping.TryAdd(".mac", "application/x-mac");
        _mapping.TryAdd(".math", "text/xml");
        _mapping.TryAdd(".mdb", "application/x-mdb");
        _mapping.TryAdd(".mht", "message/rfc822");
        _mapping.TryAdd(".mi", "application/x-mi");
        _mapping.TryAdd(".midi", "audio/mid");
        _mapping.TryAdd(".mml", "text/xml");
        _mapping.TryAdd(".mns", "audio/x-musicnet-stream");
        _mapping.TryAdd(".mov", "video/quicktime");
        _mapping.TryAdd(".mp1", "audio/mp1");
        _mapping.TryAdd(".mp2v", "video/mpeg");
        _mapping.TryAdd(".mp4", "video/mp4");
        _mapping.TryAdd(".mpd", "application/vnd.ms-project");
        _mapping.TryAdd(".mpeg", "video/mpg");
        _mapping.TryAdd(".mpga", "audio/rn-mpeg");
        _mapping.TryAdd(".mps", "video/x-mpeg");
        _mapping.TryAdd(".mpv", "video/mpg");
        _mapping.TryAdd(".mpw", "application/vnd.ms-project");
        _mapping.TryAdd(".mtx", "text/xml");
        _mapping.TryAdd(".net", "image/pnetvue");
        _mapping.TryAdd(".nws", "message/rfc822");
        _mapping.TryAdd(".out", "application/x-out");
        _mapping.TryAdd(".p12", "application/x-pkcs12");
        _mapping.TryAdd(".p7c", "application/pkcs7-mime");
        _mapping.TryAdd(".p7r", "application/x-pkcs7-certreqresp");
        _mapping.TryAdd(".pc5", "application/x-pc5");
        _mapping.TryAdd(".pcl", "application/x-pcl");
        _mapping.TryAdd(".pdf", "application/pdf");
        _mapping.TryAdd(".pdx", "application/vnd.adobe.pdx");
        _mapping.TryAdd(".pgl", "application/x-pgl");
        _mapping.TryAdd(".pko", "application/vnd.ms-pki.pko");
        _mapping.TryAdd(".plg", "text/html");
        _mapping.TryAdd(".plt", "application/x-plt");
        _mapping.TryAdd(".png", "application/x-png");
        _mapping.TryAdd(".potx", "application/vnd.openxmlformats-officedocument.presentationml.template");
        _mapping.TryAdd(".ppm", "application/x-ppm");
        _mapping.TryAdd(".ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow");
        _mapping.TryAdd(".ppt", "application/x-ppt");
        _mapping.TryAdd(".pr", "application/x-pr");
        _mapping.TryAdd(".prn", "application/x-prn");
        _mapping.TryAdd(".ps", "application/x-ps");
        _mapping.TryAdd(".ptn", "application/x-ptn");
        _mapping.TryAdd(".r3t", "text/vnd.rn-realtext3d");
        _mapping.TryAdd(".ram", "audio/x-pn-realaudio");
        _mapping.TryAdd(".rat", "application/rat-file");
        _mapping.TryAdd(".rec", "application/vnd.rn-recording");
        _mapping.TryAdd(".rgb", "application/x-rgb");
        _mapping.TryAdd(".rjt", "application/vnd.rn-realsystem-rjt");
        _mapping.TryAdd(".rle", "application/x-rle");
        _mapping.TryAdd(".rmf", "application/vnd.adobe.rmf");
        _mapping.TryAdd(".rmj", "application/vnd.rn-realsystem-rmj");
        _mapping.TryAdd(".rmp", "application/vnd.rn-rn_music_package");
        _mapping.TryAdd(".rmvb", "application/vnd.rn-realmedia-vbr");
        _mapping.TryAdd(".rnx", "application/vnd.rn-realplayer");
        _mapping.TryAdd(".rpm", "audio/x-pn-realaudio-plugin");
        _mapping.TryAdd(".rt", "text/vnd.rn-realtext");
        _mapping.TryAdd(".rtf", "application/x-rtf");
        _mapping.TryAdd(".sam", "application/x-sam");
        _mapping.TryAdd(".sdp", "application/sdp");
        _mapping.TryAdd(".sis", "application/vnd.symbian.install");
        _mapping.TryAdd(".sit", "application/x-stuffit");
        _mapping.TryAdd(".sld", "application/x-sld");
        _mapping.TryAdd(".slk", "drawing/x-slk");
        _mapping.TryAdd(".smil", "application/smil");
        _mapping.TryAdd(".snd", "audio/basic");
        _mapping.TryAdd(".sor", "text/plain");
        _mapping.TryAdd(".spl", "application/futuresplash");
        _mapping.TryAdd(".ssm", "application/streamingmedia");
        _mapping.TryAdd(".stl", "application/vnd.ms-pki.stl");
        _mapping.TryAdd(".sty", "application/x-sty");
        _mapping.TryAdd(".swf", "application/x-shockwave-flash");
        _mapping.TryAdd(".tg4", "application/x-tg4");
        _mapping.TryAdd(".tif", "image/tiff");
        // ".tiff" appears nowhere above, so it really does map to "image/tiff". By contrast,
        // ".tif" still returns "application/x-tif" from its first line, which means "scan.tif" and
        // "scan.tiff" get different types.
        _mapping.TryAdd(".tiff", "image/tiff");
        _mapping.TryAdd(".top", "drawing/x-top");
        _mapping.TryAdd(".tsd", "text/xml");
        _mapping.TryAdd(".uin", "application/x-icq");
        _mapping.TryAdd(".vcf", "text/x-vcard");
        _mapping.TryAdd(".vdx", "application/vnd.visio");
        _mapping.TryAdd(".vpg", "application/x-vpeg005");
        _mapping.TryAdd(".vsd", "application/x-vsd");
        _mapping.TryAdd(".vst", "application/vnd.visio");
        _mapping.TryAdd(".vsw", "application/vnd.visio");
        _mapping.TryAdd(".vtx", "application/vnd.visio");
        _mapping.TryAdd(".wav", "audio/wav");
        _mapping.TryAdd(".wb1", "application/x-wb1");
        _mapping.TryAdd(".wb3", "application/x-wb3");
        _mapping.TryAdd(".wiz", "application/msword");
        _mapping.TryAdd(".wk4", "application/x-wk4");
        _mapping.TryAdd(".wks", "application/x-wks");
        _mapping.TryAdd(".wma", "audio/x-ms-wma");
        _mapping.TryAdd(".wmf", "application/x-wmf");
        _mapping.TryAdd(".wmv", "video/x-ms-wmv");
        _mapping.TryAdd(".wmz", "application/x-ms-wmz");
        _mapping.TryAdd(".wpd", "application/x-wpd");
        _mapping.TryAdd(".wpl", "application/vnd.ms-wpl");
        _mapping.TryAdd(".wr1", "application/x-wr1");
        _mapping.TryAdd(".wrk", "application/x-wrk");
        _mapping.TryAdd(".ws2", "application/x-ws");
        _mapping.TryAdd(".wsdl", "text/xml");
        _mapping.TryAdd(".xap", "application/x-silverlight-app");
        _mapping.TryAdd(".xdp", "application/vnd.adobe.xdp");
        _mapping.TryAdd(".xfd", "application/vnd.adobe.xfd");
        _mapping.TryAdd(".xhtml", "text/html");
        _mapping.TryAdd(".xls", "application/x-xls");
        _mapping.TryAdd(".xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template");
        _mapping.TryAdd(".xml", "text/xml");
        _mapping.TryAdd(".xq", "text/xml");
        _mapping.TryAdd(".xquery", "text/xml");
        _mapping.TryAdd(".xsl", "text/xml");
        _mapping.TryAdd(".xwd", "application/x-xwd");
        _mapping.TryAdd(".yaml", "text/vnd.yaml");
        // ".webp" and ".zip" are new keys, so both take effect. Before appending an entry, search
        // the whole list for its key, because a repeat is dropped by TryAdd without any error at
        // startup.
        _mapping.TryAdd(".webp", "image/webp");
        _mapping.TryAdd(".zip", "application/zip");
    }

    /// <summary>
    /// Returns the content type for the final extension of a name. Only the segment after the last
    /// dot counts, and that dot may lie in a directory part of a path. For example,
    /// "archive.tar.gz" looks up ".gz" and gets UnknownContentType, and "dir.v2/readme" looks up
    /// ".v2/readme" and misses. A name whose only dot is its first character, such as ".css", is
    /// treated entirely as an extension and returns "text/css".
    /// </summary>
    public static string GetContentType(string fileName)
    {
        // LastIndexOf returns -1 when there is no dot, so names such as "README" and the empty
        // string return the fallback before any slicing. Because an instance method is called on
        // the argument, a null name throws NullReferenceException here.
        if (fileName.LastIndexOf('.') < 0)
        {
            return UnknownContentType;
        }

        // The range slice runs from the dot to the end and keeps the dot, which matches the ".ext"
        // form of the keys. For "Photo.JPG", the last dot is at index 5, the slice is ".JPG" and
        // it lowercases to ".jpg". ToLower uses the current culture, so under casing rules such as
        // Turkish an uppercase "I" becomes a dotless i, and ".ICO" would then miss ".ico".
        var extension = fileName[fileName.LastIndexOf('.')..].ToLower();
        // A missing key returns the fallback rather than throwing. For example, ".jpg" returns
        // "image/jpeg", while ".heic", which is not in the table, returns UnknownContentType. The
        // fallback is read at this moment, so the value returned is whatever it was last set to.
        return _mapping.ContainsKey(extension) ? _mapping[extension] : UnknownContentType;
    }
}
