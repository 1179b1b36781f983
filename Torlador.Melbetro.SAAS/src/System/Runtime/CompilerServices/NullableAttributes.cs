namespace System.Runtime.CompilerServices
{
	using global::System;
	using global::System.ComponentModel;

	#nullable enable

	/// <summary>
	/// 实现 <see cref="NullableAttribute" />.
	/// </summary>
	/// <remarks>
	/// 属性指示类型, 属性, 字段, 事件, 参数, 返回或通用参数的属性(历史文档).
	/// </remarks>
	#pragma warning disable CA1019 // 过程没有名为原型的方法
	#pragma warning disable CA1801 // 查看修饰参数未使用的警告
	#pragma warning disable SA1313 // 查看修饰参数未使用的警告
	#pragma warning disable IDE0079 // 查看修饰参数未使用的警告
	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Property |
		AttributeTargets.Field |
		AttributeTargets.Event |
		AttributeTargets.Parameter |
		AttributeTargets.ReturnValue |
		AttributeTargets.GenericParameter,
		AllowMultiple = false,
		Inherited = false)]
	internal sealed partial class NullableAttribute
		: System.Attribute
	#pragma warning restore IDE0079 // 查看修饰参数未使用的警告
	#pragma warning restore CA1801 // 过程没有名为原型的方法
	#pragma warning restore CA1801 // 过程未使用的参数
	#pragma warning restore SA1313 // 过程未使用的参数
	{
		/// <summary>
		/// 实现 <see cref="NullableAttribute" />.
		///
		/// 属性指示类型, 属性, 字段, 事件, 参数, 返回或一般的属性.
		/// </summary>
		/// <param name="p">Null claim个别的旗帜.</param>
		#if !CSHARP_7_3_OR_NEWER
		#pragma warning disable IDE0060 // Prevent IDE from telling us to remove the "unused" parameter below
		#pragma warning disable CA1801 // Prevent compiler from telling us to remove the "unused" parameter below
		#endif
		public NullableAttribute(byte p)
		{
			this.NullableFlags = new[] { p };
		}
		#if !CSHARP_7_3_OR_NEWER
		#pragma warning restore CA1801
		#pragma warning restore IDE0060
		#endif

		/// <summary>
		/// 实现<see cref="NullableAttribute" />.
		///
		/// 这构造属性指示类型, 属性, 字段, 事件, 参数, 返回或通用的属性.
		/// </summary>
		/// <param name="p">数组的Null claim 单独的标志关联个别类型部分().</param>
		#if !CSHARP_7_3_OR_NEWER
		#pragma warning disable IDE0060 // Prevent IDE from telling us to remove the "unused" parameter below.
		#endif
		public NullableAttribute(byte[] p)
		{
			this.NullableFlags = p;
		}
		#if !CSHARP_7_3_OR_NEWER
		#pragma warning restore IDE0060
		#endif
	}

	/// <summary>
	/// 实现 <see cref="NullableAttribute" />.
	/// </summary>
	/// <remarks>
	/// 属性说明上下文形式的属性, 方法, 接口, 类型或其他声明; 在这个形式, 这属性是历史文档.
	/// </remarks>
	#pragma warning disable CA1019 // Type has no accessible instance constructors
	#pragma warning disable CA1813 // Avoid unsealed attributes
	#pragma warning disable CA1801 // Prevent removal of unused parameter warning
	#pragma warning disable IDE0079 // Prevent IDE from wasting time; syncing with Roslyn
	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Struct |
		AttributeTargets.Method |
		AttributeTargets.Interface |
		AttributeTargets.Delegate,
		AllowMultiple = false,
		Inherited = false)]
	internal sealed partial class NullableContextAttribute
		: System.Attribute
	#pragma warning restore IDE0079
	#pragma warning restore CA1801
	#pragma warning restore CA1813
	#pragma warning restore CA1019
	{
		/// <summary>
		/// 实现<see cref="NullableContextAttribute" />.
		///
		/// 这种建设上下文模型的类型, 属性, 方法, 接口, 类型或其他声明.
		/// </summary>
		/// <param name="p">要立足的旗帜.</param>
		#if !CSHARP_7_3_OR_NEWER
		#pragma warning disable IDE0060 // Prevent IDE from telling us to remove the "unused" parameter below.
		#pragma warning disable CA1801 // Prevent compiler from telling us to remove the "unused" parameter below.
		#endif
		public NullableContextAttribute(byte p)
		{
			this.Flag = p;
		}
		#if !CSHARP_7_3_OR_NEWER
		#pragma warning restore CA1801
		#pragma warning restore IDE0060
		#endif
	}
}
