/*
 * Assembly-level attribute that holds a database name and a project id as two read-write string
 * properties, which can be set through the two-argument constructor or by named property
 * assignment.
 */
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 程序集特性，用于指定一个程序集关联到的数据库名和项目ID
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyAttribute : Attribute
    {
        /// <summary>
        /// 持久化数据的数据库英文名
        /// </summary>
        public string DbName
        {
            get => _dbName;
            set => _dbName = value;
        }


        /// <summary>
        /// 与程序集关联的项目ID
        /// </summary>
        public string ProjectId
        {
            get => _projectId;
            set => _projectId = value;
        }


        /// <summary>
        /// Both fields start as empty strings, so an attribute built with the parameterless
        /// constructor reports empty strings rather than null.
        /// </summary>
        private string _dbName = "";
        private string _projectId = "";


        /// <summary>
        /// 声明属性
        /// </summary>
        public AssemblyAttribute()
        { }


        /// <summary>
        /// 声明属性
        /// </summary>
        public AssemblyAttribute(string dbName, string projectid)
        {
            // Arguments are stored as given, so passing null here overrides the empty-string
            // defaults.
            _dbName = dbName;

            _projectId = projectid;
        }
    }
}
