/*
 * Contracts for message schema metadata: key, version, description and, optionally, the bound
 * schema type.
 */
using System;
namespace Torlador.Melbetro.Message
{
    public interface IMessageSchema
    {
        string SchemaKey { get; }
        string Version { get; }
        string Description { get; }
    }

    public interface IMessageSchemaBound : IMessageSchema
    {
        Type Schema { get; }
    }
}
