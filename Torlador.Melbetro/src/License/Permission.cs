namespace Torlador.Melbetro.License
{
    /// <summary>
    /// 授权信息（注册码解码器）
    /// <para>Stands in for the product's licence decoder, which is not part of this code base. It
    /// accepts no licence code: every code is refused, the expiry returned is the moment of the
    /// call, and no project id is recorded, so the 20-minute window of ServicesContainer stays in
    /// force.</para>
    /// </summary>
    public sealed class Permission
    {
        private static Permission _current = new Permission("", "");

        private Permission(string projectId, string message)
        {
            ProjectId = projectId;
            Message = message;
        }

        /// <summary>
        /// 已授权的项目ID（未授权时为空）
        /// </summary>
        public string ProjectId { get; }

        /// <summary>
        /// 授权说明
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// 是否尚无已授权的项目
        /// </summary>
        public bool ProjectIdIsEmpty => string.IsNullOrEmpty(ProjectId);

        /// <summary>
        /// 解码注册码，返回授权到期时间
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="key">项目密钥</param>
        /// <param name="code">注册码</param>
        /// <returns>到期时间：注册码不被接受，即为当前时间</returns>
        public static DateTime NewPermission(string projectId, string key, string code)
        {
            _current = new Permission("", "注册码无效");
            return DateTime.Now;
        }

        /// <summary>
        /// 获取当前授权信息
        /// </summary>
        public static Permission GetPermission()
        {
            return _current;
        }

        /// <summary>
        /// 主机验证数据：未授权时为空
        /// </summary>
        public string GetHostVerifyData(string hostKey, int next)
        {
            return "";
        }

        /// <summary>
        /// 验证主机签名：未授权时不通过
        /// </summary>
        public bool VerifyHost(string hostKey, string data)
        {
            return false;
        }
    }
}
