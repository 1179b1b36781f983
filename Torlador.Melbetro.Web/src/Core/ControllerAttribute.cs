/*
 * Attribute that tags a class, at most once and inherited by subclasses, with a path, a name and a
 * description.
 */
using System;

namespace Torlador.Melbetro.Web.Core
{
	/// <summary>
	/// 控制器特性
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public class ControllerAttribute : System.Attribute
	{
		public string Path { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }

		/// <summary>
		/// 构造
		/// </summary>
		public ControllerAttribute(string path = "", string name = "", string description = "")
		{
			// Omitted arguments leave empty strings, not null.
			Path = path;
			Name = name;
			Description = description;
		}
	}
}
