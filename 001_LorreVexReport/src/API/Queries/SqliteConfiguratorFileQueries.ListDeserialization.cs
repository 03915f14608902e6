/*
 * Adds private helpers to the SQLite configurator queries that turn a stored serialized string
 * into a string or double list.
 */
using System.Collections.Generic;
using LorreVex.Share.Utils;

namespace LorreVex.Report.API.Queries;

public partial class SqliteConfiguratorFileQueries: IConfiguratorFileQueries
{
    private static List<string> deserializeToStringList(string? value)
    {
        // How null or malformed input is handled is left to SerializeFuncs.
        return SerializeFuncs.StringArrayFrom(value);
    }

    private static List<double> deserializeToDoubleList(string? value)
    {
        return SerializeFuncs.DoubleArrayFrom(value);
    }
}
