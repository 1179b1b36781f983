/*
 * Class attributes that mark a model as a database view built by joining tables, with one subclass
 * per join kind. Each subclass constructor chains to the JoinViewAttribute constructor. That
 * constructor passes caption, name, id, key and naming options up through ViewAttribute and marks
 * the object as a view. The subclass then sets JoinType, and the overloads that take a Type also
 * record the left model. Otherwise LeftModel can be filled once later through SetLeftModel.
 */
using System;

using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class JoinViewAttribute : ViewAttribute, IJoinView
    {
        /// <summary>
        /// Set only by the subclass constructors, so a JoinViewAttribute applied directly keeps the
        /// enum's default value.
        /// </summary>
        public JoinType JoinType { get; protected set; }
        public Type LeftModel { get; protected set; }

        /// <summary>
        /// The initializer fills the abstract ViewType, so every join subclass reports JoinView
        /// without setting it in a constructor.
        /// </summary>
        public override ViewType ViewType { get; protected set; } = ViewType.JoinView;


        public JoinViewAttribute(string capiton, string name, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
            : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            // This runs after the base constructor chain, so the value here replaces whatever that
            // chain put into ObjectType.
            ObjectType = DbObjectType.View;
        }

        // the form the Account plug-in's (010) view uses: title field and token prefix, names not obfuscated
        public JoinViewAttribute(string capiton, string name, string idField, string keyField, string titleField, string tokenPrefix)
            : this(capiton, name, idField, keyField, NameObfuscateType.None, titleField, tokenPrefix)
        {
        }


        /// <summary>
        /// Fills LeftModel only while it is still null, so the first model given wins. For example,
        /// after new LeftJoinViewAttribute(c, n, typeof(A)), calling SetLeftModel(typeof(B)) still
        /// leaves A.
        /// </summary>
        public void SetLeftModel(Type model)
        {
            if (LeftModel == null) LeftModel = model;
        }

    }



    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class LeftJoinViewAttribute : JoinViewAttribute
    {
        public LeftJoinViewAttribute(string capiton, string name, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
            : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            // Assigned after the base constructor, whose own body leaves JoinType unset.
            JoinType = JoinType.Left;
        }

        // the form the Admin plug-in's (011) view uses: title field and token prefix, names not obfuscated
        public LeftJoinViewAttribute(string capiton, string name, string idField, string keyField, string titleField, string tokenPrefix)
            : this(capiton, name, idField, keyField, NameObfuscateType.None, titleField, tokenPrefix)
        {
        }

        /// <summary>
        /// The left model comes third in the argument list. The ordinary constructor runs first,
        /// then LeftModel is assigned directly without the null check in SetLeftModel.
        /// </summary>
        public LeftJoinViewAttribute(string capiton, string name, Type leftModel, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
          : this(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            LeftModel = leftModel;
        }
    }



    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class RightJoinViewAttribute : JoinViewAttribute
    {
        public RightJoinViewAttribute(string capiton, string name, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
            : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            // Same chain as the left join, ending with JoinType set to Right.
            JoinType = JoinType.Right;
        }

        public RightJoinViewAttribute(string capiton, string name, Type leftModel, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
          : this(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            // Same order as the left-join overload: base fields first, then LeftModel.
            LeftModel = leftModel;
        }

    }


    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class FullJoinViewAttribute : JoinViewAttribute
    {
        public FullJoinViewAttribute(string capiton, string name, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
            : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            // Same chain, ending with JoinType set to Full.
            JoinType = JoinType.Full;
        }


        public FullJoinViewAttribute(string capiton, string name, Type leftModel, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
          : this(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            LeftModel = leftModel;
        }
    }



    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class InnerJoinViewAttribute : JoinViewAttribute
    {
        public InnerJoinViewAttribute(string capiton, string name, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
            : base(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            // Same chain, ending with JoinType set to Inner.
            JoinType = JoinType.Inner;
        }

        public InnerJoinViewAttribute(string capiton, string name, Type leftModel, string idField = "Id", string keyField = "Key", NameObfuscateType obfuscateType = NameObfuscateType.None, string titleField = "", string tokenPrefix = "")
          : this(capiton, name, idField, keyField, obfuscateType, titleField, tokenPrefix)
        {
            LeftModel = leftModel;
        }
    }

}
