/*
 * Lists the languages a code-execution job can name for its code.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Job
{
    public enum CodeLanguage
    {
        Bat,
        CSharp,
        Java,
        JavaScript,
        Python,
        GoLang,
        Shell,
        Sql
    }
}
