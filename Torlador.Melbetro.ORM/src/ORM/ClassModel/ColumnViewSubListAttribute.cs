/*
 * Builds a client-side row formatter that shows a link with the given text; clicking it opens a
 * list dialog for the sub-object type, identified by its full name.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.ClassModel;

public class ColumnViewSubListAttribute : ColumnViewFormatFunctionAttribute
{
    public ColumnViewSubListAttribute(string text, Type subObjectType, string fkFieldName) : base("")
    {
        FormatFunction = $"function(row){{ return [Torlador.link('{text}',function(){{Torlador.create('Torlador.zen.trusted.BizListDialog',{{modelType:'{subObjectType.FullName}'}}).showDialog(); }})];}}";
    }
}
