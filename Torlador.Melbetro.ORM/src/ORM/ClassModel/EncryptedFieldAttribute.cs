/*
 * Property attribute that marks a value as stored encrypted and records two things set at
 * construction: a read area name and the type of the service that converts between cipher text and
 * plain text.
 */
using Torlador.Melbetro.ORM.Core;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 加密字段的特性
    /// 属性特性设置加密字段为“加密”的方式
    /// 一个人员，比如人员编码Code字段可能需要加密存储
    /// 按照加密的存储要求，往往管理人员数据的管理员是无法看到人员编码的
    /// 只有自己和被授权的特定人员才能访问被加密过的字段。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EncryptedFieldAttribute : PropertyBaseAttribute
    {
        /// <summary>
        /// 字段加密读区域：加密的数据所属的读分区控制。
        /// 如果Area属性为空字符串，则表示不分区，所有地方的读权限都一致。
        /// </summary>
        public string Area
        {
            get; 
            private set;
        }


        /// <summary>
        /// 加密的安全服务程序的类型
        /// </summary>
        public Type EncryptService
        {
            get; private set;
        }


        /// <summary>
        /// 属性注释，标志属性是加密的，并声明（可选）密文和明文转换的算法类
        /// </summary>
        /// <param name="encryptService">加解密的服务程序类</param>
        /// <param name="area">读区域：加密的数据所属的读分区控制。如果Area属性为空字符串，则不分区</param>
        public EncryptedFieldAttribute(Type encryptService, string area = "GLOBAL")
        {
            // When the caller omits it, the area is "GLOBAL" in both constructors.
            Area = area;

            EncryptService = encryptService;
        }


        /// <summary>
        /// 加密的安全服务程序的类型为空格，表示使用系统全局统一的加解密服务
        /// </summary>
        /// <param name="area">读区域：加密的数据所属的读分区控制。如果Area属性为空字符串，则不分区</param>
        public EncryptedFieldAttribute(string area = "GLOBAL")
        {
            Area = area;

            // Without an explicit type, EncryptService holds the interface type
            // IFieldSecurityService itself rather than a concrete class.
            EncryptService = typeof(IFieldSecurityService);
        }
    }
}
