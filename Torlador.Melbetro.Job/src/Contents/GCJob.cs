/*
 * Job content type that adds no members to its base content.
 */
namespace Torlador.Melbetro.Job.Contents
{
    public class GCJob : ContentBase
    {
    }
}
