/*
 * Maps .NET TypeCode values to CLR types and to coarse BaseDataType categories. Integer kinds and
 * Boolean become Int, floating and decimal kinds Numeric, Char and DateTime their own kinds, and
 * everything else String. The Type overload handles enums itself and sends every other type
 * through Type.GetTypeCode to the TypeCode overload.
 */
namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 基础数据类型转换器
    /// </summary>
    public class DataTypeConverter
    {
        /// <summary>
        /// 转换数据类型
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public static Type GetType(TypeCode typeCode)
        {
            // Each integral and floating-point TypeCode maps to its C# keyword type.
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return typeof(bool);

                case TypeCode.Byte:
                    return typeof(byte);

                case TypeCode.Char:
                    return typeof(char);

                case TypeCode.DateTime:
                    return typeof(DateTime);

                case TypeCode.Decimal:
                    return typeof(decimal);

                case TypeCode.Double:
                    return typeof(double);

                case TypeCode.Int16:
                    return typeof(short);

                case TypeCode.Int32:
                    return typeof(int);

                case TypeCode.Int64:
                    return typeof(long);

                case TypeCode.SByte:
                    return typeof(sbyte);

                case TypeCode.Single:
                    return typeof(float);

                case TypeCode.String:
                    return typeof(string);

                case TypeCode.UInt16:
                    return typeof(ushort);

                case TypeCode.UInt32:
                    return typeof(uint);

                case TypeCode.UInt64:
                    return typeof(ulong);

                // Empty, Object and DBNull have no case of their own and yield object.
                case TypeCode.Empty:
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// 获取基础类型
        /// <para>主要区分数字、字符串、布尔、时间</para>
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public static BaseDataType GetBaseDataType(TypeCode typeCode)
        {
            switch (typeCode)
            {
                // Booleans count as Int along with Byte, so a bool is classified like an integer.
                case TypeCode.Boolean:
                case TypeCode.Byte:
                    return BaseDataType.Int;

                case TypeCode.Char:
                    return BaseDataType.Char;

                case TypeCode.DateTime:
                    return BaseDataType.DateTime;

                // Decimal and Double count as Numeric, and Single is also Numeric below, so a
                // float is treated as a numeric kind.
                case TypeCode.Decimal:
                case TypeCode.Double:
                    return BaseDataType.Numeric;

                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return BaseDataType.Int;

                case TypeCode.SByte:
                    return BaseDataType.Int;

                case TypeCode.Single:
                    return BaseDataType.Numeric;

                case TypeCode.String:
                    return BaseDataType.String;

                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return BaseDataType.Int;

                // Empty, Object, DBNull and any code not listed fall back to String.
                case TypeCode.Empty:
                default:
                    return BaseDataType.String;
            }
        }

        /// <summary>
        /// 获取基础数据类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static BaseDataType GetBaseDataType(Type type)
        {
            // Enums are checked first because Type.GetTypeCode reports their underlying integer
            // code, which would classify them as Int; here they count as String.
            if (type.IsEnum)
            {
                return BaseDataType.String;
            }
            // Nullable types such as int? report TypeCode.Object and so come back as String.
            return GetBaseDataType(Type.GetTypeCode(type));
        }
    }
}
