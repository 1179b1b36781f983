/*
 * Class attribute that names the field a table is partitioned on, plus optional text that defaults
 * to empty. Both values stay settable after construction.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.ClassModel
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TablePartitionerAttribute : Attribute, ITablePartitioner
	{
		public string FieldName { get; set; }
		public string Text { get; set; }

		public TablePartitionerAttribute(string fieldName, string text = "")
		{
			this.FieldName = fieldName;
			this.Text = text;
		}
	}
}
