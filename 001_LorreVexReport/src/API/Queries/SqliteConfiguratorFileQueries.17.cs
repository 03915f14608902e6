using System.Data.SQLite;

namespace LorreVex.Report.API.Queries;

public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
{
}
