/*
 * Tree view that builds its nodes from objects in two ways. In the first, IXmlNode objects each
 * become a root node named by their Key, with one child node per browsable property and a
 * grandchild for each element of an array property. In the second, any items from a list become
 * nodes whose text comes from a property named by the caller. Every node keeps its source object
 * or property value in Tag, so a caller can map a selected node back to data. RemoveObject finds
 * nodes by Name, and only AddObject sets a node's Name.
 */
using Torlador.Melbetro.Core;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
    public class DynamicTreeView : TreeView
    {
        public DynamicTreeView()
        {

        }

        public void ClearData()
        {
            this.Nodes.Clear();
        }

        /// <summary>
        /// Replaces the whole tree with one root per object, in array order, and then expands every
        /// level.
        /// </summary>
        public void LoadObjects<T>(params T[] objList) where T : IXmlNode
        {
            Nodes.Clear();
            foreach (var obj in objList)
            {
                this.AddObject<T>(obj);
            }
            ExpandAll();
        }

        /// <summary>
        /// Properties are read from T, not from the runtime type of obj, so a derived object shows
        /// only the properties that T declares.
        /// </summary>
        public void AddObject<T>(T obj) where T : IXmlNode
        {
            PropertyInfo[] pis = typeof(T).GetProperties();
            object[] attrs = null;
            string name = "";

            TreeNode node = null, objNode = null;

            node = new TreeNode(obj.Text);
            node.Name = obj.Key;
            node.Tag = obj;
            Nodes.Add(node);

            foreach (PropertyInfo p in pis)
            {
                attrs = p.GetCustomAttributes(typeof(BrowsableAttribute), false);
                // A property with no BrowsableAttribute counts as visible, and only
                // Browsable(false) hides it.
                if (attrs.Length == 0 || (attrs[0] as BrowsableAttribute).Browsable)
                {
                    attrs = p.GetCustomAttributes(typeof(DisplayNameAttribute), false);
                    if (attrs.Length != 0)
                        name = ((DisplayNameAttribute)attrs[0]).DisplayName;
                    else
                        name = p.Name;
                    objNode = new TreeNode(name);
                    // Tag holds the property value as it was when the node was built, so later
                    // changes to obj are not shown until the node is rebuilt.
                    objNode.Tag = p.GetValue(obj, null);
                    node.Nodes.Add(objNode);

                    // Each element of an array property becomes a grandchild node. Elements must
                    // be IXmlNode, and a null array adds no grandchild nodes.
                    if (p.PropertyType.IsArray)
                    {
                        AddChildren(objNode, p.GetValue(obj, null) as IEnumerable);
                    }
                }
            }
            node.ExpandAll();
        }

        /// <summary>
        /// Adds one node per element of list under parent, using the element's Text as the node
        /// text; it returns at once on a null list.
        /// </summary>
        private void AddChildren(TreeNode parent, IEnumerable list)
        {
            TreeNode node = null;
            if (list == null)
                return;
            foreach (var child in list)
            {
                node = new TreeNode((child as IXmlNode).Text);
                node.Tag = child;
                parent.Nodes.Add(node);
            }
        }

        public void RemoveObject(object obj)
        {
            // The search covers every level, and only the first node whose Name equals the Key is
            // removed.
            TreeNode[] nodes = this.Nodes.Find((obj as IXmlNode).Key, true);
            if (nodes.Length != 0)
                nodes[0].Remove();
        }

        /// <summary>
        /// The text property is looked up once on T by name, and each item becomes a root node
        /// showing that property's ToString().
        /// </summary>
        public void LoadTopLay<T>(IEnumerable<T> list, string textMemberName)
        {
            TreeNode node = null;
            PropertyInfo p = typeof(T).GetProperty(textMemberName);
            Nodes.Clear();
            foreach (var item in list)
            {
                node = new TreeNode(p.GetValue(item, null).ToString());
                node.Tag = item;
                Nodes.Add(node);
            }
            ExpandAll();
        }

        /// <summary>
        /// Replaces only the children of the given node and expands just that node, leaving the
        /// rest of the tree alone.
        /// </summary>
        public void LoadSubLay<T>(TreeNode node, IEnumerable<T> list, string textMemberName)
        {
            TreeNode tn = null;
            PropertyInfo p = typeof(T).GetProperty(textMemberName);
            node.Nodes.Clear();
            foreach (var item in list)
            {
                tn = new TreeNode(p.GetValue(item, null).ToString());
                tn.Tag = item;
                node.Nodes.Add(tn);
            }
            node.Expand();
        }

        /// <summary>
        /// Appends one root node for item and then expands the whole tree.
        /// </summary>
        public void AddTopItem<T>(T item, string textMemberName)
        {
            TreeNode node = null;
            node = new TreeNode(typeof(T).GetProperty(textMemberName).GetValue(item, null).ToString());
            node.Tag = item;
            Nodes.Add(node);
            ExpandAll();
        }

        /// <summary>
        /// Appends item as the last child of node and expands that node.
        /// </summary>
        public void AddSubItem<T>(TreeNode node, T item, string textMemberName)
        {
            TreeNode tn = null;
            tn = new TreeNode(typeof(T).GetProperty(textMemberName).GetValue(item, null).ToString());
            tn.Tag = item;
            node.Nodes.Add(tn);
            node.Expand();
        }
    }
}
