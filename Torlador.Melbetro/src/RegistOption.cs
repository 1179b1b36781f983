/*
 * Registration settings for a project: its id, its key, where to register and how to register.
 * Only the parameterized constructor validates anything; the parameterless constructor and the
 * public setters accept any values, and RegistData keeps its default address unless it is
 * overwritten.
 */
namespace Torlador.Melbetro
{
    using Torlador.Melbetro.Core;
    using System;

    /// <summary>
    /// 应用注册记录
    /// </summary>
    public class RegistOption
    {
        /// <summary>
        /// 项目唯一编码
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// 项目唯一秘钥
        /// </summary>
        public string ProjectKey { get; set; }

        /// <summary>
        /// 注册认证服务器地址
        /// </summary>
        public string RegistData { get; set; } = "http://registry.example/project/regist";

        /// <summary>
        /// 注册服务方式
        /// </summary>
        public RegistMethodType RegistMethod { get; set; }

        /// <summary>
        /// 初始化一个RegistOption实例
        /// </summary>
        public RegistOption()
        {
        }

        /// <summary>
        /// 初始化一个RegistOption实例
        /// </summary>
        /// <param name="projectId">项目唯一编码</param>
        /// <param name="projectKey">项目唯一秘钥</param>
        /// <param name="registData">注册认证服务器地址</param>
        /// <param name="methodType">注册认证方式</param>
        /// <exception cref="ArgumentException"></exception>
        public RegistOption(string projectId, string projectKey, string registData = "http://registry.example/project/regist", RegistMethodType methodType = RegistMethodType.RemoteHost)
        {
            // Rejects null, whitespace-only or short ids: a 19-character id throws, a 20-character
            // id passes, and a string of 20 spaces throws because of the whitespace test.
            if (String.IsNullOrWhiteSpace(projectId) || projectId.Length < 20)
            {
                throw new ArgumentException("参数projectId不合法");
            }
            // The key follows the same rule as the id and is checked only once the id has passed.
            if (String.IsNullOrWhiteSpace(projectKey) || projectKey.Length < 20)
            {
                throw new ArgumentException("参数projectKey不合法");
            }
            // Fields are assigned only after both checks succeed; registData itself is not checked
            // and may be null.
            this.ProjectId = projectId;
            this.ProjectKey = projectKey;
            this.RegistData = registData;
            this.RegistMethod = methodType;
        }
    }
}
