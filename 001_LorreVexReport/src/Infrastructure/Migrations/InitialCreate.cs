/*
 * Drops every table named below so that rolling the database back through this migration removes
 * the report schema. The Entity Framework Core migration runner calls Down when reverting, and
 * each DropTable call becomes one schema operation, run in the order written.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorreVex.Report.Infrastructure.Migrations
{
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// No rows are copied out before dropping, so reverting this migration discards all data
        /// stored in these tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // From here through ValidationSettings, the tables are listed alphabetically, ignoring
            // case, and are all dropped before the final group.
            migrationBuilder.DropTable(
                name: "BrepAttrResultFirstProperties");

            migrationBuilder.DropTable(
                name: "BrepAttrResultSecondProperties");

            migrationBuilder.DropTable(
                name: "BrepAttrTypeSummaries");

            migrationBuilder.DropTable(
                name: "CategorySummaries");

            migrationBuilder.DropTable(
                name: "ComponentPairs");

            migrationBuilder.DropTable(
                name: "ComponentResults");

            migrationBuilder.DropTable(
                name: "Components");

            migrationBuilder.DropTable(
                name: "ComponentSummaries");

            migrationBuilder.DropTable(
                name: "ConfiguratorFiles");

            migrationBuilder.DropTable(
                name: "ElementPairs");

            migrationBuilder.DropTable(
                name: "ElementProperties");

            migrationBuilder.DropTable(
                name: "ElementPropertyKeys");

            migrationBuilder.DropTable(
                name: "ElementPropertyResults");

            migrationBuilder.DropTable(
                name: "ElementSummaries");

            migrationBuilder.DropTable(
                name: "ElementTypeSettings");

            migrationBuilder.DropTable(
                name: "ExecutionProperties");

            migrationBuilder.DropTable(
                name: "GeomDiffResultCommonProperties");

            migrationBuilder.DropTable(
                name: "GeomDiffResultFirstProperties");

            migrationBuilder.DropTable(
                name: "GeomDiffResultSecondProperties");

            migrationBuilder.DropTable(
                name: "GeomDiffTypeSummaries");

            migrationBuilder.DropTable(
                name: "GroupingResultCandidatePairs");

            migrationBuilder.DropTable(
                name: "InstancePairs");

            migrationBuilder.DropTable(
                name: "InstanceProperties");

            migrationBuilder.DropTable(
                name: "InstancePropertyKeys");

            migrationBuilder.DropTable(
                name: "InstancePropertyResults");

            migrationBuilder.DropTable(
                name: "InstanceSummaries");

            migrationBuilder.DropTable(
                name: "IntegratedResults");

            migrationBuilder.DropTable(
                name: "Models");

            migrationBuilder.DropTable(
                name: "Previews");

            migrationBuilder.DropTable(
                name: "TypeSummaries");

            migrationBuilder.DropTable(
                name: "ValidationSettings");

            // The remaining tables are dropped after the alphabetical run. A database refuses to
            // drop a table while a foreign key in another table still points at it, so any table
            // referenced elsewhere has to come after every table that references it.
            migrationBuilder.DropTable(
                name: "BrepAttrResults");

            migrationBuilder.DropTable(
                name: "Elements");

            migrationBuilder.DropTable(
                name: "ElementResults");

            migrationBuilder.DropTable(
                name: "GeomDiffResults");

            migrationBuilder.DropTable(
                name: "GroupingResults");

            migrationBuilder.DropTable(
                name: "Instances");

            migrationBuilder.DropTable(
                name: "InstanceResults");

            // PreviewMasters is the last drop. Moving any drop above one whose table still refers
            // to it would make the rollback fail partway through.
            migrationBuilder.DropTable(
                name: "PreviewMasters");
        }
    }
}
