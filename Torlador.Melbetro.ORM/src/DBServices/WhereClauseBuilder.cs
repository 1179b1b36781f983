using Torlador.Melbetro.Core;
using System;
using System.Collections.Generic;

namespace Torlador.Melbetro.DBServices
{
    using Exception = System.Exception;
    /// <summary>
    /// WhereClauseBuilder 类，带组的表达式树构造器
    /// </summary>
    public class WhereClauseBuilder
    {
        /// <summary>
        /// Implicit top node joining all top-level groups and conditions; Clear replaces it with
        /// an empty one.
        /// </summary>
        private WhereClauseExpression _root = new WhereClauseExpression("__root", LogicType.AND);
        /// <summary>
        /// Lower-cased key to node, so keys are case-insensitive and the first key added wins.
        /// </summary>
        private Dictionary<string, WhereClauseExpression> _mapping = new Dictionary<string, WhereClauseExpression>();
        /// <summary>
        /// 构造器
        /// </summary>
        public WhereClauseBuilder()
        {
        }
        /// <summary>
        /// 表达式集合的大小
        /// </summary>
        public int Length
        {
            // Counts every registered key, both groups and conditions, including intermediate
            // groups created on the way.
            get { return this._mapping.Count; }
        }
        /// <summary>
        /// 增加一组表达式
        /// </summary>
        /// <param name="group">组名</param>
        public void AppendGroup(string group, LogicType gLogic)
        {
            // An empty name maps to "default"; a repeated name is ignored, keeping the first logic
            // given.
            string gKey = (string.IsNullOrEmpty(group) ? "default" : group.ToLower());
            if (this._mapping.ContainsKey(gKey)) return;
            WhereClauseExpression gExpression = new WhereClauseExpression(gKey,
                gLogic == LogicType.None ? LogicType.AND : gLogic);
            this._mapping.Add(gKey, gExpression);
            // A dash marks nesting: "a-b-c" creates or reuses "a" and "a-b", then puts "c" under
            // "a-b".
            if (gKey.Contains('-'))
            {
                string[] gKeys = gKey.Split('-');
                WhereClauseExpression gParentExp = _root;
                WhereClauseExpression gCurrentExp = null;
                string gParentKey = null;
                string thisKey = null;
                for (int i = 0; i < gKeys.Length - 1; i++)
                {
                    if (gParentKey != null)
                        thisKey = gParentKey + "-" + gKeys[i];
                    else
                        thisKey = gKeys[i];
                    // Missing intermediate groups inherit this group's logic, None becoming AND.
                    if (!this._mapping.ContainsKey(thisKey))
                    {
                        gCurrentExp = new WhereClauseExpression(thisKey,
                            gLogic == LogicType.None ? LogicType.AND : gLogic);
                        gParentExp.Add(gCurrentExp);
                        this._mapping.Add(thisKey, gCurrentExp);
                    }
                    else
                    {
                        gCurrentExp = this._mapping[thisKey];
                    }
                    gParentKey = thisKey;
                    gParentExp = gCurrentExp;
                }
                // gParentKey was just registered in the loop, so this only fires if the loop never
                // ran, for example with a key such as "-x".
                if (!this._mapping.ContainsKey(gParentKey)) throw new Exception("Parent " + gParentKey + " not fund.");
                gParentExp.Add(gExpression);
                return;
            }
            _root.Add(gExpression);
        }
        /// <summary>
        /// 增加表达式
        /// </summary>
        /// <param name="logic">运算符</param>
        /// <param name="where">where条件</param>
        public void AppendWhere(LogicType logic, string where)
        {
            AppendWhere(Guid.NewGuid().ToString("N"), logic, where);
        }
        /// <summary>
        /// 增加表达式
        /// </summary>
        /// <param name="key">标识</param>
        /// <param name="logic">运算符</param>
        /// <param name="where">where条件</param>
        public void AppendWhere(string key, LogicType logic, string where)
        {
            if (string.IsNullOrEmpty(where)) throw new ArgumentNullException("where");
            string gKey = (string.IsNullOrEmpty(key) ? "default" : key.ToLower());
            // A repeated condition key is ignored silently: an empty key maps to "default", so only
            // the first such condition is kept (the keyless overload gives each its own key).
            if (this._mapping.ContainsKey(gKey)) return;
            WhereClauseExpression gExpression = new WhereClauseExpression(logic, gKey, where);
            this._mapping.Add(gKey, gExpression);
            // A dashed key such as "g-1" places the condition under group "g", which is created
            // with the condition's logic if absent.
            if (gKey.Contains('-'))
            {
                string gParentKey = gKey.Substring(0, gKey.LastIndexOf('-'));
                AppendGroup(gParentKey, logic);
                if (this._mapping.ContainsKey(gParentKey))
                {
                    this._mapping[gParentKey].Add(gExpression);
                    return;
                }
                // This branch is unreachable in practice because AppendGroup has just registered
                // the parent key.
                _root.Add(gExpression);
                return;
            }
            _root.Add(gExpression);
        }
        /// <summary>
        /// 清除集合
        /// </summary>
        public void Clear()
        {
            // The key map is cleared and the tree starts again from an empty root.
            this._mapping.Clear();
            this._root = new WhereClauseExpression("__root", LogicType.AND);
        }
        /// <summary>
        /// 构造Sql表达式
        /// </summary>
        /// <returns>Sql</returns>
        public override string ToString()
        {
            string gSql = "";
            if (_root != null)
            {
                // Adjust changes the tree in place, flattening single-child chains and dropping
                // empty groups, before the SQL is built.
                _root.Adjust();
                gSql = _root.BuildSql();
            }
            return gSql;
        }
    }
}
