/*
 * Builds one shared plug-in configuration for the executing assembly and caches it in a static
 * field. The first call to the overload that takes a database session registers a database-backed
 * state logger service. It then creates the configuration, sets the error code range and registers
 * the workflow model types. Later calls return the cached instance. The parameterless GetConfig
 * returns null until that first call has run.
 */
using System;
using System.Reflection;
using Torlador.Melbetro;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Model;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Services;

namespace Torlador.Melbetro.Workflow
{
	// the plug-in the web application loads (009 LoadPlugins takes ApiMetaPlugin)
	using PluginConfig = Torlador.Melbetro.WebApi.ApiMetaPlugin;

	public class Config
	{
		static PluginConfig _config;
		public static PluginConfig GetConfig()
		{
			return _config;
		}

		public static PluginConfig GetConfig(IDBSession dbSession, String path=null)
		{
			if (_config == null)
			{
				ServicesContainer.AddServices(new IService[] { new WfStateDbLoggerService(dbSession) });

				_config = new PluginConfig(
					Assembly.GetExecutingAssembly(),
					"melbetro",
					dbSession,
					true);
				// The range 0 to 999 matches the Start and End values of ResultCode.
				_config.ErrorCodeStart = 0;
				_config.ErrorCodeEnd = 999;
				_config.InitialModelType<WfActionLogModel>();
				_config.InitialModelType<WfActionModel>();
				_config.InitialModelType<WfPathModel>();
				_config.InitialModelType<WfStateConditionModel>();
				_config.InitialModelType<WfStateLogModel>();
				_config.InitialModelType<WfStateModel>();
				_config.InitialModelType<WfTemplateModel>();
				_config.InitialModelType<WfTemplateActionModel>();
				_config.InitialModelType<WfEntityModel>();
				_config.InitialModelType<WfEventModel>();
			}
			return _config;
		}
	}
}
