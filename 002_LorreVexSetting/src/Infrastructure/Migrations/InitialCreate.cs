/*
 * Rolls back the setting store's schema. Down drops twenty-seven tables by name through EF Core's
 * MigrationBuilder, in a fixed order, so undoing this migration leaves none of them behind. Tables
 * with the longer, more specific names go first, and the masters, element types and grouping
 * logics go later.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorreVex.Setting.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The first nineteen drops run in alphabetical order. Each pairs with a table dropped
            // later, such as the Versions tables here and the Masters tables further down.
            migrationBuilder.DropTable(
                "CategoryComparisonFilterSnapshots");

            migrationBuilder.DropTable(
                "ComparingSettingSnapshots");

            migrationBuilder.DropTable(
                "CustomizeUtilities");

            migrationBuilder.DropTable(
                "CustomizeUtilityVersions");

            migrationBuilder.DropTable(
                "Drafts");

            migrationBuilder.DropTable(
                "ElementExtractionSettingSnapshots");

            migrationBuilder.DropTable(
                "ElementTypeSettingSnapshots");

            migrationBuilder.DropTable(
                "Events");

            migrationBuilder.DropTable(
                "ExtractionSettingVersions");

            migrationBuilder.DropTable(
                "GroupingSettingSnapshots");

            migrationBuilder.DropTable(
                "LogicParameters");

            migrationBuilder.DropTable(
                "MappingSettingSnapshots");

            migrationBuilder.DropTable(
                "ParameterFiles");

            migrationBuilder.DropTable(
                "ParameterFileVersions");

            migrationBuilder.DropTable(
                "Properties");

            migrationBuilder.DropTable(
                "PropertyExtractionSettingSnapshots");

            migrationBuilder.DropTable(
                "SimpleGroupingLogicParameterTargets");

            migrationBuilder.DropTable(
                "ValidationConfigurations");

            migrationBuilder.DropTable(
                "ValidationSettingVersions");

            // From here on come the tables the earlier names extend. For example,
            // CustomizeUtilityVersions goes before CustomizeUtilityMasters. If a versions table
            // holds a foreign key to its master, dropping the master first would make the database
            // refuse.
            migrationBuilder.DropTable(
                "CustomizeUtilityMasters");

            migrationBuilder.DropTable(
                "ExtractionSettingMasters");

            migrationBuilder.DropTable(
                "Logics");

            migrationBuilder.DropTable(
                "ParameterFileMasters");

            migrationBuilder.DropTable(
                "ElementTypes");

            migrationBuilder.DropTable(
                "SimpleGroupingLogicParameters");

            migrationBuilder.DropTable(
                "ValidationSettingMasters");

            // This is the end of a three-step chain: SimpleGroupingLogicParameterTargets, then
            // SimpleGroupingLogicParameters, then SimpleGroupingLogics. Each table is dropped only
            // after the one whose name extends it.
            migrationBuilder.DropTable(
                "SimpleGroupingLogics");
        }
    }
}
