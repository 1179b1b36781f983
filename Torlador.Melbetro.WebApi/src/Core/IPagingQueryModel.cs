using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.WebApi.Core
{
	/// <summary>
	/// Paged query input whose where and sort lists are converted to query options for a model
	/// type.
	/// </summary>
	public interface IPagingQueryModel
    {
        int PageIndex { get;  }
        int PageSize { get;  }

        RequestJson[] Where { get;  }
        RequestJson[] Sort { get;  }
        IPagingQueryOption ConvertToOption(IMyType modelType);
    }
}
