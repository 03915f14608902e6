using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LorreVex.Report.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Creates what the Designer's model describes. The keyless summary tables take the column
        /// order of their *QueryModel classes, since CreateQueryModel inserts into them by position.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // In keyed tables the key columns come first and most other columns are alphabetical.
            // The summary tables keep their query-model order instead. Links between aggregates,
            // such as ConfiguratorFileId and OwnerComponentPairId, are plain columns with no
            // foreign key, so deleting the referenced row leaves these rows in place.
            migrationBuilder.CreateTable(
                name: "BrepAttrResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    BrepAttrType = table.Column<string>(type: "TEXT", nullable: true),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    OwnerComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    PropertyKey = table.Column<string>(type: "TEXT", nullable: true),
                    Result = table.Column<int>(type: "INTEGER", nullable: false),
                    ValueType = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BrepAttrResults", x => x.Id);
                });

            // This table is keyless, with no primary key and no constraints, so duplicate rows are
            // kept. Its columns follow its query model because rows are inserted by position.
            // Swapping Same and Diff here would silently swap the two counts.
            migrationBuilder.CreateTable(
                name: "BrepAttrTypeSummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    BrepAttrType = table.Column<string>(type: "TEXT", nullable: true),
                    Same = table.Column<int>(type: "INTEGER", nullable: false),
                    Diff = table.Column<int>(type: "INTEGER", nullable: false),
                    SourceOnly = table.Column<int>(type: "INTEGER", nullable: false),
                    TargetOnly = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // Keyless like the other summaries. The counts are per element type and category and
            // carry no component pair columns.
            migrationBuilder.CreateTable(
                name: "CategorySummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: true),
                    Category = table.Column<string>(type: "TEXT", nullable: true),
                    Same = table.Column<int>(type: "INTEGER", nullable: false),
                    Diff = table.Column<int>(type: "INTEGER", nullable: false),
                    CantCompare = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // Both component ids are nullable, so a pair can have one side only. Result is also
            // nullable, unlike the NOT NULL Result of the result and summary tables.
            migrationBuilder.CreateTable(
                name: "ComponentPairs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Result = table.Column<int>(type: "INTEGER", nullable: true),
                    SecondComponentId = table.Column<Guid>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ComponentPairs", x => x.Id);
                });

            // ComponentPairId has no foreign key to ComponentPairs.
            migrationBuilder.CreateTable(
                name: "ComponentResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ComponentResults", x => x.Id);
                });

            // BoundingBox is stored as number text, which is why Program fixes the invariant
            // culture. Type is INTEGER here but TEXT in Elements. EnfId is required here but
            // nullable in Instances.
            migrationBuilder.CreateTable(
                name: "Components",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    BoundingBox = table.Column<string>(type: "TEXT", nullable: true),
                    EnfId = table.Column<string>(type: "TEXT", nullable: false),
                    GeometryType = table.Column<string>(type: "TEXT", nullable: true),
                    ModelId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Components", x => x.Id);
                });

            // Keyless. ComponentResultId is required, while either component id may be null for a
            // one-sided pair.
            migrationBuilder.CreateTable(
                name: "ComponentSummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComponentResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Result = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // FirstModelId and SecondModelId refer to Models rows but have no foreign key.
            migrationBuilder.CreateTable(
                name: "ConfiguratorFiles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstModelId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SecondModelId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguratorFiles", x => x.Id);
                });

            // OwnerComponentPairId is required, while either element side may be missing.
            migrationBuilder.CreateTable(
                name: "ElementPairs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstElementId = table.Column<Guid>(type: "TEXT", nullable: true),
                    OwnerComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SecondElementId = table.Column<Guid>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementPairs", x => x.Id);
                });

            // Keyless, so repeated rows are kept, and PropertyKey may be null.
            migrationBuilder.CreateTable(
                name: "ElementPropertyKeys",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstElementId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondElementId = table.Column<Guid>(type: "TEXT", nullable: true),
                    PropertyKey = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                });

            // Each row's per-property outcomes live in ElementPropertyResults, which cascades from
            // here.
            migrationBuilder.CreateTable(
                name: "ElementResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ElementPairId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementResults", x => x.Id);
                });

            // Type and EnfId are NOT NULL, matching the non-nullable Element members. BoundingBox
            // and ReferencePlane are held as text.
            migrationBuilder.CreateTable(
                name: "Elements",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    BoundingBox = table.Column<string>(type: "TEXT", nullable: true),
                    EnfId = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    OwnerComponentId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ReferencePlane = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Elements", x => x.Id);
                });

            // Keyless, with nine columns in query-model order. The component and element ids may
            // be null, but Result may not.
            migrationBuilder.CreateTable(
                name: "ElementSummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ElementResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    FirstElementId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondElementId = table.Column<Guid>(type: "TEXT", nullable: true),
                    ElementType = table.Column<string>(type: "TEXT", nullable: true),
                    Result = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // IsEnabled is a bool stored as INTEGER 0 or 1.
            migrationBuilder.CreateTable(
                name: "ElementTypeSettings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    IsEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    TypeKey = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementTypeSettings", x => x.Id);
                });

            // Nothing makes Key unique within a configurator file, so repeated keys are stored as
            // given.
            migrationBuilder.CreateTable(
                name: "ExecutionProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExecutionProperties", x => x.Id);
                });

            // GeomDiffId is a 64-bit INTEGER. GeomDiffType is required here but nullable in
            // GeomDiffTypeSummaries.
            migrationBuilder.CreateTable(
                name: "GeomDiffResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    GeomDiffId = table.Column<long>(type: "INTEGER", nullable: false),
                    GeomDiffType = table.Column<string>(type: "TEXT", nullable: false),
                    OwnerComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GeomDiffResults", x => x.Id);
                });

            // Keyless. Only a Diff count is kept per type, not the Same, SourceOnly and TargetOnly
            // counts of TypeSummaries.
            migrationBuilder.CreateTable(
                name: "GeomDiffTypeSummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    GeomDiffType = table.Column<string>(type: "TEXT", nullable: true),
                    Diff = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // ElementType and PropertyKey are both required.
            migrationBuilder.CreateTable(
                name: "GroupingResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ElementType = table.Column<string>(type: "TEXT", nullable: false),
                    PropertyKey = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupingResults", x => x.Id);
                });

            // Either instance side may be null, as with component and element pairs.
            migrationBuilder.CreateTable(
                name: "InstancePairs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstInstanceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondInstanceId = table.Column<Guid>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstancePairs", x => x.Id);
                });

            // Keyless. The separate single-column indexes further down serve lookups by either
            // instance alone.
            migrationBuilder.CreateTable(
                name: "InstancePropertyKeys",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstInstanceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondInstanceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    PropertyKey = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                });

            // Property outcomes go to InstancePropertyResults and are deleted along with this row.
            migrationBuilder.CreateTable(
                name: "InstanceResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    InstancePairId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstanceResults", x => x.Id);
                });

            // ChildInstanceIds holds a list in one text column. ParentInstanceId is nullable and
            // has no foreign key, so the database checks neither link. GlobalBoundingBox and
            // GlobalInstanceMatrix are number text as well.
            migrationBuilder.CreateTable(
                name: "Instances",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    AliasIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    ChildInstanceIds = table.Column<string>(type: "TEXT", nullable: true),
                    EnfId = table.Column<string>(type: "TEXT", nullable: true),
                    GlobalBoundingBox = table.Column<string>(type: "TEXT", nullable: true),
                    GlobalInstanceMatrix = table.Column<string>(type: "TEXT", nullable: true),
                    OriginalComponentId = table.Column<Guid>(type: "TEXT", nullable: false),
                    OriginalInstanceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    ParentInstanceId = table.Column<Guid>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Instances", x => x.Id);
                });

            // Keyless, with the same shape as ComponentSummaries but over instances.
            migrationBuilder.CreateTable(
                name: "InstanceSummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    InstanceResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstInstanceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondInstanceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Result = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // ResultId has no foreign key, so the schema does not tie it to any one result table.
            // ResultType is stored beside it.
            migrationBuilder.CreateTable(
                name: "IntegratedResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ResultType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IntegratedResults", x => x.Id);
                });

            // CadId is NOT NULL, while CadSize and both version strings may be null, as in Model.
            migrationBuilder.CreateTable(
                name: "Models",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CadFile = table.Column<string>(type: "TEXT", nullable: true),
                    CadId = table.Column<long>(type: "INTEGER", nullable: false),
                    CadSize = table.Column<long>(type: "INTEGER", nullable: true),
                    CadVersion = table.Column<string>(type: "TEXT", nullable: true),
                    ExecutedCadVersion = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Models", x => x.Id);
                });

            // Created is a DateTime kept as TEXT, so SQL ordering on it compares text. Both CAD
            // ids are 64-bit.
            migrationBuilder.CreateTable(
                name: "PreviewMasters",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Comment = table.Column<string>(type: "TEXT", nullable: true),
                    FirstModelCadId = table.Column<long>(type: "INTEGER", nullable: false),
                    InitialDataId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    SecondModelCadId = table.Column<long>(type: "INTEGER", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreviewMasters", x => x.Id);
                });

            // Keyless. It holds counts per element type for one component pair, in query-model
            // order.
            migrationBuilder.CreateTable(
                name: "TypeSummaries",
                columns: table => new
                {
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComponentPairId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SecondComponentId = table.Column<Guid>(type: "TEXT", nullable: true),
                    ElementType = table.Column<string>(type: "TEXT", nullable: true),
                    Same = table.Column<int>(type: "INTEGER", nullable: false),
                    Diff = table.Column<int>(type: "INTEGER", nullable: false),
                    SourceOnly = table.Column<int>(type: "INTEGER", nullable: false),
                    TargetOnly = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // Key is required but not unique per configurator file. Order is a required INTEGER.
            migrationBuilder.CreateTable(
                name: "ValidationSettings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ValidationSettings", x => x.Id);
                });

            // This table comes after BrepAttrResults, which its foreign key names. Deleting a
            // BrepAttrResult deletes this row, and the unique index on BrepAttrResultId allows
            // only one row per result.
            migrationBuilder.CreateTable(
                name: "BrepAttrResultFirstProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    BoundingBox = table.Column<string>(type: "TEXT", nullable: true),
                    BrepAttrResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    RelatedEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    Values = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BrepAttrResultFirstProperties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_BrepAttrResultFirstProperties_BrepAttrResults_BrepAttrResultId",
                        column: x => x.BrepAttrResultId,
                        principalTable: "BrepAttrResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is the second-side twin of the First table, with the same cascade and the same
            // one-row limit.
            migrationBuilder.CreateTable(
                name: "BrepAttrResultSecondProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    BoundingBox = table.Column<string>(type: "TEXT", nullable: true),
                    BrepAttrResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    RelatedEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    Values = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BrepAttrResultSecondProperties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_BrepAttrResultSecondProperties_BrepAttrResults_BrepAttrResultId",
                        column: x => x.BrepAttrResultId,
                        principalTable: "BrepAttrResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The composite key (ElementResultId, Key) rejects a second outcome for the same key
            // under one ElementResult. UsingEnf is a bool stored as INTEGER.
            migrationBuilder.CreateTable(
                name: "ElementPropertyResults",
                columns: table => new
                {
                    ElementResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Result = table.Column<int>(type: "INTEGER", nullable: false),
                    UsingEnf = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementPropertyResults", x => new { x.ElementResultId, x.Key });
                    table.ForeignKey(
                        name: "FK_ElementPropertyResults_ElementResults_ElementResultId",
                        column: x => x.ElementResultId,
                        principalTable: "ElementResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds ElementProperty values, which have no id of their own. The key (ElementId,
            // Key) allows one value per key per element, although ElementProperty equality
            // compares all five fields. Rows are deleted when their Element is deleted.
            migrationBuilder.CreateTable(
                name: "ElementProperties",
                columns: table => new
                {
                    ElementId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Category = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayValue = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    ValueType = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElementProperties", x => new { x.ElementId, x.Key });
                    table.ForeignKey(
                        name: "FK_ElementProperties_Elements_ElementId",
                        column: x => x.ElementId,
                        principalTable: "Elements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each GeomDiffResult has at most one common row, enforced by the unique index below.
            // The row is removed together with its GeomDiffResult.
            migrationBuilder.CreateTable(
                name: "GeomDiffResultCommonProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    GeomDiffResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    PolygonInfo = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GeomDiffResultCommonProperties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GeomDiffResultCommonProperties_GeomDiffResults_GeomDiffResultId",
                        column: x => x.GeomDiffResultId,
                        principalTable: "GeomDiffResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The distance columns are TEXT, so SQL cannot compare them as numbers. Deleting the
            // GeomDiffResult deletes this row.
            migrationBuilder.CreateTable(
                name: "GeomDiffResultFirstProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DistancesToRelatedEnfId = table.Column<string>(type: "TEXT", nullable: true),
                    Feature = table.Column<string>(type: "TEXT", nullable: true),
                    FeatureNames = table.Column<string>(type: "TEXT", nullable: true),
                    GeomDiffResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    LocalMMBox = table.Column<string>(type: "TEXT", nullable: true),
                    MaxDist = table.Column<string>(type: "TEXT", nullable: true),
                    MaxDistCod = table.Column<string>(type: "TEXT", nullable: true),
                    MaxDistCodForDisplay = table.Column<string>(type: "TEXT", nullable: true),
                    MinDist = table.Column<string>(type: "TEXT", nullable: true),
                    NeighborEdgeEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    NeighborFaceEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedCadIds = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    RelevantVolumeEnfIds = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GeomDiffResultFirstProperties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GeomDiffResultFirstProperties_GeomDiffResults_GeomDiffResultId",
                        column: x => x.GeomDiffResultId,
                        principalTable: "GeomDiffResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same columns as the First table, holding the second side. There is one row per
            // GeomDiffResult.
            migrationBuilder.CreateTable(
                name: "GeomDiffResultSecondProperties",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DistancesToRelatedEnfId = table.Column<string>(type: "TEXT", nullable: true),
                    Feature = table.Column<string>(type: "TEXT", nullable: true),
                    FeatureNames = table.Column<string>(type: "TEXT", nullable: true),
                    GeomDiffResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    LocalMMBox = table.Column<string>(type: "TEXT", nullable: true),
                    MaxDist = table.Column<string>(type: "TEXT", nullable: true),
                    MaxDistCod = table.Column<string>(type: "TEXT", nullable: true),
                    MaxDistCodForDisplay = table.Column<string>(type: "TEXT", nullable: true),
                    MinDist = table.Column<string>(type: "TEXT", nullable: true),
                    NeighborEdgeEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    NeighborFaceEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedCadIds = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedEnfIds = table.Column<string>(type: "TEXT", nullable: true),
                    RelevantVolumeEnfIds = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GeomDiffResultSecondProperties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GeomDiffResultSecondProperties_GeomDiffResults_GeomDiffResultId",
                        column: x => x.GeomDiffResultId,
                        principalTable: "GeomDiffResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The key spans all three columns, so one grouping can list a (FirstId, SecondId) pair
            // only once. Unlike the other pair tables, both ids are required here.
            migrationBuilder.CreateTable(
                name: "GroupingResultCandidatePairs",
                columns: table => new
                {
                    GroupingResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SecondId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupingResultCandidatePairs", x => new { x.GroupingResultId, x.FirstId, x.SecondId });
                    table.ForeignKey(
                        name: "FK_GroupingResultCandidatePairs_GroupingResults_GroupingResultId",
                        column: x => x.GroupingResultId,
                        principalTable: "GroupingResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One outcome per key per InstanceResult. There is no UsingEnf column here, unlike
            // ElementPropertyResults.
            migrationBuilder.CreateTable(
                name: "InstancePropertyResults",
                columns: table => new
                {
                    InstanceResultId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Result = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstancePropertyResults", x => new { x.InstanceResultId, x.Key });
                    table.ForeignKey(
                        name: "FK_InstancePropertyResults_InstanceResults_InstanceResultId",
                        column: x => x.InstanceResultId,
                        principalTable: "InstanceResults",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One value per key per instance. There is no Category column here, unlike
            // ElementProperties.
            migrationBuilder.CreateTable(
                name: "InstanceProperties",
                columns: table => new
                {
                    InstanceId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    DisplayValue = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    ValueType = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstanceProperties", x => new { x.InstanceId, x.Key });
                    table.ForeignKey(
                        name: "FK_InstanceProperties_Instances_InstanceId",
                        column: x => x.InstanceId,
                        principalTable: "Instances",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Deleting a PreviewMaster deletes its Previews. ConfiguratorFileId and the draft and
            // configuration ids have no foreign key.
            migrationBuilder.CreateTable(
                name: "Previews",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguratorFileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    CustomizeUtilityDraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    CustomizeUtilityRevision = table.Column<int>(type: "INTEGER", nullable: false),
                    ExtractionForFirstModelDraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ExtractionForFirstModelRevision = table.Column<int>(type: "INTEGER", nullable: false),
                    ExtractionForSecondModelDraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ExtractionForSecondModelRevision = table.Column<int>(type: "INTEGER", nullable: false),
                    PreviewMasterId = table.Column<Guid>(type: "TEXT", nullable: false),
                    SettingConfigurationId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ValidationDraftId = table.Column<Guid>(type: "TEXT", nullable: false),
                    ValidationRevision = table.Column<int>(type: "INTEGER", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Previews", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Previews_PreviewMasters_PreviewMasterId",
                        column: x => x.PreviewMasterId,
                        principalTable: "PreviewMasters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unique, so there is at most one First row per BrepAttrResult and the link is
            // one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_BrepAttrResultFirstProperties_BrepAttrResultId",
                table: "BrepAttrResultFirstProperties",
                column: "BrepAttrResultId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_BrepAttrResultSecondProperties_BrepAttrResultId",
                table: "BrepAttrResultSecondProperties",
                column: "BrepAttrResultId",
                unique: true);

            // Not unique. It serves lookups by configurator file and component pair, where several
            // attribute-type rows may share the same values.
            migrationBuilder.CreateIndex(
                name: "IX_BrepAttrTypeSummaries_ConfiguratorFileId_FirstComponentId_SecondComponentId",
                table: "BrepAttrTypeSummaries",
                columns: new[] { "ConfiguratorFileId", "FirstComponentId", "SecondComponentId" });

            // Not unique. Rows with a null ElementType or Category are still indexed, and
            // duplicates are not rejected.
            migrationBuilder.CreateIndex(
                name: "IX_CategorySummaries_ConfiguratorFileId_ElementType_Category",
                table: "CategorySummaries",
                columns: new[] { "ConfiguratorFileId", "ElementType", "Category" });

            migrationBuilder.CreateIndex(
                name: "IX_ComponentPairs_ConfiguratorFileId",
                table: "ComponentPairs",
                column: "ConfiguratorFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ComponentResults_ConfiguratorFileId",
                table: "ComponentResults",
                column: "ConfiguratorFileId");

            migrationBuilder.CreateIndex(
                name: "IX_Components_ModelId",
                table: "Components",
                column: "ModelId");

            migrationBuilder.CreateIndex(
                name: "IX_ComponentSummaries_ConfiguratorFileId",
                table: "ComponentSummaries",
                column: "ConfiguratorFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementPairs_OwnerComponentPairId",
                table: "ElementPairs",
                column: "OwnerComponentPairId");

            // This composite index leads with ConfiguratorFileId, so it cannot serve a lookup by
            // one element id alone. The next two indexes cover that case.
            migrationBuilder.CreateIndex(
                name: "IX_ElementPropertyKeys_ConfiguratorFileId_FirstElementId_SecondElementId",
                table: "ElementPropertyKeys",
                columns: new[] { "ConfiguratorFileId", "FirstElementId", "SecondElementId" });

            migrationBuilder.CreateIndex(
                name: "IX_ElementPropertyKeys_FirstElementId",
                table: "ElementPropertyKeys",
                column: "FirstElementId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementPropertyKeys_SecondElementId",
                table: "ElementPropertyKeys",
                column: "SecondElementId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementResults_ElementPairId",
                table: "ElementResults",
                column: "ElementPairId");

            // Elements are found by owner component, but no foreign key backs the column.
            migrationBuilder.CreateIndex(
                name: "IX_Elements_OwnerComponentId",
                table: "Elements",
                column: "OwnerComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_ElementSummaries_ConfiguratorFileId_FirstComponentId_SecondComponentId",
                table: "ElementSummaries",
                columns: new[] { "ConfiguratorFileId", "FirstComponentId", "SecondComponentId" });

            migrationBuilder.CreateIndex(
                name: "IX_ElementTypeSettings_ConfiguratorFileId",
                table: "ElementTypeSettings",
                column: "ConfiguratorFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ExecutionProperties_ConfiguratorFileId",
                table: "ExecutionProperties",
                column: "ConfiguratorFileId");

            // Unique, so each GeomDiffResult has at most one common row.
            migrationBuilder.CreateIndex(
                name: "IX_GeomDiffResultCommonProperties_GeomDiffResultId",
                table: "GeomDiffResultCommonProperties",
                column: "GeomDiffResultId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GeomDiffResultFirstProperties_GeomDiffResultId",
                table: "GeomDiffResultFirstProperties",
                column: "GeomDiffResultId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GeomDiffResults_OwnerComponentPairId",
                table: "GeomDiffResults",
                column: "OwnerComponentPairId");

            migrationBuilder.CreateIndex(
                name: "IX_GeomDiffResultSecondProperties_GeomDiffResultId",
                table: "GeomDiffResultSecondProperties",
                column: "GeomDiffResultId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GeomDiffTypeSummaries_ConfiguratorFileId_FirstComponentId_SecondComponentId",
                table: "GeomDiffTypeSummaries",
                columns: new[] { "ConfiguratorFileId", "FirstComponentId", "SecondComponentId" });

            migrationBuilder.CreateIndex(
                name: "IX_GroupingResults_ConfiguratorFileId",
                table: "GroupingResults",
                column: "ConfiguratorFileId");

            migrationBuilder.CreateIndex(
                name: "IX_InstancePairs_ConfiguratorFileId",
                table: "InstancePairs",
                column: "ConfiguratorFileId");

            // As with the element property keys, this index needs ConfiguratorFileId first, and
            // the next two indexes cover single-side lookups.
            migrationBuilder.CreateIndex(
                name: "IX_InstancePropertyKeys_ConfiguratorFileId_FirstInstanceId_SecondInstanceId",
                table: "InstancePropertyKeys",
                columns: new[] { "ConfiguratorFileId", "FirstInstanceId", "SecondInstanceId" });

            migrationBuilder.CreateIndex(
                name: "IX_InstancePropertyKeys_FirstInstanceId",
                table: "InstancePropertyKeys",
                column: "FirstInstanceId");

            migrationBuilder.CreateIndex(
                name: "IX_InstancePropertyKeys_SecondInstanceId",
                table: "InstancePropertyKeys",
                column: "SecondInstanceId");

            // Instances are looked up by their original component; ParentInstanceId has no index.
            migrationBuilder.CreateIndex(
                name: "IX_Instances_OriginalComponentId",
                table: "Instances",
                column: "OriginalComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_InstanceSummaries_ConfiguratorFileId",
                table: "InstanceSummaries",
                column: "ConfiguratorFileId");

            migrationBuilder.CreateIndex(
                name: "IX_IntegratedResults_ConfiguratorFileId",
                table: "IntegratedResults",
                column: "ConfiguratorFileId");

            // Not unique, so one PreviewMaster may have many Previews.
            migrationBuilder.CreateIndex(
                name: "IX_Previews_PreviewMasterId",
                table: "Previews",
                column: "PreviewMasterId");

            migrationBuilder.CreateIndex(
                name: "IX_TypeSummaries_ConfiguratorFileId_FirstComponentId_SecondComponentId",
                table: "TypeSummaries",
                columns: new[] { "ConfiguratorFileId", "FirstComponentId", "SecondComponentId" });

            migrationBuilder.CreateIndex(
                name: "IX_ValidationSettings_ConfiguratorFileId",
                table: "ValidationSettings",
                column: "ConfiguratorFileId");
        }
    }
}
