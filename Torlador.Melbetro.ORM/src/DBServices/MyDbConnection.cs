using System;
using System.Data;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库连接封装
    /// </summary>
    internal class MyDbConnection : IDisposable
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        public IDbConnection DbConnection;

        /// <summary>
        /// 是否已释放
        /// </summary>
        public bool IsDispose { get; private set; }

        /// <summary>
        /// 是否已关闭
        /// </summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// 连接标识
        /// </summary>
        public string Token { get; private set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 数据库连接封装构造函数
        /// </summary>
        /// <param name="dbConnection">数据库连接</param>
        public MyDbConnection(IDbConnection dbConnection)
        {
            DbConnection = dbConnection;
        }

        /// <summary>
        /// 打开连接
        /// </summary>
        public void Open()
        {
            // IsClosed is only set after the call returns, so a failed Open leaves the previous
            // flag unchanged.
            DbConnection.Open();
            IsClosed = false;
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            // Close does not mark the wrapper disposed; IsDispose changes only in Dispose, and
            // Dispose does not set IsClosed.
            DbConnection.Close();
            IsClosed = true;
        }

        /// <summary>
        /// 释放连接
        /// </summary>
        public void Dispose()
        {
            // IsDispose is set after the inner Dispose, so it stays false if that call throws.
            DbConnection.Dispose();
            IsDispose = true;
        }
    }
}
