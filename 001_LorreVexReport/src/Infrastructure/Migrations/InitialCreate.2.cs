using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorreVex.Report.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
    }
}
