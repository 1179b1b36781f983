/*
 * Carries a code-execution job's source text and the language it is in.
 */
namespace Torlador.Melbetro.Job.Contents
{
    public class CodeExecuteJob : ContentBase
    {
        public CodeLanguage Language { get; set; }
        public string Code { get; set; }
    }
}
