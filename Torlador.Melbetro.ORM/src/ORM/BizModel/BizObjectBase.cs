/*
 * Abstract base for persisted business objects that gives every subclass the same set of common
 * columns: id, key, creator and modifier audit fields, project, delete flag, struct token, content
 * hash, remark, signature and tags. The attributes on each property describe its column, view
 * flags and indexes for the ORM layer. A new instance gets a GUID Key at construction, and again
 * when SetState marks it New with an empty key. ProjectId and StructToken fall back to computed
 * values when their backing fields are empty. LogicDelete only decrements Flag and leaves
 * persistence to the caller.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.BizModel;

[Serializable]
public abstract class BizObjectBase : OperationBase, ICloneable, IBizObject
{
    #region Properties

    /// <summary>
    /// Starts empty, but the parameterless constructor replaces it with a GUID string. The
    /// serialization constructor does not assign it here.
    /// </summary>
    private string _key = "";

    private string _creator = "";
    /// <summary>
    /// Both audit timestamps start at local DateTime.Now when the object is built, and keep that
    /// value until a setter or the loader replaces it.
    /// </summary>
    private DateTime _createTime = DateTime.Now;

    private string _modifier = "";
    private DateTime _modifyTime = DateTime.Now;


    /// <summary>
    /// An empty value means "no own project": GetProjectId then returns the container-wide
    /// ProjectId instead.
    /// </summary>
    private string _projectId = "";

    /// <summary>
    /// Decremented by LogicDelete, so a row at 0 becomes -1 after one logical delete and keeps
    /// going down on repeated calls.
    /// </summary>
    private int _flag;
    /// <summary>
    /// Cached or assigned token. While it is null or empty, the StructToken getter recomputes it on
    /// every read.
    /// </summary>
    private string _struct_token = "";

    private string _remark = "";

    #endregion

    #region Fields
    /// <summary>
    /// Id
    /// </summary>
    [IntegerType("id", "id", -8, 13, 0, true)]
    [UseDbDefaultValue(true)]
    [PropertyView(ViewFlag.Default | ViewFlag.CanRead | ViewFlag.Unique | ViewFlag.UnSelected)]
    [TableIndex(TableIndexType.Unique, TableIndexUsing.BTree)]
    [Text("id")]
    public long Id
    {
        get;
        set;
    }

    /// <summary>
    /// 主键/UUID
    /// </summary>
    [PropertyView(ViewFlag.Default | ViewFlag.CanRead | ViewFlag.Unique | ViewFlag.UnSelected)]
    [StringType("key", "主键", -7, 40, "")]
    [TableIndex(TableIndexType.Unique, TableIndexUsing.BTree)]
    [Text("主键")]
    public string Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
        }
    }
    /// <summary>
    /// 创建人
    /// </summary>
    [StringType("creator", "创建人", -6, 50, "")]
    [PropertyView(ViewFlag.Default | ViewFlag.UnNewable)]
    [Browsable(false)]
    public string Creator
    {
        get
        {
            return _creator;
        }
        set
        {
            _creator = value;
        }
    }


    /// <summary>
    /// 创建时间
    /// </summary>
    [UseDbDefaultValue(true)]
    [DateTimeType("create_time", "创建时间", -5, 6, DateTimeDefaultValueTypes.CurrentTimeSpan, 50)]
    [PropertyView(ViewFlag.Default | ViewFlag.UnNewable)]
    [Browsable(false)]
    public DateTime CreateTime
    {
        get
        {
            return _createTime;
        }
        set
        {
            _createTime = value;
        }
    }

    /// <summary>
    /// 修改人
    /// </summary>
    [StringType("modifier", "修改人", -4, 50, "")]
    [PropertyView(ViewFlag.Default | ViewFlag.UnNewable)]
    [Browsable(false)]
    public string Modifier
    {
        get
        {
            return _modifier;
        }
        set
        {
            _modifier = value;
        }
    }

    /// <summary>
    /// 修改时间
    /// </summary>
    [UseDbDefaultValue(true)]
    [DateTimeType("modify_time", "修改时间", -3, 6, DateTimeDefaultValueTypes.CurrentTimeSpanOnUpdate, 50)]
    [PropertyView(ViewFlag.Default | ViewFlag.UnNewable)]
    [Browsable(false)]
    public DateTime ModifyTime
    {
        get
        {
            return _modifyTime;
        }
        set
        {
            _modifyTime = value;
        }
    }

    /// <summary>
    /// 项目Id
    /// </summary>
    [PropertyView(ViewFlag.MetaField)]
    [StringType("project_id", "项目ID", -2, 40, "")]
    [Text("项目ID")]
    [Browsable(false)]
    public string ProjectId
    {
        get
        {
            // Reads go through GetProjectId rather than the field, so assigning "" or null brings
            // the container fallback back.
            return GetProjectId();
        }
        set
        {
            _projectId = value;
        }
    }
    

    /// <summary>
    /// 删除标识
    /// </summary>
    [IntegerType("flag", "删除标识", -1, 10, 0)]
    [PropertyView(ViewFlag.MetaField)]
    [Text("删除标识")]
    public int Flag
    {
        get
        {
            return _flag;
        }
        set
        {
            _flag = value;
        }
    }

    /// <summary>
    /// 分布式Token
    /// </summary>
    [StructTokenProperty("struct_token", "Struct Token", 0)]
    [PropertyView(ViewFlag.BizAccessToken | ViewFlag.UnSelected)]
    [Text("StructToken")]
    public string StructToken
    {
        get
        {
            // An explicitly set token takes precedence. Otherwise the token is derived, which
            // yields "" when the table has no TokenPrefix.
            if (!string.IsNullOrEmpty(_struct_token))
            {
                return _struct_token;
            }
            else
            {
                return GetStructToken();
            }
        }
        set
        {
            _struct_token = value;
        }
    }

    /// <summary>
    /// 内容hash值
    /// </summary>
    [SecretField]
    [StringType("c_hash", "内容hash值", 201, 256, "")]
    [Text("内容hash值")]
    [PropertyView(ViewFlag.MetaField)]
    public string ContentHash
    {
        // ContentHash starts as "", while InnerSignature and Tags have no initializer and stay
        // null until assigned.
        get; set;
    } = "";


    /// <summary>
    /// 备注
    /// </summary>
    [StringType("remark", "备注", 200, 100, "")]
    [PropertyView(ViewFlag.MetaField)]
    [Text("备注")]
    public string Remark
    {
        get
        {
            return _remark;
        }
        set
        {
            _remark = value;
        }
    }


    /// <summary>
    /// 内部签名
    /// </summary>
    [SecretField]
    [StringType("in_sign", "签名", 202, 150, "")]
    [PropertyView(ViewFlag.MetaField)]
    [Text("签名")]
    public string InnerSignature
    {
        get; set;
    }

    /// <summary>
    /// 标签
    /// </summary>
    [StringType("tags", "标签", 203, 250, "")]
    [Text("标签")]
    [PropertyView(ViewFlag.MetaField)]
    public string Tags
    {
        get; set;
    }
    #endregion

    protected BizObjectBase()
    {
        // Each new instance gets a fresh 36-character GUID key in the
        // "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx" form.
        this.Key = Guid.NewGuid().ToString();
    }
    protected BizObjectBase(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {

    }

    /// <summary>
    /// 设置数据状态
    /// </summary>
    public override void SetState(ObjectStateType state)
    {
        // The base state change runs first. A key is generated only when the new state is New and
        // the current key is null or empty, so an existing key is never replaced.
        base.SetState(state);
        if (state == ObjectStateType.New && string.IsNullOrEmpty(this.Key))
        {
            this.Key = Guid.NewGuid().ToString();
        }
    }

    public override string GetKey()
    {
        return Key;
    }
    
    /// <summary>
    /// Returns an empty array here, meaning no validation messages. Overrides can return one
    /// message per problem.
    /// </summary>
    public virtual string[] Validate()
    {
        List<string> list = new List<string>();
        return list.ToArray();
    }

    #region IXmlNode Members
    string IXmlNode.Text
    {
        get
        {
            // The XML node text is the object's title as returned by GetTitle.
            return GetTitle();
        }
    }

    string IXmlNode.Key
    {
        get
        {
            return Key;
        }
    }
    #endregion
    /// <summary>
    /// 分布式的结构Token，GetTitle()必须在具体对象中被实现。
    /// </summary>
    /// <returns></returns>
    public virtual string GetStructToken()
    {
        // Looks up the ORM metadata for the runtime subclass type, not for BizObjectBase, so each
        // subclass uses its own table's prefix.
        var myType = MyType.GetType(GetType(), false);
        var table = myType.GetITable();
        if (string.IsNullOrEmpty(table.TokenPrefix))
        {
            return "";
        }
        // With TokenPrefix "usr", Key "k1" and title "Title", this returns "usr:k1|Title".
        return $"{table.TokenPrefix}:{Key}|{GetTitle()}";
    }
    public override void LogicDelete()
    {
        // Only the in-memory Flag changes. Callers such as MajorSubObject.Delete follow this with
        // an update to persist it.
        Flag--;
    }

    public override string GetProjectId()
    {
        if (string.IsNullOrEmpty(_projectId))
        {
            // The static container project id is read on every call, so a change there shows up in
            // all objects without a project of their own.
            return Torlador.Melbetro.Containers.ServicesContainer.ProjectId;
        }
        else
        {
            return _projectId;
        }
    }
}
