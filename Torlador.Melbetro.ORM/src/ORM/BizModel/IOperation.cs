/*
 * Contract shared by model objects: state flags, identity accessors, cloning, JSON output, named
 * property access, and property-value collections, both full and changed-only, plus stub snapshots
 * that can be set from such a collection or from a DataRow.
 */
using System.Data;
using System.Reflection;

using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.BizModel;

public interface IOperation : IObject
{
    /// <summary>
    /// ObjectStateType values are distinct bits (1, 2, 4, 8, 16), so one value can hold several
    /// states, e.g. New|Update = 5.
    /// </summary>
    bool HasState(ObjectStateType state);

    void AddState(ObjectStateType state);

    void SetState(ObjectStateType state);

    long GetId();
    string? GetKey();
    string? GetTitle();
    string? GetProjectId();

    object Clone();

    JsonObject ToJson(NameObfuscateType obfuscateType);

    string ToJsonString();

    IPropertyValueCollection ToPVCollection();

    IPropertyValueCollection ToChangedPVCollection(params string[] propertiesName);

    void SetChangePVCollection(IPropertyValueCollection valueCollection);

    void SetStub(IPropertyValueCollection v);

    void SetStub(DataRow row);

    IPropertyValueCollection GetStub();

    void LogicDelete();

    object? GetPropertyStubValue(PropertyInfo property);

    object? GetPropertyValue(string name);

    void SetPropertyValue(string name, object? value);
}
