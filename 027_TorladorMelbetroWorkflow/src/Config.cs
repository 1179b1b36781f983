using System;
using System.Reflection;
using Torlador.Melbetro;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Workflow.Model;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Services;

namespace Torlador.Melbetro.Workflow
{
	public class Config
	{
		static PluginConfig _config;
		public static PluginConfig GetConfig()
		{
			return _config;
		}

		/// <summary>
		/// The service is registered and the models added only on the first call; dbSession and
		/// path from later calls are ignored. The null check is not locked, so concurrent first
		/// calls can each register a logger.
		/// </summary>
		public static PluginConfig GetConfig(IDBSession dbSession, String path=null)
		{
			if (_config == null)
			{
				ServicesContainer.AddService(new IService[] { new WfStateDbLoggerService(dbSession) });

				_config = new PluginConfig(
					Assembly.GetExecutingAssembly(),
					path,
					"melbetro",
					dbSession);
				// Error codes for this plug-in span 0 to 999, matching ResultCode.Start and
				// ResultCode.End.
				_config.ErrorCodeStart = 0;
				_config.ErrorCodeEnd = 999;
				_config.AddModelType<WfActionLogModel>();
				_config.AddModelType<WfActionModel>();
				_config.AddModelType<WfPathModel>();
				_config.AddModelType<WfStateConditionModel>();
				_config.AddModelType<WfStateLogModel>();
				_config.AddModelType<WfStateModel>();
				_config.AddModelType<WfTemplateModel>();
				_config.AddModelType<WfTemplateActionModel>();
				_config.AddModelType<WfEntityModel>();
				_config.AddModelType<WfEventModel>();
			}
			return _config;
		}
	}
}
