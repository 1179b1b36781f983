using System;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.ClassModel
{
	/// <summary>
	/// Text column whose DataType starts as Text and which is never a view field.
	/// </summary>
	public class TextTypeAttribute : TableFieldAttribute, ITextType
	{
		public override bool IsViewField { get { return false; } }

		public override Torlador.Melbetro.Core.BaseDataType DataType { get; protected set; } = Torlador.Melbetro.Core.BaseDataType.Text;

		/// <summary>
		/// Set by the Developer plug-in's (014) models; the DB services give every text column the table's charset
		/// </summary>
		public bool IsUnicode { get; set; } = true;

		public TextTypeAttribute(string columnName, string caption, int columnIndex = 0, int length = 256, string defaultValue = "", bool notNull = false, bool unique = false)
			: base(columnName, caption, length, defaultValue, columnIndex, notNull, unique)
		{
		}

		/// <summary>
		/// The form the Logger plug-in's (016) models use: only the length (dbType); the column is named after the property
		/// </summary>
		public TextTypeAttribute(int dbType) : this("", "", 0, dbType) { }

		/// <summary>
		/// The form the older DB job scheduler's (015, built in 001) models use: column, name, caption, order, length (the name is not kept)
		/// </summary>
		public TextTypeAttribute(string columnName, string name, string caption, int columnIndex, int length)
			: this(columnName, caption, columnIndex, length) { }

		/// <summary>
		/// Must match the constructor's parameter order exactly (columnName, caption, columnIndex,
		/// length, defaultValue, notNull, unique) so reflection can find that constructor.
		/// </summary>
		public static Type[] GetConstructorArgumentsType()
		{
			return new Type[]{
					typeof(string),
					typeof(string),
					typeof(int),
					typeof(int),
					typeof(string),
					typeof(bool),
					typeof(bool)
			};
		}

		/// <summary>
		/// Values in the same order as GetConstructorArgumentsType. A null default becomes "", and
		/// a non-string default fails the cast.
		/// </summary>
		public static object[] GetConstructorArgumentsValue(ITableField field)
		{
			return new object[]{
					field.ColumnName,
					field.Caption,
					field.ColumnIndex,
					field.Length,
					field.DefaultValue==null?"":(string)field.DefaultValue,
					field.NotNull,
					field.Unique
			}
			;
		}

	}
}
