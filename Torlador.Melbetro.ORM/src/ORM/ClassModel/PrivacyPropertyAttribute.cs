/*
 * Property attribute that marks a value as private and records where masking starts, where it ends
 * and which character replaces the hidden text; all three are fixed by the only constructor.
 */
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 隐私属性定义，尽量对个人敏感数据作标记，以防止泄露
    /// 这是标记一个模型属性为隐私的特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrivacyPropertyAttribute : Attribute
    {
        /// <summary>
        /// 隐私属性值要替换为隐私字符的开始位置
        /// 这是一个从0开始的数
        /// </summary>
        public int StartIndex
        {
            // The initializer value 3 is always replaced, since the only constructor sets
            // StartIndex.
            get; private set;
        } = 3;


        /// <summary>
        /// 隐私属性值要替换为隐私字符的截止位置
        /// 这就是一个从1开始的数
        /// </summary>
        public int EndIndex
        {
            get; private set;
        }


        /// <summary>
        /// 隐私字符
        /// </summary>
        public Char PrivacyChar
        {
            // The only constructor always sets this, and its own default argument is also '*'.
            get; private set;
        } = '*';


        /// <param name="startInex">隐私属性值要替换为隐私字符的开始位置（不包括本字符）</param>
        /// <param name="endIndex">隐私属性值要替换为隐私字符的截止位置</param>
        /// <param name="privacyChar">此属性的隐私字符，缺省值是星号'*'</param>
        public PrivacyPropertyAttribute(int startInex, int endIndex, Char privacyChar = '*')
        {
            // Positions are stored as given, with no check that the start comes before the end or
            // that either is non-negative.
            StartIndex = startInex;
            EndIndex = endIndex;
            PrivacyChar = privacyChar;
        }


    }
}
