/*
 * Storage purpose categories, with one enum of sub-directories per category whose Value attribute
 * gives the path segment. In OssPurposeType, every member other than None and All is a distinct
 * power of two, so the members combine as bit masks. All is 255, the union of all eight bits.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.ComponentModel;

namespace Torlador.Melbetro.SAAS
{    
    /// <summary>
    /// Values work as bits: Merchant | Goods = 1 | 32 = 33, and (33 &amp; Member) is 0, so Member
    /// is not included in that combination.
    /// </summary>
    public enum OssPurposeType
    {
        /// <summary>
        /// 无
        /// </summary>
        [Text("无", LangCode.zh_CN)]
        None = 0,

        [Text("商户", LangCode.zh_CN)]
        Merchant = 1,

        [Text("会员", LangCode.zh_CN)]
        Member = 2,        

        [Text("素材库", LangCode.zh_CN)]
        Material = 4,        

        /// <summary>
        /// 虚拟文件系统，存放公司知识文档，这些文档时完全脱离公司制度管理的一个目录系统
        /// </summary>
        [Text("虚拟文件系统", LangCode.zh_CN)]
        VFS = 8,

        /// <summary>
        /// 内容发布，将文章发布到公司官网，新闻网
        /// </summary>
        [Description("用于存储用户撰写的文章，用于建立公司的知识库")]
        [Text("内容发布", LangCode.zh_CN)]
        CMS = 16,

        /// <summary>
        /// 商品管理
        /// 系统的商品图片和相关信息文档存储在此目录下
        /// </summary>
        [Text("商品", LangCode.zh_CN)]
        Goods = 32,

        /// <summary>
        /// 问答系统，按登记的问答题（这是一个标准公司内部实施运维时管理知识文档的制度）这是一个基础知识系统
        /// </summary>
        [Text("问答", LangCode.zh_CN)]
        [Description("用于建立问答知识库，为内外部人员提供培训资料或操作手册")]
        FAQ = 64,

        /// <summary>
        /// 考题库，需要设计到考题库，相关的考场，设定模拟考场。 之间的联系等
        /// </summary>
        [Text("题库", LangCode.zh_CN)]
        [Description("用于建立有问题和答案的题库，用于测试或问卷调查")]
        EQB = 128,

        /// <summary>
        /// 255 = 1+2+4+8+16+32+64+128, so All &amp; x equals x for every single purpose above.
        /// </summary>
        [Text("全部", LangCode.zh_CN)]
        All = 255,
    }

    /// <summary>
    /// Member and merchant storage each have only a root entry, mapped to "/".
    /// </summary>
    public enum OssForMember
    {
        [Value("/")]
        [Text("根目录", LangCode.zh_CN)]
        Default,
    }

    public enum OssForMerchant
    {
        [Value("/")]
        [Text("根目录", LangCode.zh_CN)]
        Default,
    }

    public enum OssForMaterial
    {
        [Value("image")]
        Image,
        [Value("video")]
        Video,
    }

    public enum OssForVFS
    {
        [Description("用于存储用户撰写的文章，用于建立公司的知识库")]
        [Value("doc")]
        Doc,
        [Value("file")]
        File,
    }

    /// <summary>
    /// Several members share a Value: Article, Share, Form and Page all map to "html", and Image,
    /// QrCode and Poster all map to "img", so a Value alone does not identify one member.
    /// </summary>
    public enum OssForCMS
    {
        [Description("用于存储中台发布的新闻，为各应用提供新闻内容")]
        [Value("news")]
        News,
        [Description("用于存储各应用发布博客内容")]
        [Value("blog")]
        Blog,        
        [Value("html")]
        Article,


        [Description("用于存储用户撰写的文章，可以向他人进行知识分享")]
        [Value("html")]
        Share,

        [Description("用于建立开发式的社区论坛，在企业内部或客户之间搭建一个开放式的沟通平台")]
        [Value("bbs")]
        BBS,

        [Value("html")]
        Form,

        [Value("html")]
        Page,

        [Value("img")]
        Image,

        [Value("img")]
        QrCode,

        [Value("img")]
        Poster,
    }

    /// <summary>
    /// Goods images use "gimg", which is distinct from the "img" that OssForCMS uses.
    /// </summary>
    public enum OssForGoods
    {
        [Text("商品图片", LangCode.zh_CN)]
        [Value("gimg")]
        Image,

        [Text("商品详情页", LangCode.zh_CN)]
        [Value("html")]
        Html,
    }

    public enum OssForFAQ
    {
        [Text("根目录", LangCode.zh_CN)]
        [Value("faq")]
        FAQ,
    }

    public enum OssForEQB
    {
        [Text("根目录", LangCode.zh_CN)]
        [Value("eqb")]
        EQB,
    }
}
