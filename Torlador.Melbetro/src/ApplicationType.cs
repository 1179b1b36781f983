using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro
{
    /// <summary>
    /// 应用类型
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// 控制台应用
        /// </summary>
        ConsoleApplication,

        /// <summary>
        /// Web应用
        /// </summary>
        WebApplication,

        /// <summary>
        /// Test应用
        /// </summary>
        TestApplication,

        /// <summary>
        /// Windows应用
        /// </summary>
        WinApplication,

        // the name the test harness (026) uses
        UnitTest = TestApplication
    }
}
