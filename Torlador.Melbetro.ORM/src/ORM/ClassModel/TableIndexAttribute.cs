/*
 * Property attribute describing a database index, in two forms. The short constructor marks a
 * non-composite index with an empty name and no field list. The named constructor builds a
 * composite index over the listed fields.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.ClassModel
{
	[Serializable]
	[AttributeUsage(AttributeTargets.Property)]
	public class TableIndexAttribute : PropertyBaseAttribute, ITableIndex
	{
		public bool IsComposite { get; private set; }
		public string Name { get; private set; }
		public string[] Fileds { get; private set; }
		public TableIndexType Type { get; private set; }
		public TableIndexUsing Using { get; private set; }

		public TableIndexAttribute(TableIndexType idxType = TableIndexType.Normal, TableIndexUsing idxUsing = TableIndexUsing.BTree)
		{
			IsComposite = false;
			Name = "";
			Fileds = new string[0];
			Type = idxType;
			Using = idxUsing;
		}

		public TableIndexAttribute(string name, string[] fields, TableIndexType idxType = TableIndexType.Normal, TableIndexUsing idxUsing = TableIndexUsing.BTree)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException(nameof(name));
			}
			// An empty array is rejected with ArgumentNullException, the same as null. A composite
			// index built here therefore always has a name and at least one field.
			if (fields == null || fields.Length == 0)
			{
				throw new ArgumentNullException(nameof(fields));
			}
			IsComposite = true;
			Name = name;
			Fileds = fields;
			Type = idxType;
			Using = idxUsing;
		}

		/// <summary>
		/// 通过 PropertyInfo.SetCustomAttribute 使用
		/// </summary>
		public void SetNameAndField(string name, params string[] fields)
		{
			// Leaves IsComposite as the constructor set it, and keeps the params array by
			// reference.
			Name = name;
			Fileds = fields;
		}
	}
}
