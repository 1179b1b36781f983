/*
 * Encrypts and decrypts a field's string value for a data owner within a named area. The field is
 * identified by its table and field schema, or, in the generic DecryptAsync, by a predicate over a
 * business model type. Encryption accepts a null input, and every result may be null.
 */
using System;
using System.Threading.Tasks;

using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.Core;

public interface IFieldSecurityService
{
    Task<string?> EncryptAsync(IDataOwner owner,
        ITable table,
        ITableField field,
        string? orignString, string area);

    Task<string?> DecryptAsync(IDataOwner owner,
        ITable table,
        ITableField field,
        string encryptString, string area);

    Task<string?> DecryptAsync<TModel>(IDataOwner owner,
        Func<TModel, bool> property,
        string encryptString, string area)
        where TModel : IBizObject;
}
