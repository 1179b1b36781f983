/*
 * Holds one node of a WHERE tree: either a group that joins its children with a logic operator, or
 * a leaf holding one raw SQL condition. Add links a child to its parent. Adjust collapses chains
 * of single children and drops empty groups. BuildSql walks the tree, writing each node's operator
 * before it unless the node is its parent's first child, and wrapping sibling lists longer than
 * one in parentheses. The operator prefix depends on Parent, which only Add sets, so a node put
 * straight into List gets no prefix.
 */
using Torlador.Melbetro.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace Torlador.Melbetro.DBServices
{
    using Exception = System.Exception;
    /// <summary>
    /// WhereClauseExpression表达式实现类
    /// </summary>
    public class WhereClauseExpression
    {
        private WhereClauseExpression _parent;
        /// <summary>
        /// Written before this node only when it follows a sibling, so the first child's operator
        /// is never emitted.
        /// </summary>
        private LogicType logic = LogicType.AND;    // 关系运算符
        /// <summary>
        /// Only groups accept children, and only through Add.
        /// </summary>
        private List<WhereClauseExpression> list = new List<WhereClauseExpression>();  // 子表达式
        private string _name = "";  // 表达式标识
        private string _where = ""; // 表达式语句
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 是否为时组
        /// </summary>
        public bool IsGroup { get; set; }
        /// <summary>
        /// 父节点
        /// </summary>
        public WhereClauseExpression Parent
        {
            get { return this._parent; }
            set { this._parent = value; }
        }
        /// <summary>
        /// 关系运算符
        /// </summary>
        public LogicType Logic
        {
            get { return this.logic; }
            set { this.logic = value; }
        }
        /// <summary>
        /// 子节点集合
        /// </summary>
        public List<WhereClauseExpression> List
        {
            get { return this.list; }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }
        /// <summary>
        /// where条件
        /// </summary>
        public string Where
        {
            get { return this._where; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="gLogic"></param>
        /// <param name="group"></param>
        /// <param name="where"></param>
        public WhereClauseExpression(LogicType gLogic, string group, string where)
        {
            // A leaf needs a condition, because Adjust treats a childless node with an empty Where
            // as an empty group and removes it.
            if (string.IsNullOrEmpty(where)) throw new ArgumentNullException("where");
            this.logic = gLogic;
            this._name = group;
            this._where = where;
            Index = -1;
            IsGroup = false;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="gLogic"></param>
        /// <param name="group"></param>
        public WhereClauseExpression(string group, LogicType gLogic)
        {
            // Groups cannot use None, since Add requires a non-None operator on every child after
            // the first.
            if (gLogic == LogicType.None) throw new Exception("组" + group + "逻辑运算（参数gLogic)不允许为None。");
            this.logic = gLogic;
            this._name = group;
            Index = -1;
            IsGroup = true;
        }
        /// <summary>
        /// 表达式集合
        /// </summary>
        /// <param name="item"></param>
        public void Add(WhereClauseExpression item)
        {
            // Null and self are ignored rather than rejected, so a node never becomes its own
            // parent.
            if (item == null || item == this) return;
            if (!IsGroup) throw new Exception("表达式" + Name + "不是组表达式，不允许添加子表达式。");
            // The first child may have None because its operator is never written.
            if (List.Count > 0 && item.Logic == LogicType.None)
                throw new Exception("表达式" + item.Name + "逻辑运算（属性Logic）不允许为None。当前父节点：" + Name + ",字节点数量：" + List.Count);
            item.Parent = this;
            // An index that is already set is kept, so a node moved to another group, as Adjust
            // does, keeps its old number.
            if (item.Index < 0)
                item.Index = List.Count;
            List.Add(item);
        }
        /// <summary>
        /// 清除集合
        /// </summary>
        public void Clear()
        {
            List.Clear();
        }
        /// <summary>
        /// 调整
        /// </summary>
        public void Adjust()
        {
            List<WhereClauseExpression> removes = new List<WhereClauseExpression>();
            WhereClauseExpression[] coll1 = new WhereClauseExpression[this.List.Count];
            List.CopyTo(coll1);
            foreach (var item in coll1)
            {
                // Example: item -> group c1 -> single node c2 becomes item -> c1 (now empty), c2;
                // item takes c1's operator, and item's own Adjust then removes the empty c1,
                // leaving item -> c2.
                if (item.List.Count == 1)
                {
                    WhereClauseExpression c1 = item.List[0];
                    if (c1.List.Count == 1)
                    {
                        WhereClauseExpression c2 = c1.List[0];
                        c1.Clear();
                        if (c2.Logic == LogicType.None)
                        {
                            // A hoisted node without an operator takes c1's, or AND, so Add
                            // accepts it as item's second child.
                            c2.Logic = c1.Logic == LogicType.None ? LogicType.AND : c1.Logic;
                        }
                        item.Add(c2);
                    }
                    if (c1.IsGroup && c1.List.Count == 0 && c1.Logic != LogicType.None)
                    {
                        item.Logic = c1.Logic;
                    }
                }
                // Recursion runs after hoisting, so the hoisted node and the emptied group are
                // handled at the next level down.
                item.Adjust();
            }
            foreach (var item in List)
            {
                // Removes childless nodes that have no condition, such as groups emptied by
                // hoisting.
                if (item.List.Count == 0 && string.IsNullOrEmpty(item.Where))
                {
                    removes.Add(item);
                }
            }
            foreach (var item in removes)
            {
                List.Remove(item);
            }
        }
        /// <summary>
        /// 创建SQL字符串
        /// </summary>
        /// <returns></returns>
        public string BuildSql()
        {
            StringBuilder sql = new StringBuilder();
            // Example: a group with leaves "a=1" and "b=2", both AND, builds "(  a=1  AND  b=2
            // )".
            if (Parent != null && Parent.List.Count > 1 && this != Parent.List[0])
            {
                sql.Append(" " + Logic + " ");
            }
            if (!string.IsNullOrEmpty(Where))
            {
                sql.Append(" " + Where + " ");
            }
            if (List.Count > 0)
            {
                sql.Append(List.Count > 1 ? "( " : "");
                foreach (var item in List)
                {
                    // Each child is adjusted again before output, so chains below are collapsed
                    // even when the caller never ran Adjust.
                    item.Adjust();
                    sql.Append(item.BuildSql());
                }
                sql.Append(List.Count > 1 ? " )" : "");
            }
            return sql.ToString();
        }
    }
}
