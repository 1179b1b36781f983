/*
 * Runs bulk save tests across every model type that the type-cache service lists. For each type
 * name, it reads the "formfields" list from the type's schema and gives every field the same
 * value. It then tries to save the result as a new object. An exception from one type is submitted
 * as a W9101 error, and the loop goes on to the next type.
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.BizModel;
using System.Data;
using Torlador.Melbetro.Web.Service;

namespace Torlador.Melbetro.Web.Controllers
{

	public class TestController : BaseController
	{
		[ApiService("所有模型空值测试", false, ServiceAccessLevel.Public, true, false)]
		public void TestAllEmptyValue()
		{
			TestAll("");
		}
		[ApiService("所有模型null值测试", false, ServiceAccessLevel.Public, true, false)]
		public void TestAllNullValue()
		{
			TestAll(null);
		}
		
		/// <summary>
		/// Despite its name, this sets every field to null, just as TestAllNullValue does. It
		/// carries no ApiService attribute.
		/// </summary>
		public void TestAllRandom()
		{
			var rst = GetService<IMyTypeCacheService>("", MyTypeCacheService.Default).GetMonitorInfo();
			foreach (DataRow item in rst.Rows) {
				var typeName = item["TypeName"].ToString();
				var data = new JsonObject();
				var type = MyType.GetType(typeName);
				// The schema is looked up by type.Owner. If MyType.GetType returns null for a
				// listed name, this line throws and ends the loop.
				var informl = SchemasContainer.GetSchemaInfo(type.Owner);
				var formfields = informl.Get<List<JsonObject>>("formfields");
				foreach (var field in formfields)
				{
					data.Set(field.Get("name").ToString(), null);
				}
				TestModel(type,data);
			}
		}

		private void TestAll(object value)
		{
			var rst = GetService<IMyTypeCacheService>("", MyTypeCacheService.Default).GetMonitorInfo();
			foreach (DataRow item in rst.Rows) {
				var typeName = item["TypeName"].ToString();
				var data = new JsonObject();
				var type = MyType.GetType(typeName);
				var informl = SchemasContainer.GetSchemaInfo(type.Owner);
				var formfields = informl.Get<List<JsonObject>>("formfields");
				foreach (var field in formfields)
				{
					data.Set(field.Get("name").ToString(), value);
				}
				TestModel(type, data);
			}
		}
		/// <summary>
		/// Catching per model keeps one failing type from stopping the tests of the rest.
		/// </summary>
		private void TestModel(IMyType target,JsonObject data)
		{
			try {
				SaveObject(target, data, BizModel.ObjectStateType.Add);
			} catch (Exception ex) {
				ExtendMethods.SubmitError(ErrorCodes.W9101, ex.ToString());
			}
		}
	}
}
