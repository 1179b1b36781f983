using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// 常用的正则表达式
    /// </summary>
    public enum RegularExpression
    {
        /// <summary>
        /// 验证只能输入数字
        /// </summary>        
        [Text("只能输入数字", LangCode.zh_CN)]
        [Value("^[0-9]*$")]
        SHU_ZHI = 1,
        /// <summary>
        /// 验证只能输入由26个英文字母组成的字符串："^[A-Za-z]+$";
        /// </summary>        
        [Text("只能输入由26个英文字母组成的字符串：\"^[A-Za-z]+$\";", LangCode.zh_CN)]
        [Value("^[A-Za-z]+$")]
        EnLetters = 2,
        /// <summary>
        /// 验证只能输入由26个大写英文字母组成的字符串："^[A-Z]+$"
        /// </summary>        
        [Text("只能输入由26个大写英文字母组成的字符串：\"^[A-Z]+$\"", LangCode.zh_CN)]
        [Value("^[A-Z]+$")]
        EnUpperLetters = 3,
        /// <summary>
        /// 验证只能输入由26个小写英文字母组成的字符串："^[a-z]+$"
        /// </summary>        
        [Text("只能输入由26个小写英文字母组成的字符串：\"^[a-z]+$\"", LangCode.zh_CN)]
        [Value("^[a-z]+$")]
        EnLowerLetters = 4,
        /// <summary>
        /// 验证只能输入由数字和26个英文字母组成的字符串："^[A-Za-z0-9]+$"
        /// </summary>        
        [Text("只能输入由数字和26个英文字母组成的字符串：\"^[A-Za-z0-9]+$\"", LangCode.zh_CN)]
        [Value("^[A-Za-z0-9]+$")]
        EnAndNumber = 5,
        /// <summary>
        /// 验证只能输入由数字、26个英文字母或者下划线组成的字符串：\"^\\w+$\"
        /// </summary>        
        [Text("只能输入由数字、26个英文字母或者下划线组成的字符串：\"^\\w+$\"", LangCode.zh_CN)]
        [Value("^\\w+$")]
        En = 6,
        /// <summary>
        /// 验证用户密码："^[a-zA-Z]\\w{5,17}$"正确格式为：以字母开头，长度在6~18之间，只能包含字符、数字和下划线;
        /// </summary>        
        [Text("验证用户密码：\"^[a-zA-Z]\\w{5,17}$\"正确格式为：以字母开头，长度在6~18之间，且只能包含字符、数字和下划线;", LangCode.zh_CN)]
        [Value("^[a-zA-Z]\\w{5,17}$")]
        Password = 7,
        /// <summary>
        /// 验证只能输入汉字
        /// </summary>        
        [Text("只能输入汉字", LangCode.zh_CN)]
        [Value("^[\\u4e00-\\u9fa5]{0,}$")]
        CN = 8,
        /// <summary>
        /// "验证Email地址："^\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$"
        /// </summary>        
        [Text("验证Email地址", LangCode.zh_CN)]
        [Value("^\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$")]
        Email = 9,
        /// <summary>
        /// "验证InternetURL："^http(s)?://([\\w-]+\\.)+[\\w-]+(/[\\w-./?%&=]*)?$";
        /// </summary>        
        [Text("验证InternetURL", LangCode.zh_CN)]
        [Value("^http(s)?://([\\w-]+\\.)+[\\w-]+(/[\\w-./?%&=]*)?$")]
        URL = 10,
        /// <summary>
        /// 验证电话号码："^(\\(\\d{3,4}\\)|\\d{3,4}-)?\\d{7,8}$"正确格式为："XXX-XXXXXXX"、"XXXX-XXXXXXXX"、"XXX-XXXXXXX"、"XXX-XXXXXXXX"、"XXXXXXX"和"XXXXXXXX";
        /// </summary>        
        [Text("验证电话号码：正确格式为：XXX-XXXXXXX、XXXX-XXXXXXXX、XXX-XXXXXXX、XXX-XXXXXXXX、XXXXXXX和XXXXXXXX", LangCode.zh_CN)]
        [Value("^(\\(\\d{3,4}\\)|\\d{3,4}-)?\\d{7,8}$")]
        TelephoneNO = 11,
        /// <summary>
        /// "验证身份证号(15位或18位数字)："^(\\d{15}|\\d{18}|\\d{17}X)$";
        /// </summary>        
        [Text("验证身份证号(15位或18位数字)", LangCode.zh_CN)]
        [Value("^(\\d{15}|\\d{18}|\\d{17}X)$")]
        IDNumber = 12
    }
}
