using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IModelPage
    {
        string PageNO { get;  }
        string ModelType { get;  }
        string ControllerType { get;  }
        NameObfuscateType ObfuscateType { get;  }

        /// <summary>
        /// 是否启用
        /// </summary>
        bool Enable { get; }
    }
}
