/*
 * Runs basic MongoDB operations. It stores documents in typed collections and stores whole files
 * in the database's GridFS bucket. Url is the only shared state. Each method builds a new
 * MongoClient from Url and selects the database by name before acting, so Url must be set before
 * the first call. UpdateFile is built from DeleteFile followed by InsertFile. Files are addressed
 * by the ObjectId string that InsertFile returns, and GetFile, GetFileAndSave and DeleteFile parse
 * that same string back.
 */
using System.IO;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Mongo;

/// <summary>
///     Mongodb执行服务类，可创建连接对象，并执行基础的增删改查操作，若需较为复杂的查询需自行实现，用户不用自行实现的
///     ，需要添加Mongodb包的引用。
/// </summary>
public class MongoDbService:BaseService,IMongoDbService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;

    /// <summary>
    ///     获取或设置连接地址Url
    /// </summary>
    public string Url { get; set; }

    public MongoDbService(string host, int port = 27017):base(false)
    {
        Url = $"mongodb://{host}:{port}";
    }

    public MongoDbService(string host, string user, string pwd, string dbName = "torlador", int port = 27017):base(false)
    {
        Url = $"mongodb://{user}:{pwd}@{host}:{port}/{dbName}";
    }

    public MongoDbService(bool safe = true, int w = 2, int wtimeoutMS = 2000, params string[] host):base(false)
    {
    }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    /// <summary>
    ///     检查存储库是否存在
    /// </summary>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <returns>true：存在；false:不存在</returns>
    public bool ExistsDb(string dbName = "torlador")
    {
        // Fetches every database name from the server and checks for an exact, case-sensitive
        // match. MongoDB only lists a database once it holds data.
        var client = new MongoClient(Url);
        return client.ListDatabaseNames().ToList().Contains(dbName);
    }

    /// <summary>
    ///     删除数据库
    /// </summary>
    /// <param name="dbName">需操作的数据库名字</param>
    public void DropDb(string dbName)
    {
        var client = new MongoClient(Url);
        client.DropDatabase(dbName);
    }

    /// <summary>
    ///     新增操作
    /// </summary>
    /// <typeparam name="T">新增的数据类型</typeparam>
    /// <param name="data">新增的数据实体</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    public void Insert<T>(T data, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        // The name filter is applied on the server, so at most the one matching name comes back.
        // Any() is true only if the collection already exists, which keeps CreateCollection from
        // being called on an existing name.
        var exists = db.ListCollectionNames(new ListCollectionNamesOptions { Filter = new BsonDocument("name", collection) }).Any();
        if (!exists) db.CreateCollection(collection);
        var dbCollection = db.GetCollection<T>(collection);
        dbCollection.InsertOne(data);
    }

    /// <summary>
    ///     删除操作
    /// </summary>
    /// <typeparam name="T">删除的实体类型</typeparam>
    /// <param name="filter">过滤条件</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    public void Delete<T>(FilterDefinition<T> filter, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        var dbCollection = db.GetCollection<T>(collection);
        // DeleteOne removes only the first matching document, even when the filter matches
        // several.
        dbCollection?.DeleteOne(filter);
    }

    /// <summary>
    ///     查询操作
    /// </summary>
    /// <typeparam name="T">查询实体类的类型</typeparam>
    /// <param name="filter">过滤条件</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>过滤后符合条件的第一个数据</returns>
    public T Get<T>(FilterDefinition<T> filter, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        var dbCollection = db.GetCollection<T>(collection);
        // FirstOrDefault yields default(T), which is null for reference types, when no document
        // matches.
        if (dbCollection != null) return dbCollection.Find(filter).FirstOrDefault();
        return default;
    }

    /// <summary>
    ///     查询操作
    /// </summary>
    /// <typeparam name="T">查询实体类的类型</typeparam>
    /// <param name="filter">过滤条件</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>过滤后符合条件的所有数据</returns>
    public T[] GetList<T>(FilterDefinition<T> filter, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        var dbCollection = db.GetCollection<T>(collection);

        // Loads all matching documents into memory at once. An empty match gives an empty array.
        if (dbCollection != null) return dbCollection.Find(filter).ToList().ToArray();
        return new T[] { };
    }

    /// <summary>
    ///     新增文件
    /// </summary>
    /// <param name="fileName">新增的本地文件路径</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>返回值的Id值</returns>
    public string InsertFile(string fileName, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        // The bucket uses the driver's default GridFS options.
        var bucket = new GridFSBucket(db);
        var id = "";
        // FileMode.Open throws if the local file does not exist. The path string passed in also
        // becomes the stored GridFS filename.
        using (Stream myfile = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            // 上传并获ObjectId
            var objectId = bucket.UploadFromStream(fileName, myfile);
            // The ObjectId is returned as its 24-character hex string, the form that the other
            // file methods parse back.
            id = objectId.ToString();
        }

        return id;
    }

    /// <summary>
    ///     删除文件操作
    /// </summary>
    /// <param name="fileId">需删除文件的Id</param>
    /// <param name="dbName">需操作的数据库名字</param>
    public void DeleteFile(string fileId, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        // The ObjectId constructor throws if fileId is not a valid 24-character hex string.
        ObjectId objId = new(fileId);
        var bucket = new GridFSBucket(db);
        bucket.Delete(objId);
    }

    /// <summary>
    ///     更新文件
    /// </summary>
    /// <param name="fileId">需更新的文件的编号</param>
    /// <param name="fileName">新的本地文件路径</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>返回新的文件Id</returns>
    public string UpdateFile(string fileId, string fileName, string dbName = "torlador", string collection = "torlador_default")
    {
        // The old file is deleted before the new one is uploaded. If the upload then fails, for
        // example because fileName is missing, the old file is already gone. On success the
        // returned id is a new one and never equals fileId.
        DeleteFile(fileId, dbName, collection);
        return InsertFile(fileName, dbName, collection);
    }

    /// <summary>
    ///     获取文件并保存到本地
    /// </summary>
    /// <param name="fileId">需获取的文件的编号</param>
    /// <param name="saveFileName">保存的本地文件名字或路径</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    public void GetFileAndSave(string fileId, string saveFileName, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        ObjectId objId = new(fileId);
        var bucket = new GridFSBucket(db);
        // The whole file is read into memory before anything is written locally.
        var content = bucket.DownloadAsBytes(objId);
        // FileMode.Create overwrites any existing file at saveFileName.
        using (Stream myfile = new FileStream(saveFileName, FileMode.Create))
        {
            myfile.Write(content, 0, content.Length);
        }
    }

    /// <summary>
    ///     获取文件Byte数据
    /// </summary>
    /// <param name="fileId">文件Id</param>
    /// <param name="dbName">需操作的数据库名字</param>
    /// <param name="collection">需要操作的集合名字，类似表名</param>
    /// <returns>文件Byte数据</returns>
    public byte[] GetFile(string fileId, string dbName = "torlador", string collection = "torlador_default")
    {
        var client = new MongoClient(new MongoUrl(Url));
        var db = client.GetDatabase(dbName);
        ObjectId objId = new(fileId);
        var bucket = new GridFSBucket(db);
        // Returns the entire stored content as a single array.
        return bucket.DownloadAsBytes(objId);
    }
}
