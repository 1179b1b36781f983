/*
 * Lists how a script property is exposed: as declared, get, or set.
 */
namespace EcmaScript.NET.Attributes
{
    #region Used namespaces


    #endregion

    public enum EcmaScriptPropertyAccess
    {
        AsDeclared = 0,
        Get = 1,
        Set = 2
    }
}
