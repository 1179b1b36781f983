/*
 * Carries a client's paging request (page index, page size, and JSON filter and sort items) and
 * turns it into an IPagingQueryOption for a model type. ConvertToOption resolves each item's name
 * to a table field through IMyType, feeding filters into a WhereCondition tree and sorts into
 * SortCondition records. Sort items naming unknown columns are logged and dropped, while filter
 * items naming unknown columns go to an ExceptionHook that is thrown. AddWhere and AddSort can
 * append items before conversion.
 */
using System.Text.Json;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.DBServices;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    public class PagingQueryModel : IPagingQueryModel
    {
        public int PageIndex { get; set; }

        /// <summary>
        /// Defaults to 100 rows per page when the client sends none; PageIndex defaults to 0.
        /// </summary>
        public int PageSize { get; set; } = 100;

        public RequestJson[] Where { get; set; } = new RequestJson[]{ };

        public RequestJson[] Sort { get; set; } = new RequestJson[]{ };

        public PagingQueryModel()
        {
        }

        public void AddWhere(params RequestJson[] whereJson)
        {
            // With nothing stored yet, the given array itself becomes Where; otherwise a new array
            // holds the old items followed by the new ones, keeping their order.
            if (Where == null || Where.Length == 0)
            {
                Where = whereJson;
                return;
            }

            var newWhere = new List<RequestJson>(Where);
            newWhere.AddRange(whereJson);

            Where = newWhere.ToArray();
        }

        /// <summary>
        /// Mirrors AddWhere for sort items, appending after any existing ones.
        /// </summary>
        public void AddSort(params RequestJson[] sortJson)
        {
            if (Sort == null || Sort.Length == 0)
            {
                Sort = sortJson;
                return;
            }

            var newSort = new List<RequestJson>(Sort);
            newSort.AddRange(sortJson);

            Sort = newSort.ToArray();
        }

        /// <summary>
        /// Both condition sets are built right away, so an invalid filter item throws here rather
        /// than when the option is used.
        /// </summary>
        public IPagingQueryOption ConvertToOption(IMyType modelType)
        {
            var option = new PagingQueryOption
            {
                PageIndex = PageIndex,
                PageSize = PageSize,
                WhereConditions = this.GetWhereConditions(modelType, Where),
                SortConditions = this.GetOrderConditions(modelType, Sort)
            };

            return option;
        }

        protected SortCondition[] GetOrderConditions(IMyType myType, RequestJson[]? sort)
        {
            if (myType is null)
            {
                throw new ArgumentNullException(nameof(myType));
            }

            var sortConditions = new List<SortCondition>();

            if (sort is not null)
            {
                ITableField? fieldDefinition = null;
                foreach (var item in sort)
                {
                    // Items without a name are ignored; a missing direction falls back to "asc",
                    // and any other direction text is passed through unchanged.
                    var strName = item.Get("name");
                    var direction = item.Get("direction");

                    if (strName != null)
                    {
                        fieldDefinition = myType.GetTableField(strName.ToString());
                        // Unknown properties and fields whose column does not exist are logged
                        // with W3012 and skipped, so the remaining sort items still apply.
                        if (fieldDefinition is null || fieldDefinition.ColumnExist == ColumnExistState.NotExists)
                        {
                            new LogHook<MetaCodes>(MetaCodes.W3012, new string[] { strName, fieldDefinition?.ColumnName }).Error();
                            continue;
                        }

                        sortConditions.Add(new SortCondition(fieldDefinition.ColumnName!, direction != null ? direction.ToString() : "asc"));
                    }
                }
            }

            return sortConditions.ToArray();
        }

        protected IExpression GetWhereConditions(IMyType myType, RequestJson[]? where)
        {
            if (myType is null)
            {
                throw new ArgumentNullException(nameof(myType));
            }

            var conditionTree = new WhereCondition(myType);

            if (where is not null)
            {
                var fieldDefinition = null as ITableField;
                var strGroup = "";

                foreach (var item in where)
                {
                    // Empty items are skipped, but a non-empty item lacking either name or op
                    // throws; an empty name, a null op or a null value only skips the item.
                    if (item.Count == 0)
                    {
                        continue;
                    }

                    if (item.ContainsKey("name") && item.ContainsKey("op"))
                    {
                        var propName = item.Get("name");
                        if (propName != null && propName.ToString().Length > 0)
                        {
                            if (item.Get("op") is null)
                            {
                                continue;
                            }

                            object? value = item.Get("value");

                            if (value is null)
                            {
                                continue;
                            }

                            // Items without a group go into the "" group, e.g. an item with group
                            // "g1" lands in g1 and is combined separately from ungrouped items.
                            strGroup = item.ContainsKey("group") ? item.Get("group") : "";
                            strGroup = strGroup ?? "";

                            fieldDefinition = myType.GetTableField(propName.ToString());
                            // An unknown field raises the W3012 hook as an exception; the break
                            // ends the loop so no later item is added.
                            if (fieldDefinition is null || fieldDefinition.ColumnExist == ColumnExistState.NotExists)
                            {
                                // 触发异常。
                                new ExceptionHook<MetaCodes>(MetaCodes.W3012, new string[] { propName, fieldDefinition?.ColumnName }).Throw();
                                break;
                            }

                            // With type "array" the value text is parsed as a JSON array into
                            // object[] using web defaults.
                            if (item.ContainsKey("type") && item.Get("type").ToLower() == "array")
                            {
                                value = JsonHelper.FormatJsonString<object[]>(item.Get("value")!, JsonSerializerDefaults.Web);
                            }

                            // A logic text that does not parse becomes AND, matching the overload
                            // used when logic is absent; an op that does not parse becomes None,
                            // which AddCondtionExpression rejects with an exception.
                            if (item.ContainsKey("logic"))
                            {
                                conditionTree.AddCondtionExpression(
                                    strGroup,
                                    item.Get("logic").ToString()!.ConvertTo<LogicType>(LogicType.AND),
                                    fieldDefinition,
                                    item.Get("op").ToString()!.ConvertTo<OperatorType>(OperatorType.None),
                                    value
                                );
                            }
                            else
                            {
                                conditionTree.AddCondtionExpression(
                                    strGroup,
                                    fieldDefinition,
                                    item.Get("op").ToString()!.ConvertTo<OperatorType>(OperatorType.None),
                                    value
                                );
                            }
                        }
                    }
                    else
                    {
                        throw new System.Exception("where json maybe missing property data (name or op).");
                    }
                }
            }

            // Returns null when no item produced a condition.
            return conditionTree.GetExpression();
        }
    }
}
