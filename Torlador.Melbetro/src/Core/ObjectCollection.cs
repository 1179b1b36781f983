/*
 * A list of keyed objects that holds at most one entry per key when items arrive through Add. It
 * supports lookup, containment tests and sorting by key.
 */
using System;
using System.Collections.Generic;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 对象集合。
    /// </summary>
    public class ObjectCollection<T>: List<T> where T : IObject
    {
        /// <summary>
        /// Returns the first item with the key, or default(T) when none matches.
        /// </summary>
        public T this[string key]
        {
            get
            {
                return Find(key);
            }
        }
        protected string tempkey = "";

        /// <summary>
        /// 构造。
        /// </summary>
        public ObjectCollection():base()
        {
        }

        /// <summary>
        /// 添加对象。
        /// </summary>
        /// <param name="item">对象</param>
        public new void Add(T item)
        {
            // Removing only the first match keeps keys unique only while items enter through this
            // method. The replacement goes to the end of the list, not to the old item's position.
            T temp = Find(item.Key);
            if (temp != null)
            {
                this.Remove(temp);
            }
            base.Add(item);
        }

        /// <summary>
        /// 排序
        /// </summary>
        public new void Sort()
        {
            base.Sort(Compare);
        }
        /// <summary>
        /// 比较
        /// </summary>
        protected virtual int Compare(T x, T y)
        {
            // string.Compare is culture-sensitive. Subclasses may override this method to sort by
            // other rules.
            return string.Compare(x.Key, y.Key);
        }

        /// <summary>
        /// 根据key判断对象是否存在。
        /// </summary>
        /// <param name="key">对象键名。</param>
        public bool Contains(string key)
        {
            return (Find(key) != null);
        }

        /// <summary>
        /// 根据key查找对象。
        /// </summary>
        /// <param name="key">对象键名。</param>
        /// <returns>返回查找对象</returns>
        public T Find(string key)
        {
            return base.Find(obj =>
            {
                if (obj != null)
                {
                    // Uses exact, case-sensitive string equality, and null items are skipped.
                    return obj.Key.Equals(key);
                }
                else
                {
                    return false;
                }
            });
        }

    }
}
