namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// Api request handler
    /// </summary>
    public class ApiDispatcher
    {
        /// <summary>
        /// Holds no state and exposes no members, so constructing it has no effect.
        /// </summary>
        public ApiDispatcher()
        {
        }
    }
}
