/*
 * Builds the initial schema in one Up step: twenty-seven tables, eight foreign keys and nine
 * non-unique indexes. Tables that reference no other table are created first. Each table with a
 * foreign key comes after the table it points to, so the principal table already exists when the
 * constraint names it. Every foreign key cascades on delete. The indexes are added last, after all
 * tables exist. Guid and DateTime values are given TEXT columns and bool values INTEGER columns,
 * and every column's type is spelled out rather than left to the provider.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorreVex.Setting.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The primary key spans four columns, so one row exists per MasterId, DraftId,
            // Revision and UniqueKey combination. A second insert with the same four values fails
            // with a key violation instead of replacing the Snapshot text.
            migrationBuilder.CreateTable(
                name: "CategoryComparisonFilterSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    UniqueKey = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // MasterId leads the key, so lookups that filter on MasterId alone, or on
                    // MasterId plus DraftId, can use the primary key's ordering. A filter on
                    // DraftId or UniqueKey alone cannot use it.
                    table.PrimaryKey("PK_CategoryComparisonFilterSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.UniqueKey });
                });

            // This snapshot table carries both ElementType and Property, and both are part of the
            // key. Each Revision can therefore hold one Snapshot per element type and property
            // pair. For example, two properties under the same element type in the same revision
            // give two rows.
            migrationBuilder.CreateTable(
                name: "ComparingSettingSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    Property = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Five key columns make ElementType and Property required and non-null. An
                    // element-level entry without a property cannot be stored here. It would need
                    // a non-null Property value to satisfy the key.
                    table.PrimaryKey("PK_ComparingSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
                });

            // No foreign key ties DraftId to Drafts or to CustomizeUtilityVersions, and no index
            // covers it. A query by DraftId here scans the table, and the database accepts any
            // Guid in that column.
            migrationBuilder.CreateTable(
                name: "CustomizeUtilities",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FileBody = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The single-column Guid key means every row needs its own Id. Several rows
                    // may still share a DraftId, because nothing constrains that column.
                    table.PrimaryKey("PK_CustomizeUtilities", x => x.Id);
                });

            // The table holds only an Id. It exists so that CustomizeUtilityVersions, created
            // further down, has a principal row to reference and cascade from.
            migrationBuilder.CreateTable(
                name: "CustomizeUtilityMasters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomizeUtilityMasters", x => x.Id);
                });

            // Drafts stores BaseVersion, Revision, EventSequence and CurrentSequence as required
            // integers and State as a nullable integer. A row can be saved with no State at all,
            // while every counter column must have a value.
            migrationBuilder.CreateTable(
                name: "Drafts",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    BaseVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    EventSequence = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrentSequence = table.Column<int>(type: "INTEGER", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique here. The database does not stop several drafts from
                    // sharing one MasterId, and no index exists on MasterId.
                    table.PrimaryKey("PK_Drafts", x => x.Id);
                });

            // ElementType is part of the key without a Property column. Each revision of a draft
            // holds at most one extraction snapshot per element type.
            migrationBuilder.CreateTable(
                name: "ElementExtractionSettingSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // As with the other snapshot tables, MasterId, DraftId and Revision lead the
                    // key. A row for a new revision is a new key, so earlier revisions' rows stay
                    // in place unless deleted explicitly.
                    table.PrimaryKey("PK_ElementExtractionSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType });
                });

            // Key is required but has no unique constraint. Two element type rows with the same
            // Key are accepted as long as their Ids differ.
            migrationBuilder.CreateTable(
                name: "ElementTypes",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    ResourceId = table.Column<string>(type: "TEXT", nullable: true),
                    Supported = table.Column<string>(type: "TEXT", nullable: true),
                    JamaEqv = table.Column<string>(type: "TEXT", nullable: true),
                    Index = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Properties references this table through ElementTypeId with cascade delete.
                    // Removing an element type row also removes every property row that points to
                    // it.
                    table.PrimaryKey("PK_ElementTypes", x => x.Id);
                });

            // This table has the same shape and four-column key as
            // ElementExtractionSettingSnapshots. The two tables differ only in name, so rows for
            // the same master, draft, revision and element type can exist in both at once.
            migrationBuilder.CreateTable(
                name: "ElementTypeSettingSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementTypeSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType });
                });

            // Event rows are identified by DraftId and Sequence, not by a Guid. ElementType,
            // Property, UniqueKey and Data are nullable, so an event may carry any subset of them,
            // while Category and Type are required integers.
            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Sequence = table.Column<int>(type: "INTEGER", nullable: false),
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Category = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: true),
                    Property = table.Column<string>(type: "TEXT", nullable: true),
                    UniqueKey = table.Column<string>(type: "TEXT", nullable: true),
                    Data = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Sequence must be unique within one draft but may repeat across drafts. For
                    // example, drafts A and B can each have an event with Sequence 1, but a second
                    // Sequence 1 for draft A fails. DraftId leads the key, so reading one draft's
                    // events in Sequence order follows the key.
                    table.PrimaryKey("PK_Events", x => new { x.DraftId, x.Sequence });
                });

            // Every descriptive column here is nullable, so a master row can be created with only
            // its Id. ExtractionSettingVersions rows hang off this table and are deleted with it.
            migrationBuilder.CreateTable(
                name: "ExtractionSettingMasters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    AsfalisVersion = table.Column<string>(type: "TEXT", nullable: true),
                    CadId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Comment = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExtractionSettingMasters", x => x.Id);
                });

            // The key has the same five columns as ComparingSettingSnapshots: master, draft,
            // revision, element type and property. At most one grouping snapshot exists per
            // property per revision.
            migrationBuilder.CreateTable(
                name: "GroupingSettingSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    Property = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupingSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
                });

            // FunctionName is the only required text column. DisplayName, Description and
            // UserDefinedFunctionBody may be null even when IsUserDefined is true, since the
            // schema does not link those columns. The three flags are bool values stored as
            // INTEGER.
            migrationBuilder.CreateTable(
                name: "Logics",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Category = table.Column<int>(type: "INTEGER", nullable: false),
                    TargetType = table.Column<int>(type: "INTEGER", nullable: true),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsInternal = table.Column<bool>(type: "INTEGER", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: true),
                    FunctionName = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsUserDefined = table.Column<bool>(type: "INTEGER", nullable: false),
                    UserDefinedFunctionBody = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // LogicParameters cascades from this key. Deleting a logic deletes all of its
                    // parameter rows in the same statement.
                    table.PrimaryKey("PK_Logics", x => x.Id);
                });

            // Mapping snapshots use the same five-column key layout as the grouping and comparing
            // snapshot tables. Code that copies rows between them can reuse one key shape.
            migrationBuilder.CreateTable(
                name: "MappingSettingSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    Property = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MappingSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
                });

            // The table holds only an Id and acts as the principal for ParameterFileVersions. Its
            // cascade removes those version rows when a master row is deleted.
            migrationBuilder.CreateTable(
                name: "ParameterFileMasters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParameterFileMasters", x => x.Id);
                });

            // Section, Key and Value are all nullable, and Order is a required integer. Rows for
            // one draft are found through IX_ParameterFiles_DraftId, which is created below.
            // DraftId has no foreign key, so the database does not check the draft exists.
            migrationBuilder.CreateTable(
                name: "ParameterFiles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Section = table.Column<string>(type: "TEXT", nullable: true),
                    Key = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Order = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Nothing makes Section and Key unique per draft. Two rows with the same
                    // DraftId, Section and Key are both kept, and only Order or Id tells them
                    // apart.
                    table.PrimaryKey("PK_ParameterFiles", x => x.Id);
                });

            // Property extraction snapshots are keyed like the other property-level snapshot
            // tables. An element type and property pair appears once per master, draft and
            // revision.
            migrationBuilder.CreateTable(
                name: "PropertyExtractionSettingSnapshots",
                columns: table => new
                {
                    MasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    Property = table.Column<string>(type: "TEXT", nullable: false),
                    Snapshot = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PropertyExtractionSettingSnapshots", x => new { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
                });

            // The four Guid columns that point at other logics are required, but none has a
            // foreign key. The database accepts any Guid there, and deleting a row in Logics does
            // not touch these rows.
            migrationBuilder.CreateTable(
                name: "SimpleGroupingLogics",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    TargetType = table.Column<int>(type: "INTEGER", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    GroupingLogicId = table.Column<Guid>(type: "TEXT", nullable: false),
                    GroupingComparingLogicId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SortLogicIdForFirstModel = table.Column<Guid>(type: "TEXT", nullable: false),
                    SortLogicIdForSecondModel = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // SimpleGroupingLogicParameters cascades from this key. Through it,
                    // SimpleGroupingLogicParameterTargets cascades as well, so one delete here can
                    // remove rows two tables away.
                    table.PrimaryKey("PK_SimpleGroupingLogics", x => x.Id);
                });

            // Three setting Ids are required and two are nullable. A configuration can omit a
            // customize utility and a parameter file but must name a validation setting and both
            // extraction settings. None of these Ids has a foreign key, so their targets are not
            // checked.
            migrationBuilder.CreateTable(
                name: "ValidationConfigurations",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Comment = table.Column<string>(type: "TEXT", nullable: true),
                    FirstModelCadId = table.Column<string>(type: "TEXT", nullable: true),
                    SecondModelCadId = table.Column<string>(type: "TEXT", nullable: true),
                    ValidationSettingId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstModelExtractionSettingId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SecondModelExtractionSettingId = table.Column<Guid>(type: "TEXT", nullable: false),
                    CustomizeUtilityId = table.Column<Guid>(type: "TEXT", nullable: true),
                    ParameterFileId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Created is a DateTime stored in a TEXT column. Ordering or comparing by it
                    // in SQL works on the stored text, not on a native date type.
                    table.PrimaryKey("PK_ValidationConfigurations", x => x.Id);
                });

            // This table mirrors ExtractionSettingMasters with an added second CadId column. All
            // descriptive fields are nullable, and ValidationSettingVersions depends on it.
            migrationBuilder.CreateTable(
                name: "ValidationSettingMasters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    AsfalisVersion = table.Column<string>(type: "TEXT", nullable: true),
                    FirstModelCadId = table.Column<string>(type: "TEXT", nullable: true),
                    SecondModelCadId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Comment = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ValidationSettingMasters", x => x.Id);
                });

            // Each version row stores Version and Revision separately from its own Id. No unique
            // constraint covers MasterId plus Version, so duplicate version numbers under one
            // master are accepted.
            migrationBuilder.CreateTable(
                name: "CustomizeUtilityVersions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Version = table.Column<int>(type: "INTEGER", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    CustomizeUtilityMasterId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomizeUtilityVersions", x => x.Id);
                    // Cascade delete means removing a CustomizeUtilityMasters row removes all of
                    // its version rows. Inserting a version whose master Id does not exist is
                    // rejected by this constraint.
                    table.ForeignKey(
                        name: "FK_CustomizeUtilityVersions_CustomizeUtilityMasters_CustomizeUtilityMasterId",
                        column: x => x.CustomizeUtilityMasterId,
                        principalTable: "CustomizeUtilityMasters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Key and ValueType are required, and Index is a required integer. Every property row
            // must name an ElementTypeId, so a property cannot exist without an element type.
            migrationBuilder.CreateTable(
                name: "Properties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    ValueType = table.Column<int>(type: "INTEGER", nullable: false),
                    Category = table.Column<string>(type: "TEXT", nullable: true),
                    ResourceId = table.Column<string>(type: "TEXT", nullable: true),
                    Supported = table.Column<string>(type: "TEXT", nullable: true),
                    JamaEqv = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Index = table.Column<int>(type: "INTEGER", nullable: false),
                    ElementTypeId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Properties", x => x.Id);
                    // This constraint is why ElementTypes is created before Properties.
                    // IX_Properties_ElementTypeId, added later, lets both lookups by element type
                    // and the cascade delete find child rows without a full scan.
                    table.ForeignKey(
                        name: "FK_Properties_ElementTypes_ElementTypeId",
                        column: x => x.ElementTypeId,
                        principalTable: "ElementTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unlike the other version tables, DraftId follows Version and Revision in column
            // order. The constraints are the same: an Id key and a required master reference with
            // cascade delete.
            migrationBuilder.CreateTable(
                name: "ExtractionSettingVersions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Version = table.Column<int>(type: "INTEGER", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ExtractionSettingMasterId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExtractionSettingVersions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ExtractionSettingVersions_ExtractionSettingMasters_ExtractionSettingMasterId",
                        column: x => x.ExtractionSettingMasterId,
                        principalTable: "ExtractionSettingMasters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ParameterType, ValueType, Order and UserEditable are required. DisplayName,
            // ParameterName and DefaultValue may be null, so a parameter row can exist without a
            // name.
            migrationBuilder.CreateTable(
                name: "LogicParameters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: true),
                    ParameterName = table.Column<string>(type: "TEXT", nullable: true),
                    ParameterType = table.Column<int>(type: "INTEGER", nullable: false),
                    ValueType = table.Column<int>(type: "INTEGER", nullable: false),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    UserEditable = table.Column<bool>(type: "INTEGER", nullable: false),
                    DefaultValue = table.Column<string>(type: "TEXT", nullable: true),
                    LogicId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LogicParameters", x => x.Id);
                    // Each parameter belongs to exactly one logic through LogicId.
                    // IX_LogicParameters_LogicId, created below, serves both reads of a logic's
                    // parameters and the cascade on delete.
                    table.ForeignKey(
                        name: "FK_LogicParameters_Logics_LogicId",
                        column: x => x.LogicId,
                        principalTable: "Logics",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This version table repeats the layout of CustomizeUtilityVersions, pointing at
            // ParameterFileMasters instead.
            migrationBuilder.CreateTable(
                name: "ParameterFileVersions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Version = table.Column<int>(type: "INTEGER", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ParameterFileMasterId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParameterFileVersions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParameterFileVersions_ParameterFileMasters_ParameterFileMasterId",
                        column: x => x.ParameterFileMasterId,
                        principalTable: "ParameterFileMasters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Here DisplayName and DefaultValue are required, unlike the nullable columns of the
            // same names in LogicParameters. Inserting a row without either value fails.
            migrationBuilder.CreateTable(
                name: "SimpleGroupingLogicParameters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: false),
                    ValueType = table.Column<int>(type: "INTEGER", nullable: false),
                    DefaultValue = table.Column<string>(type: "TEXT", nullable: false),
                    DisplayOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    SimpleGroupingLogicId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SimpleGroupingLogicParameters", x => x.Id);
                    // This foreign key is the middle link of a two-step cascade. Deleting a
                    // SimpleGroupingLogics row deletes its parameters, and each parameter delete
                    // in turn removes its target rows.
                    table.ForeignKey(
                        name: "FK_SimpleGroupingLogicParameters_SimpleGroupingLogics_SimpleGroupingLogicId",
                        column: x => x.SimpleGroupingLogicId,
                        principalTable: "SimpleGroupingLogics",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Validation setting versions follow the same pattern as the other version tables and
            // cascade from ValidationSettingMasters.
            migrationBuilder.CreateTable(
                name: "ValidationSettingVersions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Version = table.Column<int>(type: "INTEGER", nullable: false),
                    Revision = table.Column<int>(type: "INTEGER", nullable: false),
                    ValidationSettingMasterId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ValidationSettingVersions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ValidationSettingVersions_ValidationSettingMasters_ValidationSettingMasterId",
                        column: x => x.ValidationSettingMasterId,
                        principalTable: "ValidationSettingMasters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The table has no Id column of its own. A row is identified entirely by its
            // parameter, TargetLogic and ParameterName, so the same target pair cannot be listed
            // twice for one parameter.
            migrationBuilder.CreateTable(
                name: "SimpleGroupingLogicParameterTargets",
                columns: table => new
                {
                    TargetLogic = table.Column<int>(type: "INTEGER", nullable: false),
                    ParameterName = table.Column<string>(type: "TEXT", nullable: false),
                    SimpleGroupingLogicParameterId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // SimpleGroupingLogicParameterId is the first key column, so the primary key
                    // already serves lookups by that parameter. That is why the index list below
                    // has no separate index on this foreign key column.
                    table.PrimaryKey("PK_SimpleGroupingLogicParameterTargets", x => new { x.SimpleGroupingLogicParameterId, x.TargetLogic, x.ParameterName });
                    // This table is created last because it references
                    // SimpleGroupingLogicParameters, which itself references SimpleGroupingLogics.
                    // Both must already exist.
                    table.ForeignKey(
                        name: "FK_SimpleGroupingLogicParameterTargets_SimpleGroupingLogicParameters_SimpleGroupingLogicParameterId",
                        column: x => x.SimpleGroupingLogicParameterId,
                        principalTable: "SimpleGroupingLogicParameters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each version-table index covers the foreign key column only. It speeds listing a
            // master's versions and the cascade delete, and it allows duplicates.
            migrationBuilder.CreateIndex(
                name: "IX_CustomizeUtilityVersions_CustomizeUtilityMasterId",
                table: "CustomizeUtilityVersions",
                column: "CustomizeUtilityMasterId");

            migrationBuilder.CreateIndex(
                name: "IX_ExtractionSettingVersions_ExtractionSettingMasterId",
                table: "ExtractionSettingVersions",
                column: "ExtractionSettingMasterId");

            migrationBuilder.CreateIndex(
                name: "IX_LogicParameters_LogicId",
                table: "LogicParameters",
                column: "LogicId");

            // The composite index puts Category first. It serves filters on Category alone or on
            // Category together with TargetType, but not on TargetType alone. Null TargetType
            // values are still indexed.
            migrationBuilder.CreateIndex(
                name: "IX_Logics_Category_TargetType",
                table: "Logics",
                columns: new[] { "Category", "TargetType" });

            // This is the only index on a column with no foreign key. It supports fetching all
            // parameter-file rows for one DraftId, which otherwise would scan ParameterFiles.
            migrationBuilder.CreateIndex(
                name: "IX_ParameterFiles_DraftId",
                table: "ParameterFiles",
                column: "DraftId");

            migrationBuilder.CreateIndex(
                name: "IX_ParameterFileVersions_ParameterFileMasterId",
                table: "ParameterFileVersions",
                column: "ParameterFileMasterId");

            // Properties are usually read per element type. This index and the cascade from
            // ElementTypes both rely on finding rows by ElementTypeId.
            migrationBuilder.CreateIndex(
                name: "IX_Properties_ElementTypeId",
                table: "Properties",
                column: "ElementTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_SimpleGroupingLogicParameters_SimpleGroupingLogicId",
                table: "SimpleGroupingLogicParameters",
                column: "SimpleGroupingLogicId");

            // This is the last of the nine indexes and matches the last version table's foreign
            // key. The Up step finishes with every table and constraint in place.
            migrationBuilder.CreateIndex(
                name: "IX_ValidationSettingVersions_ValidationSettingMasterId",
                table: "ValidationSettingVersions",
                column: "ValidationSettingMasterId");
        }
    }
}
