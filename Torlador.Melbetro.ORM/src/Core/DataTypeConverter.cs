/*
 * Maps a TypeCode or a Type to a CLR type and to the BaseDataType categories used elsewhere.
 * GetBaseDataType(Type) checks for enums first and otherwise passes Type.GetTypeCode(type) to the
 * TypeCode overload, so both overloads agree for non-enum types. Codes that are not listed fall
 * back to object or String instead of throwing.
 */
using System;

namespace Torlador.Melbetro.Core
{
    public  class DataTypeConverter
    {
        /// <summary>
        /// Returns the CLR type for a primitive TypeCode. The variable starts as typeof(object), so
        /// Empty, Object, DBNull and any other unlisted code return object.
        /// </summary>
        public static  Type GetType(TypeCode typeCode)
        {
            var wtype = typeof(object);
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    wtype = typeof(bool); break;
                case TypeCode.Byte:
                    wtype = typeof(byte); break;
                case TypeCode.Char:
                    wtype = typeof(char); break;
                case TypeCode.DateTime:
                    wtype = typeof(DateTime); break;
                case TypeCode.Decimal:
                    wtype = typeof(decimal); break;
                case TypeCode.Double:
                    wtype = typeof(double); break;
                case TypeCode.Int16:
                    wtype = typeof(Int16); break;
                case TypeCode.Int32:
                    wtype = typeof(Int32); break;
                case TypeCode.Int64:
                    wtype = typeof(Int64); break;
                case TypeCode.SByte:
                    wtype = typeof(sbyte); break;
                case TypeCode.Single:
                    wtype = typeof(float); break;
                case TypeCode.String:
                    wtype = typeof(string); break;
                case TypeCode.UInt16:
                    wtype = typeof(UInt16); break;
                case TypeCode.UInt32:
                    wtype = typeof(UInt32); break;
                case TypeCode.UInt64:
                    wtype = typeof(UInt64); break;
                // Empty is listed only to make the fallback explicit. It keeps the initial
                // typeof(object).
                case TypeCode.Empty:
                    break;
                default:
                    break;
            }
            return wtype;
        }

        /// <summary>
        /// Groups TypeCodes into broader categories. Boolean and every integer width, signed or
        /// unsigned, become Int. Decimal, Double and Single become Numeric. Char and DateTime keep
        /// their own categories. Unlisted codes stay at the initial String, so TypeCode.Object
        /// yields String.
        /// </summary>
        public  static  BaseDataType GetBaseDataType(TypeCode typeCode)
        {
            BaseDataType basedatatype = BaseDataType.String;
            switch (typeCode)
            {
                // Boolean has no category of its own here, so callers treat it as an integer
                // value.
                case TypeCode.Boolean:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.Byte:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.Char:
                    basedatatype = BaseDataType.Char;
                    break;
                case TypeCode.DateTime:
                    basedatatype = BaseDataType.DateTime;
                    break;
                case TypeCode.Decimal:
                    basedatatype = BaseDataType.Numeric;
                    break;
                case TypeCode.Double:
                    basedatatype = BaseDataType.Numeric;
                    break;
                case TypeCode.Int16:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.Int32:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.Int64:
                    basedatatype = BaseDataType.Int;
                    break; 
                case TypeCode.SByte:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.Single:
                    basedatatype = BaseDataType.Numeric;
                    break;
                case TypeCode.String:
                    basedatatype = BaseDataType.String;
                    break;
                case TypeCode.UInt16:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.UInt32:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.UInt64:
                    basedatatype = BaseDataType.Int;
                    break;
                case TypeCode.Empty:
                    break;
                default:
                    break;
            }
            return basedatatype;
        }

        /// <summary>
        /// Enums are checked first because Type.GetTypeCode returns the underlying integer code for
        /// an enum, which would otherwise classify it as Int. Here an enum such as SpaceTrimType
        /// becomes String. A null type throws at the IsEnum check.
        /// </summary>
        public static BaseDataType GetBaseDataType(Type  type)
        {
            if (type.IsEnum)
                return BaseDataType.String;
            else
            return GetBaseDataType(Type.GetTypeCode(type));
        }
    }
}
