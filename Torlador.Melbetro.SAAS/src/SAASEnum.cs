using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Text.Json;
using Torlador.Melbetro.SAAS.Extensions;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Denied is 0, so an unset or default value means access is refused.
    /// </summary>
    public enum ApiPermissionCheckResult
    {
        /// <summary>
        /// 拒绝访问
        /// </summary>
        [Text("拒绝访问", LangCode.zh_CN)]
        Denied = 0,
        /// <summary>
        /// 允许访问
        /// </summary>
        [Text("允许访问", LangCode.zh_CN)]
        Allowed,
    }


    /// <summary>
    /// 缓存通道
    /// </summary>
    public enum CacheChannel
    {
        /// <summary>
        /// 内存缓存
        /// </summary>
        [Value("for_memory")]
        MemoryCache,

        /// <summary>
        /// 一次性口令缓存
        /// </summary>
        [Value("for_OnceCode")]
        OnceCodeCache,

        /// <summary>
        /// Union应用缓存
        /// </summary>
        [Value("for_UnionApp")]
        UnionAppCache,

        /// <summary>
        /// Union应用授权信息缓存
        /// </summary>
        [Value("for_UnApp_Auth")]
        UnionAppAuthCache,

        /// <summary>
        /// Merchant商户缓存
        /// </summary>
        [Value("for_Merchant")]
        MerchantCache,

        /// <summary>
        /// Merchant商户授权信息缓存
        /// </summary>
        [Value("for_MerchantAuth")]
        MerchantAuthCache,

        /// <summary>
        /// Merchant商户oss配置缓存
        /// </summary>
        [Value("for_MerchantOss")]
        MerchantOssConfigCache,

        /// <summary>
        /// SDK引用授权信息
        /// </summary>
        [Value("for_SDKReference")]
        SDKReferenceCache,

        /// <summary>
        /// Rsa密钥对
        /// </summary>
        [Value("for_RsaKeyPair")]
        RsaKeyPairCache,

    }

    /// <summary>
    /// Stored values are declaration positions, not ISO 4217 numeric codes. The numbers in the
    /// member comments are the ISO codes for reference only. CNY is 1, USD is 2 and XAG is the
    /// last. Inserting or reordering members shifts every later value and breaks data already saved
    /// as integers. Only append new currencies at the end. None is 0 and means no currency was
    /// chosen. Members from AOA onward have no Text attribute, so any lookup that reads Text finds
    /// nothing for them.
    /// </summary>
    public enum CurrencyCode
    {
        /// <summary>
        /// *未设置
        /// </summary>
        [Text("未设置", LangCode.zh_CN)]
        None = 0, // 可选，表示未设置

        /// <summary>
        /// 人民币
        /// </summary>
        [Text("人民币", LangCode.zh_CN)]
        CNY, // Chinese Yuan

        /// <summary>
        /// 美元
        /// </summary>
        [Text("美元", LangCode.zh_CN)]
        USD, // United States Dollar

        /// <summary>
        /// 欧元
        /// </summary>
        [Text("欧元", LangCode.zh_CN)]
        EUR, // European Euro

        /// <summary>
        /// 英镑
        /// </summary>
        [Text("英镑", LangCode.zh_CN)]
        GBP, // British Pound

        /// <summary>
        /// 德国马克
        /// </summary>
        [Text("德国马克", LangCode.zh_CN)]
        DEM, // German Deutsche Mark

        /// <summary>
        /// 港币
        /// </summary>
        [Text("港币", LangCode.zh_CN)]
        HKD, // Hong Kong Dollar

        /// <summary>
        /// 日元
        /// </summary>
        [Text("日元", LangCode.zh_CN)]
        JPY, // Japanese Yen

        /// <summary>
        /// 瑞士法郎
        /// </summary>
        [Text("瑞士法郎", LangCode.zh_CN)]
        CHF, // Swiss Franc

        /// <summary>
        /// 法国法郎
        /// </summary>
        [Text("法国法郎", LangCode.zh_CN)]
        FRF, // French Franc

        /// <summary>
        /// 加拿大元
        /// </summary>
        [Text("加拿大元", LangCode.zh_CN)]
        CAD, // Canadian Dollar

        /// <summary>
        /// 澳大利亚元
        /// </summary>
        [Text("澳大利亚元", LangCode.zh_CN)]
        AUD, // Australian Dollar

        /// <summary>
        /// 阿富汗尼	Afghani	AFN	971
        /// </summary>
        [Text("阿富汗尼", LangCode.zh_CN)]
        AFN, // 阿富汗尼

        /// <summary>
        /// 第纳尔 Algerian Dinar	DZD	12
        /// </summary>
        [Text("第纳尔", LangCode.zh_CN)]
        DZD, // 第纳尔

        /// <summary>
        /// 安哥拉宽扎 Kwanza	AOA	973
        /// </summary>
        AOA, // 安哥拉宽扎

        /// <summary>
        /// 东加勒比元 East Caribbean Dollar	XCD	951
        /// </summary>
        XCD, // 东加勒比元

        /// <summary>
        /// 阿根廷比索 Argentine Peso	ARS	32
        /// </summary>
        ARS, // 阿根廷比索

        /// <summary>
        /// 亚美尼亚德拉姆 Armenian Dram	AMD	51
        /// </summary>
        AMD, // 亚美尼亚德拉姆

        /// <summary>
        /// 阿鲁巴弗罗林 Aruban Guilder	AWG	533
        /// </summary>
        AWG, // 阿鲁巴弗罗林

        /// <summary>
        /// 亚塞拜疆马纳特 Azerbaiján Manat	AZN	944
        /// </summary>
        AZN, // 亚塞拜疆马纳特

        /// <summary>
        /// 巴哈马元 Bahamian Dollar	BSD	44
        /// </summary>
        BSD, // 巴哈马元

        /// <summary>
        /// 巴林第纳尔 Bahrain Dinar	BHD	48
        /// </summary>
        BHD, // 巴林第纳尔

        /// <summary>
        /// 塔卡 Taka	BDT	50
        /// </summary>
        BDT, // 塔卡

        /// <summary>
        /// 巴巴多斯元 Barbados Dollar	BBD	52
        /// </summary>
        BBD, // 巴巴多斯元

        /// <summary>
        /// 白俄罗斯卢布 Belarussian Ruble	BYN	933
        /// </summary>
        BYN, // 白俄罗斯卢布

        /// <summary>
        /// 伯利兹元 Belize Dollar	BZD	84
        /// </summary>
        BZD, // 伯利兹元

        /// <summary>
        /// 西非法郎 CFA Franc BCEAO	XOF	952
        /// </summary>
        XOF, // 西非法郎

        /// <summary>
        /// 百慕大元 Bermudian Dollar (customarily known as Bermuda Dollar)	BMD	60
        /// </summary>
        BMD, // 百慕大元

        /// <summary>
        /// 印度卢比 Indian Rupee	INR	356
        /// </summary>
        INR, // 印度卢比

        /// <summary>
        /// 不丹努扎姆 Ngultrum	BTN	64
        /// </summary>
        BTN, // 不丹努扎姆

        /// <summary>
        /// 玻利维亚诺 Boliviano	BOB	68
        /// </summary>
        BOB, // 玻利维亚诺

        /// <summary>
        /// 玻利维亚 Mvdol	BOV	984
        /// </summary>
        BOV, // 玻利维亚

        /// <summary>
        /// 波斯尼亚马克 Convertible Mark	BAM	977
        /// </summary>
        BAM, // 波斯尼亚马克

        /// <summary>
        /// 普拉 Pula	BWP	72
        /// </summary>
        BWP, // 普拉

        /// <summary>
        /// 挪威克朗 Norwegian Krone	NOK	578
        /// </summary>
        NOK, // 挪威克朗

        /// <summary>
        /// 巴西雷亚尔 Brazilian Real	BRL	986
        /// </summary>
        BRL, // 巴西雷亚尔

        /// <summary>
        /// 文莱元 Brunei Dollar	BND	96
        /// </summary>
        BND, // 文莱元

        /// <summary>
        /// 保加利亚列弗 Bulgarian Lev	BGN	975
        /// </summary>
        BGN, // 保加利亚列弗

        /// <summary>
        /// 布隆迪法郎 Burundi Franc	BIF	108
        /// </summary>
        BIF, // 布隆迪法郎

        /// <summary>
        /// 佛得角埃斯库多 Cabo Verde Escudo	CVE	132
        /// </summary>
        CVE, // 佛得角埃斯库多

        /// <summary>
        /// 柬埔寨瑞尔 Riel	KHR	116
        /// </summary>
        KHR, // 柬埔寨瑞尔

        /// <summary>
        /// 中非法郎 CFA Franc BEAC	XAF	950
        /// </summary>
        XAF, // 中非法郎

        /// <summary>
        /// 开曼群岛元 Cayman Islands Dollar	KYD	136
        /// </summary>
        KYD, // 开曼群岛元

        /// <summary>
        /// 智利比索 Chilean Peso	CLP	152
        /// </summary>
        CLP, // 智利比索

        /// <summary>
        /// 智利发展单位 unidad de fomento	CLF	990
        /// </summary>
        CLF, // 智利发展单位

        /// <summary>
        /// 哥伦比亚比索 Colombian Peso	COP	170
        /// </summary>
        COP, // 哥伦比亚比索

        /// <summary>
        /// 哥伦比亚 Unidad de Valor Real	COU	970
        /// </summary>
        COU, // 哥伦比亚

        /// <summary>
        /// 科摩罗法郎 Comoro Franc	KMF	174
        /// </summary>
        KMF, // 科摩罗法郎

        /// <summary>
        /// 刚果法郎 Congolese Franc	CDF	976
        /// </summary>
        CDF, // 刚果法郎

        /// <summary>
        /// 新西兰元 New Zealand Dollar	NZD	554
        /// </summary>
        NZD, // 新西兰元

        /// <summary>
        /// 哥斯达黎加科朗 Costa Rican Colon	CRC	188
        /// </summary>
        CRC, // 哥斯达黎加科朗

        /// <summary>
        /// 克罗地亚库纳 Croatian Kuna	HRK	191
        /// </summary>
        HRK, // 克罗地亚库纳

        /// <summary>
        /// 古巴比索 Cuban Peso	CUP	192
        /// </summary>
        CUP, // 古巴比索

        /// <summary>
        /// 古巴可兑换比索 Peso Convertible	CUC	915
        /// </summary>
        CUC, // 古巴可兑换比索

        /// <summary>
        /// 荷属安的列斯盾 Netherlands Antillean Guilder	ANG	532
        /// </summary>
        ANG, // 荷属安的列斯盾

        /// <summary>
        /// 捷克克朗 Czech Koruna	CZK	203
        /// </summary>
        CZK, // 捷克克朗

        /// <summary>
        /// 丹麦克朗 Danish Krone	DKK	208
        /// </summary>
        DKK, // 丹麦克朗

        /// <summary>
        /// 吉布提法郎 Djibouti Franc	DJF	262
        /// </summary>
        DJF, // 吉布提法郎

        /// <summary>
        /// 多米尼加比索 Dominican Peso	DOP	214
        /// </summary>
        DOP, // 多米尼加比索

        /// <summary>
        /// 埃及镑 Egyptian Pound	EGP	818
        /// </summary>
        EGP, // 埃及镑

        /// <summary>
        /// 萨尔瓦多科朗 El Salvador Colon	SVC	222
        /// </summary>
        SVC, // 萨尔瓦多科朗

        /// <summary>
        /// 纳克法 Nakfa	ERN	232
        /// </summary>
        ERN, // 纳克法

        /// <summary>
        /// 里兰吉尼 Lilangeni	SZL	748
        /// </summary>
        SZL, // 里兰吉尼

        /// <summary>
        /// 埃塞俄比亚比尔 Ethiopian Birr	ETB	230
        /// </summary>
        ETB, // 埃塞俄比亚比尔

        /// <summary>
        /// 福克兰群岛镑 Falkland Islands Pound	FKP	238
        /// </summary>
        FKP, // 福克兰群岛镑

        /// <summary>
        /// 斐济元 Fiji Dollar	FJD	242
        /// </summary>
        FJD, // 斐济元

        /// <summary>
        /// 太平洋法郎 CFP Franc	XPF	953
        /// </summary>
        XPF, // 太平洋法郎

        /// <summary>
        /// 甘比亚达拉西 Dalasi	GMD	270
        /// </summary>
        GMD, // 甘比亚达拉西

        /// <summary>
        /// 格鲁吉亚拉里 Lari	GEL	981
        /// </summary>
        GEL, // 格鲁吉亚拉里

        /// <summary>
        /// 加纳塞地 Ghana Cedi	GHS	936
        /// </summary>
        GHS, // 加纳塞地

        /// <summary>
        /// 直布罗陀镑 Gibraltar Pound	GIP	292
        /// </summary>
        GIP, // 直布罗陀镑

        /// <summary>
        /// 危地马拉格查尔 Quetzal	GTQ	320
        /// </summary>
        GTQ, // 危地马拉格查尔

        /// <summary>
        /// 几内亚法郎 Guinean Franc	GNF	324
        /// </summary>
        GNF, // 几内亚法郎

        /// <summary>
        /// 圭亚那元 Guyana Dollar	GYD	328
        /// </summary>
        GYD, // 圭亚那元

        /// <summary>
        /// 海地古德 Gourde	HTG	332
        /// </summary>
        HTG, // 海地古德

        /// <summary>
        /// 洪都拉斯伦皮拉 Lempira	HNL	340
        /// </summary>
        HNL, // 洪都拉斯伦皮拉

        /// <summary>
        /// 匈牙利福林 Forint	HUF	348
        /// </summary>
        HUF, // 匈牙利福林

        /// <summary>
        /// 冰岛克朗 Iceland Krona	ISK	352
        /// </summary>
        ISK, // 冰岛克朗

        /// <summary>
        /// 印尼卢比 Rupiah	IDR	360
        /// </summary>
        IDR, // 印尼卢比

        /// <summary>
        /// SDR (特别提款权) Special Drawing Rights	XDR	960
        /// </summary>
        XDR, // SDR

        /// <summary>
        /// 伊朗里亚尔	Iranian Rial	IRR	364
        /// </summary>
        IRR, // 伊朗里亚尔

        /// <summary>
        /// 伊拉克第纳尔 Iraqi Dinar	IQD	368
        /// </summary>
        IQD, // 伊拉克第纳尔

        /// <summary>
        /// 以色列新谢克尔 New Israeli Sheqel	ILS	376
        /// </summary>
        ILS, // 以色列新谢克尔

        /// <summary>
        /// 牙买加元 Jamaican Dollar	JMD	388
        /// </summary>
        JMD, // 牙买加元

        /// <summary>
        /// 约旦第纳尔 Jordanian Dinar	JOD	400
        /// </summary>
        JOD, // 约旦第纳尔

        /// <summary>
        /// 坚戈	Tenge	KZT	398
        /// </summary>
        KZT, // 坚戈

        /// <summary>
        /// 肯尼亚先令 Kenyan Shilling	KES	404
        /// </summary>
        KES, // 肯尼亚先令

        /// <summary>
        /// 朝鲜元 North Korean Won	KPW	408
        /// </summary>
        KPW, // 朝鲜元

        /// <summary>
        /// 韩国元 Won	KRW	410
        /// </summary>
        KRW, // 韩国元

        /// <summary>
        /// 科威特第纳尔 Kuwaiti Dinar	KWD	414
        /// </summary>
        KWD, // 科威特第纳尔

        /// <summary>
        /// 吉尔吉斯斯坦索姆 Som	KGS	417
        /// </summary>
        KGS, // 吉尔吉斯斯坦索姆

        /// <summary>
        /// 老挝基普 Kip	LAK	418
        /// </summary>
        LAK, // 老挝基普

        /// <summary>
        /// 黎巴嫩镑 Lebanese Pound	LBP	422
        /// </summary>
        LBP, // 黎巴嫩镑

        /// <summary>
        /// 莱索托洛蒂 Loti	LSL	426
        /// </summary>
        LSL, // 莱索托洛蒂

        /// <summary>
        /// 南非兰特 Rand	ZAR	710
        /// </summary>
        ZAR, // 南非兰特

        /// <summary>
        /// 利比里亚元 Liberian Dollar	LRD	430
        /// </summary>
        LRD, // 利比里亚元

        /// <summary>
        /// 利比亚第纳尔 Libyan Dinar	LYD	434
        /// </summary>
        LYD, // 利比亚第纳尔

        /// <summary>
        /// 澳门元 Pataca	MOP	446
        /// </summary>
        MOP, // 澳门元

        /// <summary>
        /// 马其顿第纳尔 Denar	MKD	807
        /// </summary>
        MKD, // 马其顿第纳尔

        /// <summary>
        /// 马达加斯加阿里亚里 Malagasy Ariary	MGA	969
        /// </summary>
        MGA, // 马达加斯加阿里亚里

        /// <summary>
        /// 马拉维克瓦查 Malawi Kwacha	MWK	454
        /// </summary>
        MWK, // 马拉维克瓦查

        /// <summary>
        /// 马来西亚林吉特 Malaysian Ringgit	MYR	458
        /// </summary>
        MYR, // 马来西亚林吉特

        /// <summary>
        /// 马尔代夫拉菲亚 Rufiyaa	MVR	462
        /// </summary>
        MVR, // 马尔代夫拉菲亚

        /// <summary>
        /// 毛里塔尼亚乌吉亚 Ouguiya	MRU	929
        /// </summary>
        MRU, // 毛里塔尼亚乌吉亚

        /// <summary>
        /// 毛里求斯卢比 Mauritius Rupee	MUR	480
        /// </summary>
        MUR, // 毛里求斯卢比

        /// <summary>
        /// 联盟单位复合货币单位 ADB Unit of Account	XUA	965
        /// </summary>
        XUA, // 联盟单位复合货币单位

        /// <summary>
        /// 墨西哥比索 Mexican Peso	MXN	484
        /// </summary>
        MXN, // 墨西哥比索

        /// <summary>
        /// 墨西哥 Unidad de Inversion (UDI)	MXV	979
        /// </summary>
        MXV, // 墨西哥

        /// <summary>
        /// 摩尔多瓦列伊 Moldovan Leu	MDL	498
        /// </summary>
        MDL, // 摩尔多瓦列伊

        /// <summary>
        /// 蒙古图格里克 Tugrik	MNT	496
        /// </summary>
        MNT, // 蒙古图格里克

        /// <summary>
        /// 摩洛哥迪拉姆 Moroccan Dirham	MAD	504
        /// </summary>
        MAD, // 摩洛哥迪拉姆

        /// <summary>
        /// 莫桑比克梅蒂卡尔 Mozambique Metical	MZN	943
        /// </summary>
        MZN, // 莫桑比克梅蒂卡尔

        /// <summary>
        /// 缅元 Kyat	MMK	104
        /// </summary>
        MMK, // 缅元

        /// <summary>
        /// 纳米比亚元 Namibian Dollar	NAD	516
        /// </summary>
        NAD, // 纳米比亚元

        /// <summary>
        /// 尼泊尔卢比 Nepalese Rupee	NPR	524
        /// </summary>
        NPR, // 尼泊尔卢比

        /// <summary>
        /// 尼加拉瓜科多巴 Cordoba Oro	NIO	558
        /// </summary>
        NIO, // 尼加拉瓜科多巴

        /// <summary>
        /// 尼日利亚奈拉 Naira	NGN	566
        /// </summary>
        NGN, // 尼日利亚奈拉

        /// <summary>
        /// 阿曼里亚尔 Rial Omani	OMR	512
        /// </summary>
        OMR, // 阿曼里亚尔

        /// <summary>
        /// 巴基斯坦卢比 Pakistan Rupee	PKR	586
        /// </summary>
        PKR, // 巴基斯坦卢比

        /// <summary>
        /// 巴拿马巴尔波亚 Balboa	PAB	590
        /// </summary>
        PAB, // 巴拿马巴尔波亚

        /// <summary>
        /// 巴布亚新几内亚基那 Kina Kina	PGK	598
        /// </summary>
        PGK, // 巴布亚新几内亚基那

        /// <summary>
        /// 巴拉圭瓜拉尼 Guarani	PYG	600
        /// </summary>
        PYG, // 巴拉圭瓜拉尼

        /// <summary>
        /// 秘鲁索尔 Nuevo Sol	PEN	604
        /// </summary>
        PEN, // 秘鲁索尔

        /// <summary>
        /// 菲律宾比索 Philippine Peso	PHP	608
        /// </summary>
        PHP, // 菲律宾比索

        /// <summary>
        /// 兹罗提 Zloty	PLN	985
        /// </summary>
        PLN, // 兹罗提

        /// <summary>
        /// 卡塔尔里亚尔 Qatari Rial	QAR	634
        /// </summary>
        QAR, // 卡塔尔里亚尔

        /// <summary>
        /// 罗马尼亚列伊 Romanian Leu	RON	946
        /// </summary>
        RON, // 罗马尼亚列伊

        /// <summary>
        /// 俄罗斯卢布 Russian Ruble	RUB	643
        /// </summary>
        RUB, // 俄罗斯卢布

        /// <summary>
        /// 卢旺达法郎 Rwanda Franc	RWF	646
        /// </summary>
        RWF, // 卢旺达法郎

        /// <summary>
        /// 圣海伦娜镑 Saint Helena Pound	SHP	654
        /// </summary>
        SHP, // 圣海伦娜镑

        /// <summary>
        /// 萨摩亚塔拉 Tala	WST	882
        /// </summary>
        WST, // 萨摩亚塔拉

        /// <summary>
        /// 圣多美和普林西比多布拉 Dobra	STN	930
        /// </summary>
        STN, // 圣多美和普林西比多布拉

        /// <summary>
        /// 沙特阿拉伯里亚尔 Saudi Riyal	SAR	682
        /// </summary>
        SAR, // 沙特阿拉伯里亚尔

        /// <summary>
        /// 塞尔维亚第纳尔 Serbian Dinar	TORLADOR	941
        /// </summary>
        TORLADOR, // 塞尔维亚第纳尔

        /// <summary>
        /// 塞舌尔卢比 Seychelles Rupee	SCR	690
        /// </summary>
        SCR, // 塞舌尔卢比

        /// <summary>
        /// 塞拉利昂利昂 Leone	SLL	694
        /// </summary>
        SLL, // 塞拉利昂利昂

        /// <summary>
        /// 新加坡元 Singapore Dollar	SGD	702
        /// </summary>
        SGD, // 新加坡元

        /// <summary>
        /// 苏克雷 Sucre	XSU	994
        /// </summary>
        XSU, // 苏克雷

        /// <summary>
        /// 所罗门群岛元 Solomon Islands Dollar	SBD	90
        /// </summary>
        SBD, // 所罗门群岛元

        /// <summary>
        /// 索马里先令 Somali Shilling	SOS	706
        /// </summary>
        SOS, // 索马里先令

        /// <summary>
        /// 南苏丹镑 South Sudanese Pound	SSP	728
        /// </summary>
        SSP, // 南苏丹镑

        /// <summary>
        /// 斯里兰卡卢比 Sri Lanka Rupee	LKR	144
        /// </summary>
        LKR, // 斯里兰卡卢比

        /// <summary>
        /// 苏丹镑 Sudanese Pound	SDG	938
        /// </summary>
        SDG, // 苏丹镑

        /// <summary>
        /// 苏里南元 Surinam Dollar	SRD	968
        /// </summary>
        SRD, // 苏里南元

        /// <summary>
        /// 瑞典克朗 Swedish Krona	SEK	752
        /// </summary>
        SEK, // 瑞典克朗

        /// <summary>
        /// WIR欧元 WIR Euro	CHE	947
        /// </summary>
        CHE, // WIR欧元

        /// <summary>
        /// WIR瑞士法郎 WIR Franc	CHW	948
        /// </summary>
        CHW, // WIR瑞士法郎

        /// <summary>
        /// 叙利亚镑 Syrian Pound	SYP	760
        /// </summary>
        SYP, // 叙利亚镑

        /// <summary>
        /// 新台币 New Taiwan Dollar	TWD	901
        /// </summary>
        TWD, // 新台币

        /// <summary>
        /// 索莫尼 Somoni	TJS	972
        /// </summary>
        TJS, // 索莫尼

        /// <summary>
        /// 坦桑尼亚先令 Tanzanian Shilling	TZS	834
        /// </summary>
        TZS, // 坦桑尼亚先令

        /// <summary>
        /// 泰铢 Baht	THB	764
        /// </summary>
        THB, // 泰铢

        /// <summary>
        /// 汤加潘加 Pa’anga	TOP	776
        /// </summary>
        TOP, // 汤加潘加

        /// <summary>
        /// 特立尼达和多巴哥(新)元 Trinidad and Tobago Dollar	TTD	780
        /// </summary>
        TTD, // 特立尼达和多巴哥(新)元

        /// <summary>
        /// 突尼斯第纳尔 Tunisian Dinar	TND	788
        /// </summary>
        TND, // 突尼斯第纳尔

        /// <summary>
        /// 土耳其里拉 Turkish Lira	TRY	949
        /// </summary>
        TRY, // 土耳其里拉

        /// <summary>
        /// 土库曼斯坦马纳特 Turkmenistan New Manat	TMT	934
        /// </summary>
        TMT, // 土库曼斯坦马纳特

        /// <summary>
        /// 乌干达先令 Uganda Shilling	UGX	800
        /// </summary>
        UGX, // 乌干达先令

        /// <summary>
        /// 乌克兰格里夫纳 Hryvnia	UAH	980
        /// </summary>
        UAH, // 乌克兰格里夫纳

        /// <summary>
        /// 阿联酋迪拉姆 UAE Dirham	AED	784
        /// </summary>
        AED, // 阿联酋迪拉姆

        /// <summary>
        /// 美元（次日） US Dollar (Next day)	USN	997
        /// </summary>
        USN, // 美元（次日）

        /// <summary>
        /// 乌拉圭新比索 Peso Uruguayo	UYU	858
        /// </summary>
        UYU, // 乌拉圭新比索

        /// <summary>
        /// 乌拉圭比索 Peso Uruguayo	UYI	940
        /// </summary>
        UYI, // 乌拉圭比索

        /// <summary>
        /// 乌拉圭 Indexed Units	UYW	927
        /// </summary>
        UYW, // 乌拉圭

        /// <summary>
        /// 乌兹别克斯坦索姆 Uzbekistan Sum	UZS	860
        /// </summary>
        UZS, // 乌兹别克斯坦索姆

        /// <summary>
        /// 瓦努阿图瓦图 Vatu	VUV	548
        /// </summary>
        VUV, // 瓦努阿图瓦图

        /// <summary>
        /// 委内瑞拉玻利瓦尔 Bolivar Soberano	VES	928
        /// </summary>
        VES, // 委内瑞拉玻利瓦尔

        /// <summary>
        /// 越南盾 Dong	VND	704
        /// </summary>
        VND, // 越南盾

        /// <summary>
        /// 也门里亚尔 Yemeni Rial	YER	886
        /// </summary>
        YER, // 也门里亚尔

        /// <summary>
        /// 赞比亚克瓦查 Zambian Kwacha	ZMW	967
        /// </summary>
        ZMW, // 赞比亚克瓦查

        /// <summary>
        /// 津巴布韦元 Zimbabwe Dollar	ZWL	932
        /// </summary>
        ZWL, // 津巴布韦元

        /// <summary>
        /// 欧洲复合单位（债券） European Composite Unit (EURCO)	XBA	955
        /// </summary>
        XBA, // 欧洲复合单位（债券）

        /// <summary>
        /// 欧洲会计单位（债券） European Monetary Unit (E.M.U.-6)	XBB	956
        /// </summary>
        XBB, // 欧洲会计单位（债券）

        /// <summary>
        /// 欧洲货币单位（债券） European Unit of Account 9(E.U.A.-9)	XBC	957
        /// </summary>
        XBC, // 欧洲货币单位（债券）

        /// <summary>
        /// 欧洲货币单位（债券） European Unit of Account 17(E.U.A.-17)	XBD	958
        /// </summary>
        XBD, // 欧洲货币单位（债券）

        /// <summary>
        /// 测试用货币代码 Codes specifically reserved for testing purposes	XTS	963
        /// </summary>
        XTS, // 测试用货币代码

        /// <summary>
        /// 无货币交易 The codes assigned for transactions where no currency is involved	XXX	999
        /// </summary>
        XXX, // 无货币交易

        /// <summary>
        /// 黄金 Gold	XAU	959
        /// </summary>
        XAU, // 黄金

        /// <summary>
        /// 钯 Palladium	XPD	964
        /// </summary>
        XPD, // 钯

        /// <summary>
        /// 铂 Platinum	XPT	962
        /// </summary>
        XPT, // 铂

        /// <summary>
        /// 白银 Silver	XAG	961
        /// </summary>
        XAG, // 白银
    }


    /// <summary>
    /// 数据资产赋能
    /// <para>为数据资产赋于的能力</para>
    /// </summary>
    public enum DataAssetFeature
    {
        /// <summary>
        /// 无任何能力
        /// </summary>
        None = 0b_0000_0000,
        /// <summary>
        /// 地址能力
        /// </summary>
        Address        = 0b_0000_0001,
        /// <summary>
        /// 电话能力
        /// </summary>
        Telephone      = 0b_0000_0010,
        /// <summary>
        /// 邮箱能力
        /// </summary>
        Email          = 0b_0000_0100,
        /// <summary>
        /// 附件能力
        /// </summary>
        Attachment     = 0b_0000_1000,
        /// <summary>
        /// 海报能力
        /// </summary>
        Poster         = 0b_0001_0000,
        /// <summary>
        /// 分享能力
        /// </summary>
        Share          = 0b_0010_0000,
        /// <summary>
        /// 任务能力
        /// </summary>
        Tasking        = 0b_0100_0000,
    }


    /// <summary>
    /// 数据资产保护等级
    /// </summary>
    public enum DataAssetLevel
    {
        /// <summary>
        /// 未标识
        /// </summary>
        [Text("未标识", LangCode.zh_CN)]
        Unset = 0,
        /// <summary>
        /// 公开
        /// </summary>
        [Text("公开", LangCode.zh_CN)]
        Public,
        /// <summary>
        /// 有限制公开
        /// </summary>
        [Text("有限制公开", LangCode.zh_CN)]
        LimitPublic,
        /// <summary>
        /// 内部一般数据
        /// </summary>
        [Text("内部一般数据", LangCode.zh_CN)]
        Inner,
        /// <summary>
        /// 敏感数据
        /// </summary>
        [Text("敏感数据", LangCode.zh_CN)]
        Sensitive,
        /// <summary>
        /// 涉密数据
        /// </summary>
        [Text("涉密数据", LangCode.zh_CN)]
        Secret,
        /// <summary>
        /// 机密数据
        /// </summary>
        [Text("机密数据", LangCode.zh_CN)]
        Confidential,
        /// <summary>
        /// 绝密数据
        /// </summary>
        [Text("绝密数据", LangCode.zh_CN)]
        TopSecret,
    }

    /// <summary>
    /// Serialized by System.Text.Json as the member name ("Male"), not as a number. Renaming a
    /// member therefore breaks stored JSON. The explicit values 0, 1 and 2 keep integer storage
    /// stable.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Description("性別")]
    public enum GenderType
    {
        /// <summary>
        /// The default for an unset gender.
        /// </summary>
        [Description("未设置")]
        None = 0,
        [Description("男")]
        Male = 1,
        [Description("女")]
        Female = 2,
    }

    /// <summary>
    /// 供应链参数：长度单位
    /// </summary>
    public enum LengthUnit
    {
        /// <summary>
        /// *未选择
        /// </summary>
        [Text("未设置", LangCode.zh_CN)]
        None = 0,
        /// <summary>
        /// *毫米
        /// </summary>
        [Text("毫米", LangCode.zh_CN)]
        MM = 1, // 毫米
                       /// <summary>
                       /// *厘米
                       /// </summary>
        [Text("厘米", LangCode.zh_CN)]
        CM, // 厘米
            /// <summary>
            /// *英寸
            /// </summary>
        [Text("英寸", LangCode.zh_CN)]
        Inch, // 英寸
              /// <summary>
              /// *米
              /// </summary>
        [Text("米", LangCode.zh_CN)]
        M, // 米
           /// <summary>
           /// *千米
           /// </summary>
        [Text("千米", LangCode.zh_CN)]
        KM,// 千米	
    }


    /// <summary>
    /// 商户成员的角色
    /// </summary>
public enum MemberRole
    {
        /// <summary>
        /// 会员
        /// </summary>
        Member,
        /// <summary>
        /// 商铺
        /// </summary>
        Merchant,
        /// <summary>
        /// 作者
        /// </summary>
        Author,
        /// <summary>
        /// 合伙人
        /// </summary>
        Partner,
        /// <summary>
        /// 代理商
        /// </summary>
        Agent
    }
}
