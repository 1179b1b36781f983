/*
 * Enums describing where OSS storage is used. OssPurposeType gives each use one bit, from Merchant
 * = 1 up to EQB = 128, so uses can be combined with bitwise OR, and All = 255 is the OR of all
 * eight; None is 0. Each OssFor* enum lists the subdivisions of one purpose, and its Value
 * attribute carries a path segment such as "/" for the root or "image" for material images.
 */
using Torlador.Melbetro.Attributes;
using System.ComponentModel;
using System.Runtime;

namespace Torlador.PelroLix.Core
{
    /// <summary>
    /// OSS服务的使用场景
    /// </summary>
    public enum OssPurposeType
    {
        /// <summary>
        /// 无
        /// </summary>
        [Text("无")]
        None = 0,
        /// <summary>
        /// 商户
        /// </summary>
        [Text("商户")]
        Merchant = 0b0000_0001,
        /// <summary>
        /// 会员
        /// </summary>
        [Text("会员")]
        Member = 0b0000_0010,

        /// <summary>
        /// 素材
        /// </summary>
        [Text("素材库")]
        Material = 0b0000_0100,
        /// <summary>
        /// 文件系统
        /// </summary>
        [Text("虚拟文件系统")]
        VFS = 0b0000_1000,
        /// <summary>
        /// 内容发布系统
        /// </summary>
        [Text("内容发布")]
        [Description("用于存储用户撰写的文章，用于建立公司的知识库")]
        CMS = 0b0001_0000,
        /// <summary>
        /// 商品
        /// </summary>
        [Text("商品")]
        Goods = 0b0010_0000,
        /// <summary>
        /// 问答库
        /// </summary>
        [Text("问答")]
        [Description("用于建立问答知识库，为内外部人员提供培训资料或操作手册")]
        FAQ = 0b0100_0000,
        /// <summary>
        /// 试题库
        /// </summary>
        [Text("题库")]
        [Description("用于建立有问题和答案的题库，用于测试或问卷调查")]
        EQB = 0b1000_0000,

        /// <summary>
        /// 全部
        /// </summary>
        [Text("全部")]
        All = 0b1111_1111,
    }

    /// <summary>
    /// Member and merchant storage have a single Default entry whose value "/" is the root, with no
    /// subfolder.
    /// </summary>
    public enum OssForMember
    {
        /// <summary>
        /// 默认根目录，无子目录
        /// </summary>
        [Value("/")]
        [Text("根目录")]
        Default = 0,
    }

    public enum OssForMerchant
    {
        /// <summary>
        /// 默认根目录，无子目录
        /// </summary>
        [Value("/")]
        [Text("根目录")]
        Default = 0,

    }

    /// <summary>
    /// Material storage splits into an "image" and a "video" segment.
    /// </summary>
    public enum OssForMaterial
    {
        [Value("image")]
        Image = 0,
        [Value("video")]
        Video = 1

    }

    public enum OssForVFS
    {
        [Value("doc")]
        [Description("用于存储用户撰写的文章，用于建立公司的知识库")]
        Doc = 0,
        [Value("file")]
        File = 1,
    }

    /// <summary>
    /// Values repeat across members: Article, Share, Form and Page all map to "html", and Image,
    /// QrCode and Poster to "img", so a segment read back from storage cannot tell these members
    /// apart.
    /// </summary>
    public enum OssForCMS
    {
        /// <summary>
        /// 用于存储中台发布的新闻，为各应用提供新闻内容
        /// </summary>
        [Value("news")]
        [Description("用于存储中台发布的新闻，为各应用提供新闻内容")]
        News = 0,
        /// <summary>
        /// 用于存储各应用发布博客内容
        /// </summary>
        [Value("blog")]
        [Description("用于存储各应用发布博客内容")]
        Blog = 1,
        /// <summary>
        /// 用于存储用户撰写的文章，用于建立公司的知识库
        /// </summary>
        [Value("html")]
        Article = 2,
        /// <summary>
        /// 用于存储用户撰写的文章，可以向他人进行知识分享
        /// </summary>
        [Value("html")]
        [Description("用于存储用户撰写的文章，可以向他人进行知识分享")]
        Share = 3,
        /// <summary>
        /// 用于建立开发式的社区论坛，在企业内部或客户之间搭建一个开放式的沟通平台
        /// </summary>
        [Value("bbs")]
        [Description("用于建立开发式的社区论坛，在企业内部或客户之间搭建一个开放式的沟通平台")]
        BBS = 4,
        [Value("html")]
        Form = 5,
        [Value("html")]
        Page = 6,
        [Value("img")]
        Image = 7,
        [Value("img")]
        QrCode = 8,
        [Value("img")]
        Poster = 9,
    }

    /// <summary>
    /// Goods images use "gimg", a segment distinct from the "img" of OssForCMS, while detail pages
    /// share "html" with CMS.
    /// </summary>
    public enum OssForGoods
    {
        [Value("gimg")]
        [Text("商品图片")]
        Image = 0,
        [Value("html")]
        [Text("商品详情页")]
        Html = 1
    }

    /// <summary>
    /// FAQ and EQB each have one member, mapped to the "faq" and "eqb" segments.
    /// </summary>
    public enum OssForFAQ
    {
        /// <summary>
        /// 默认根目录，无子目录
        /// </summary>
        [Value("faq")]
        [Text("根目录")]
        FAQ = 0
    }

    public enum OssForEQB
    {
        /// <summary>
        /// 默认根目录，无子目录
        /// </summary>
        [Value("eqb")]
        [Text("根目录")]
        EQB = 0
    }
}
