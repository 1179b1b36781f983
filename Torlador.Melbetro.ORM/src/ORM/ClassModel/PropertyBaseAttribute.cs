/*
 * Base for property attributes. Each instance gets a fresh GUID string as its Token and can be
 * bound to the PropertyInfo it decorates through SetOwner.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace Torlador.Melbetro.ORM.ClassModel
{
    public abstract class PropertyBaseAttribute : Attribute
    {
        [NonSerialized]
        PropertyInfo _owner;
        /// <summary>
        /// Created per attribute instance, so two instances, even on the same property, never share
        /// a token.
        /// </summary>
        private string _token = Guid.NewGuid().ToString();

        /// <summary>
        /// 标识
        /// </summary>
        public string Token { get { return _token; } }

        [XmlIgnore]
        [Text("所有者", LangCode.zh_CN)]
        [Bindable(false)]
        [Browsable(false)]
        public PropertyInfo Owner
        {
            get
            {
                return _owner;
            }
        }
        /// <summary>
        /// Subclasses can extend this method; TableFieldAttribute adds an overload that derives
        /// column names first and then calls this one.
        /// </summary>
        public virtual void SetOwner(PropertyInfo owner)
        {
            if (owner == null)
            { 
               // A null owner is reported to the exception hook with the ARGUMENT_IS_NULL_FORMAT
               // code and the parameter name.
               new ExceptionHook<MetaCodes>(MetaCodes.ARGUMENT_IS_NULL_FORMAT, nameof(owner)).Submit();
            }
            _owner = owner;
        }
    }
}
