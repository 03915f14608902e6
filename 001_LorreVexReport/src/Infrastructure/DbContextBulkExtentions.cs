/*
 * Writes entities to SQLite with parameterized INSERT commands built from the Entity Framework
 * model, without going through change tracking. BulkInsert prepares one INSERT per entity type and
 * reuses it for each entity, overwriting parameter values row by row. Owned navigations get their
 * own prepared commands. After each owner row is written, the owner's key value is copied into the
 * owned command's foreign key parameter, and the code recurses with that command for the owned
 * value.
 */
using System.Collections;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace LorreVex.Report.Infrastructure;

public static class DbContextBulkExtentions
{
    private static DbCommand createDbCommandParameter(DbConnection connection, IEntityType entityType)
    {
        var tableName = entityType.GetTableName();
        var properties = entityType.GetProperties().Where(x => x.GetComputedColumnSql() == null);
        var columns = properties.Select(x => x.Name).ToList();

        var command = connection.CreateCommand();
        command.CommandText =
            $"INSERT INTO [{tableName}] ({string.Join(", ", columns.Select(x => $"[{x}]"))}) VALUES ({string.Join(", ", columns.Select(x => $"@{x}"))});";
        
        foreach (var property in properties)
        {
            var param = new SqliteParameter($"@{property.Name}", property.ClrType);
            command.Parameters.Add(param);
        }

        return command;
    }

    public static void BulkInsert<T>(this DbContext context, IEnumerable<T> entities, DbCommand dbCommand = null,
        string definingNavigationName = null, IEntityType definingEntityType = null)
    {
        // Looking up by CLR type alone can return null for an owned type that is keyed by its
        // defining navigation. The fallback uses the navigation name and owner type passed down by
        // the recursive call.
        var entityType = context.Model.FindEntityType(typeof(T));
        if (entityType == null)
            entityType =
                context.Model.FindEntityType(typeof(T), definingNavigationName, definingEntityType); // for owned entity

        var properties = entityType.GetProperties().Where(x => x.GetComputedColumnSql() == null);

        var connection = context.Database.GetDbConnection();

        var ownedNavigationCommands = new List<OwnedTypeCommand>();
        {
            var ownedNavigations = entityType.GetNavigations().Where(a => a.TargetEntityType.IsOwned());

            foreach (var ownedNavigation in ownedNavigations)
            {
                // First throws if the CLR type has no property named like the navigation. The
                // foreign key lookup below throws the same way when the owned type has no foreign
                // key property.
                var ownedEntityTypePropertyInfo =
                    typeof(T).GetProperties().First(x => x.Name == ownedNavigation.Name);
                var ownedCommand = createDbCommandParameter(connection, ownedNavigation.TargetEntityType);
                var foreignKey = ownedNavigation.TargetEntityType.GetProperties().First(x => x.IsForeignKey());
                ownedNavigationCommands.Add(new OwnedTypeCommand(ownedEntityTypePropertyInfo, ownedCommand, foreignKey));
            }
        }


        // A command passed in by the recursive call is used as is, so each owned navigation's
        // INSERT is built once per outer call, not once per owner.
        var command = dbCommand ?? createDbCommandParameter(connection, entityType);
        try
        {
            foreach (var entity in entities)
            {
                foreach (var property in properties)
                {
                    // The key linking an owned row to its owner is not read from the entity; the
                    // owner's call sets it before recursing. Other foreign keys are read as usual.
                    if (property.GetContainingForeignKeys().Any(x => x.IsOwnership))
                        continue;
                    object value = property.PropertyInfo.GetValue(entity);
                    var converter = property.GetValueConverter();
                    if (converter != null)
                    {
                        value = converter.ConvertToProvider(value);
                    }

                    // Null becomes DBNull.Value, since a parameter needs DBNull.Value to send SQL
                    // NULL.
                    command.Parameters[$"@{property.Name}"].Value = value ?? DBNull.Value;
                }

                // One round trip per entity; the owner row is written before its owned rows.
                command.ExecuteNonQuery();

                foreach (var ownedNavigationCommand in ownedNavigationCommands)
                {
                    // Finds the owner property the owned foreign key points to. Its parameter
                    // still holds the value just inserted for this owner.
                    var foreignKeyProperty = ownedNavigationCommand.ForeignKey.FindFirstPrincipal();

                    ownedNavigationCommand.Command.Parameters[$"@{ownedNavigationCommand.ForeignKey.Name}"].Value =
                        command.Parameters[$"@{foreignKeyProperty.Name}"].Value;

                    var value = ownedNavigationCommand.PropertyInfo.GetValue(entity);
                    // Collections recurse through BulkInsert and single references through
                    // BulkInsertOne; dynamic lets T be the runtime element type. An optional owned
                    // reference that is null has no row to write.
                    if (value == null)
                        continue;
                    if (value is IEnumerable<object>)
                        BulkInsert(context, (dynamic)value, ownedNavigationCommand.Command,
                            ownedNavigationCommand.PropertyInfo.Name, entityType);
                    else
                        BulkInsertOne(context, (dynamic)value, ownedNavigationCommand.Command,
                            ownedNavigationCommand.PropertyInfo.Name, entityType);
                }
            }
        }
        finally
        {
            command?.Dispose();
        }
    }

    public static void BulkInsertOne<T>(this DbContext context, T entity, DbCommand dbCommand = null,
        string definingNavigationName = null, IEntityType definingEntityType = null)
    {
        // Wraps the value in a one-item list so single owned references share the collection path.
        var entities = new List<T> { entity };
        context.BulkInsert(entities, dbCommand, definingNavigationName, definingEntityType);
    }

    /// <summary>
    /// Pairs the reflection property that reads the owned value from the owner, the prepared INSERT
    /// for the owned type, and the owned foreign key property filled from the owner's row.
    /// </summary>
    struct OwnedTypeCommand
    {
        public OwnedTypeCommand(System.Reflection.PropertyInfo propertyInfo, DbCommand command, IProperty foreignKey)
        {
            PropertyInfo = propertyInfo;
            Command = command;
            ForeignKey = foreignKey;
        }

        public IProperty ForeignKey { get; }
        public DbCommand Command { get; }
        public System.Reflection.PropertyInfo PropertyInfo { get; }
    }
}
