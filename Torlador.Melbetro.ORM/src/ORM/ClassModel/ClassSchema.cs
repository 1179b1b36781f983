/*
 * Pairs one model's type metadata with a growable list of its property descriptors. Properties can
 * be given at construction and appended later with AddProperties.
 */
using Torlador.Melbetro.ORM.DBSchema;
using System.Collections.Generic;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 业务类模式类
    /// </summary>
    [System.Serializable]
    public class ClassSchema
    {
        /// <summary>
        /// 类型元数据
        /// </summary>
        public IModel Class
        {
            get => _class;
            private set => _class = value;
        }


        /// <summary>
        /// 模型的属性集合
        /// </summary>
        public IModelProperty[] Properties
        {
            // Each read builds a new array copy, so a caller that changes the returned array does
            // not change the schema.
            get => _properties.ToArray();
        }


        private IModel _class;
        private List<IModelProperty> _properties = new List<IModelProperty>();


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="modelType"></param>
        /// <param name="properties"></param>
        public ClassSchema(IModel modelType, params IModelProperty[] properties)
        {
            _class = modelType;

            // Calling with no properties adds nothing; passing an explicit null array makes
            // AddRange throw ArgumentNullException.
            _properties.AddRange(properties);
        }


        /// <summary>
        /// 添加属性
        /// </summary>
        /// <param name="properties"></param>
        public void AddProperties(params IModelProperty[] properties)
        {
            _properties.AddRange(properties);
        }
    }
}
