/*
 * Reads element types and their properties from SQLite in one joined query and turns the flat rows
 * into nested ElementType DTOs. Each row holds one type's columns plus one property's columns, so
 * rows are folded into the most recently added type while its key repeats, and a new type is
 * started when the key changes. ConstructProperty maps the property half of each row, and the type
 * half is mapped inline. Results come back ordered by type index and, within each type, by
 * property index.
 */
using System.Data.Common;
using Dapper;
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.API.Queries;
using LorreVex.Share.Domain;
using QueryData = System.Collections.Generic.IEnumerable<dynamic>;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using ElementType = LorreVex.Setting.API.DTO.ElementType;
using Property = LorreVex.Setting.API.DTO.Property;

namespace LorreVex.Setting.API.Queries
{
    public class SqliteElementTypeQueries : IElementTypeQueries
    {
        string _connectionString = string.Empty;

        /// <summary>
        /// A null, empty or whitespace-only connection string raises ArgumentException naming the
        /// parameter.
        /// </summary>
        public SqliteElementTypeQueries(string constr)
        {
            if (string.IsNullOrWhiteSpace(constr))
            {
                throw new ArgumentException($"{nameof(constr)} is null or white space", nameof(constr));
            }
            _connectionString = constr;
        }

        public async Task<IEnumerable<ElementType>> GetElementTypes(DbConnection? currentDbConnection = null)
        {
            // The wrapper takes the caller's optional connection and is disposed when the query
            // ends; the query runs on whatever connection it exposes.
            using (DbConnectionWrapper connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                DbConnection currentConnection = connectionMgr.Connection;

                // The inner join leaves out any element type without property rows, and the ORDER
                // BY keeps each type's rows together.
                QueryData queryData = await currentConnection.QueryAsync<dynamic>(@"
                    SELECT
                      type.[Key] AS TypeKey,
                      type.[ResourceId] AS TypeResourceId,
                      type.[Index] AS TypeIndex,
                      property.[Key] AS PropertyKey,
                      property.[ValueType] AS ValueType,
                      property.[Category] AS Category,
                      property.[ResourceId] AS PropertyResourceId,
                      property.[Description] AS Description,
                      property.[Index] AS PropertyIndex
                    FROM
                      [ElementTypes] type
                      JOIN [Properties] property ON type.[Id] = property.[ElementTypeId]
                    ORDER BY [TypeIndex] ASC, [PropertyIndex] ASC");

                IList<ElementType> elementTypes = new List<ElementType>();
                foreach (var item in queryData)
                {
                    // Only the last added type is checked, so grouping relies on that ordering; on
                    // the first row the list is empty and a new type is added.
                    ElementType? elementType = elementTypes.LastOrDefault();

                    if (elementType?.Key == item.TypeKey)
                    {
                        elementType?.Properties?.Add(ConstructProperty(item));
                        continue;
                    }

                    // Example: rows (A,p1), (A,p2), (B,p1) give A with [p1, p2], then B with [p1].
                    elementTypes.Add(new ElementType
                    {
                        Key = (string)item.TypeKey,
                        IsBrepAttributeType = new TypeKey(item.TypeKey).IsBrepAttributeType,
                        ResourceId = (string)item.TypeResourceId,
                        Index = (int)item.TypeIndex,
                        Properties = new List<Property>
                        {
                            ConstructProperty(item)
                        }
                    });
                }

                return elementTypes;
            }
        }

        /// <summary>
        /// The stored integer ValueType becomes its enumeration name, and DependOnEnf is read from
        /// the parsed property key.
        /// </summary>
        internal static Property ConstructProperty(dynamic item)
        {
            return new Property
            {
                Key = (string)item.PropertyKey,
                ValueType = Enumeration.FromValue<ValueType>((int)item.ValueType).Name,
                DependOnEnf = new PropertyKey(item.PropertyKey).DependOnEnf,
                Category = (string)item.Category,
                ResourceId = (string)item.PropertyResourceId,
                Description = (string)item.Description,
                Index = (int)item.PropertyIndex
            };
        }
    }
}
