/*
 * Include (0) or Exclude (1) mode for filtering on property flags.
 */
namespace Torlador.Melbetro.ORM.ClassModel;
public enum PropertyFlagFilter
{
    Include = 0,
    Exclude = 1
}
