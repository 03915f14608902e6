using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorreVex.Setting.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Only Up is defined, so this migration gives no way to drop the table again.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Column order here differs from the model in the designer file; SQLite keeps this
            // order, while the model only lists properties, so the two need not match.
            migrationBuilder.CreateTable(
                name: "MappingSettingSnapshots",
                columns: table => new
                {
                    ElementType = table.Column<int>(type: "INTEGER", nullable: false),
                    Property = table.Column<string>(type: "TEXT", nullable: false),
                    Column = table.Column<string>(type: "TEXT", nullable: false),
                    ColumnExpression = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnSnapshotName = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnType = table.Column<string>(type: "TEXT", nullable: false),
                    ColumnOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    ColumnBackgroundColor = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnFontColor = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnIsRequired = table.Column<bool>(type: "INTEGER", nullable: false),
                    ColumnIsDisabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ColumnIsHidden = table.Column<bool>(type: "INTEGER", nullable: false),
                    ColumnRegex = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnRequiredExpression = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnDisabledExpression = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnHiddenExpression = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnAlert = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnMaxFileCount = table.Column<int>(type: "INTEGER", nullable: true),
                    ColumnMaxFileSize = table.Column<int>(type: "INTEGER", nullable: true),
                    ColumnFileType = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnDefaultValue = table.Column<string>(type: "TEXT", nullable: true),
                    ColumnValidationExpression = table.Column<string>(type: "TEXT", nullable: true),
                    MasterId = table.Column<string>(type: "TEXT", nullable: true),
                    DraftId = table.Column<string>(type: "TEXT", nullable: true),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                    {
                        // The key spans master, draft, revision, element type and property, so one
                        // row exists per property of an element type within a given revision;
                        // writing the same property twice for that combination fails with a key
                        // violation.
                        table.PrimaryKey("PK_MappingSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
                    });
        }
    }
}
