using MongoDB.Driver;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Mongo;

/// <summary>
///     Mongodb执行服务类，可创建连接对象，并执行基础的增删改查操作，若需较为复杂的查询需自行实现，用户不用自行实现的
///     ，需要添加Mongodb包的引用。
/// </summary>
public interface IMongoDbService : IService
{
    /// <summary>
    ///     获取或设置连接地址Url
    /// </summary>
    string Url { get; set; }

    /// <summary>
    ///     删除操作
    /// </summary>
    /// <typeparam name="T">删除的实体类型</typeparam>
    /// <param name="filter">过滤条件</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    void Delete<T>(FilterDefinition<T> filter, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     删除文件操作
    /// </summary>
    /// <param name="fileId">需删除文件的Id</param>
    /// <param name="dbName">需操作的数据库名字</param>
    void DeleteFile(string fileId, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     删除数据库
    /// </summary>
    /// <param name="dbName">需操作的数据库名字</param>
    void DropDb(string dbName);

    /// <summary>
    ///     检查存储库是否存在
    /// </summary>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <returns>true：存在；false:不存在</returns>
    bool ExistsDb(string dbName = "torlador");

    /// <summary>
    ///     查询操作
    /// </summary>
    /// <typeparam name="T">查询实体类的类型</typeparam>
    /// <param name="filter">过滤条件</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>过滤后符合条件的第一个数据</returns>
    T Get<T>(FilterDefinition<T> filter, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     查询操作
    /// </summary>
    /// <typeparam name="T">查询实体类的类型</typeparam>
    /// <param name="filter">过滤条件</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>过滤后符合条件的所有数据</returns>
    T[] GetList<T>(FilterDefinition<T> filter, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     获取文件并保存到本地
    /// </summary>
    /// <param name="fileId">需获取的文件的编号</param>
    /// <param name="saveFileName">保存的本地文件名字或路径</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    void GetFileAndSave(string fileId, string saveFileName, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     获取文件Byte数据
    /// </summary>
    /// <param name="fileId">文件Id</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>文件Byte数据</returns>
    byte[] GetFile(string fileId, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     新增操作
    /// </summary>
    /// <typeparam name="T">新增的数据类型</typeparam>
    /// <param name="data">新增的数据实体</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    void Insert<T>(T data, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     新增文件
    /// </summary>
    /// <param name="fileName">新增的本地文件路径</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>返回值的Id值</returns>
    string InsertFile(string fileName, string dbName = "torlador", string collection = "torlador_default");

    /// <summary>
    ///     更新文件
    /// </summary>
    /// <param name="fileId">需更新的文件的编号</param>
    /// <param name="fileName">新的本地文件路径</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>返回新的文件Id</returns>
    string UpdateFile(string fileId, string fileName, string dbName = "torlador", string collection = "torlador_default");
}
