/*
 * Records, for Entity Framework Core migrations, the full database model of the report context:
 * every entity type, its columns and store types, keys, indexes, table names and owned child
 * tables. When a new migration is added, the migrations tooling compares the current model with
 * this snapshot and writes only the differences, so an edit here changes what the next migration
 * emits. BuildModel works in two passes: first each entity's scalar columns, primary key, indexes
 * and table; then, for the aggregates that have them, the owned types kept in their own tables and
 * tied back to the owner by a foreign key. Apart from owned types, entities refer to one another
 * only through Guid columns, and no relationship between them is configured.
 */
using System;
using LorreVex.Report.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace LorreVex.Report.Infrastructure.Migrations
{
    [DbContext(typeof(ReportContext))]
    partial class ReportContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Fills the given builder with the model. Entity types are named by string rather than by
        /// CLR type, so the method does not reference the domain classes directly. Obsolete-member
        /// warnings 612 and 618 are switched off for the whole body and restored after it.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Stores the Entity Framework Core product version this snapshot was written against
            // as model metadata; it adds no table or column.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.3");

            // Component rows: a Guid key, a required EnfId, three optional text columns, the
            // owning model's id and an INTEGER Type. With nullable annotations disabled, a string
            // column is nullable unless IsRequired is called, so Name, BoundingBox and
            // GeometryType accept null.
            modelBuilder.Entity("LorreVex.Report.Domain.ComparableModel.ComponentAggregate.Component", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key makes EF Core create a new Guid when an
                    // entity whose Id is still empty is added, so callers need not set one, while
                    // an Id that is already set is kept. The same holds for every Guid Id marked
                    // this way below.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    // The bounding box is kept in a single TEXT column; its text form is decided
                    // outside this model.
                    b.Property<string>("BoundingBox")
                        .HasColumnType("TEXT");

                    // IsRequired makes the column NOT NULL, so saving a component whose EnfId is
                    // null fails in the database rather than storing an empty link.
                    b.Property<string>("EnfId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GeometryType")
                        .HasColumnType("TEXT");

                    // ModelId is a plain Guid with no relationship configured, so the database
                    // does not check that a matching Models row exists; the index on it serves
                    // lookups of all components of one model.
                    b.Property<Guid>("ModelId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    // Type is stored as an INTEGER here, while Element.Type is required TEXT; code
                    // that reads both must not assume one encoding.
                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ModelId");

                    b.ToTable("Components");
                });

            // Element rows belong to a component through OwnerComponentId, which is indexed for
            // fetching all elements of one component. Type and EnfId are both NOT NULL.
            modelBuilder.Entity("LorreVex.Report.Domain.ComparableModel.ElementAggregate.Element", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<string>("BoundingBox")
                        .HasColumnType("TEXT");

                    b.Property<string>("EnfId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("OwnerComponentId")
                        .HasColumnType("TEXT");

                    // ReferencePlane is optional TEXT; an element may have no plane stored.
                    b.Property<string>("ReferencePlane")
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("OwnerComponentId");

                    b.ToTable("Elements");
                });

            // Instance rows place a component within an assembly. Unlike Component and Element,
            // EnfId is not required here, so an instance can be stored without one.
            modelBuilder.Entity("LorreVex.Report.Domain.ComparableModel.InstanceAggregate.Instance", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    // AliasIndex is a non-null INTEGER, so an instance saved without setting it is
                    // stored with 0.
                    b.Property<int>("AliasIndex")
                        .HasColumnType("INTEGER");

                    // The ids of child instances are packed into one TEXT column rather than a
                    // join table, so they can be neither indexed nor joined on in SQL;
                    // ParentInstanceId gives the reverse link per row.
                    b.Property<string>("ChildInstanceIds")
                        .HasColumnType("TEXT");

                    b.Property<string>("EnfId")
                        .HasColumnType("TEXT");

                    // The global bounding box and instance matrix are both kept as text; how they
                    // are written to text is not set here.
                    b.Property<string>("GlobalBoundingBox")
                        .HasColumnType("TEXT");

                    b.Property<string>("GlobalInstanceMatrix")
                        .HasColumnType("TEXT");

                    // OriginalComponentId is required and is the only indexed link on this table,
                    // so queries by component are served by an index while queries by parent or
                    // original instance scan the table.
                    b.Property<Guid>("OriginalComponentId")
                        .HasColumnType("TEXT");

                    // OriginalInstanceId and ParentInstanceId are nullable Guids; a null
                    // ParentInstanceId is how a row with no parent instance is stored.
                    b.Property<Guid?>("OriginalInstanceId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("ParentInstanceId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("OriginalComponentId");

                    b.ToTable("Instances");
                });

            // Model rows describe one CAD input. CadId is a required 64-bit INTEGER; CadSize is
            // nullable, so an unknown size stays null rather than 0. The table has no secondary
            // index.
            modelBuilder.Entity("LorreVex.Report.Domain.ComparableModel.ModelAggregate.Model", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<string>("CadFile")
                        .HasColumnType("TEXT");

                    b.Property<long>("CadId")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("CadSize")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CadVersion")
                        .HasColumnType("TEXT");

                    b.Property<string>("ExecutedCadVersion")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Models");
                });

            // BrepAttrResult rows hold one attribute comparison for a component pair, with Result
            // as an INTEGER. Only the primary key is indexed, so lookups by OwnerComponentPairId
            // or ConfiguratorFileId scan the table; the two owned property rows are added in the
            // second pass below.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.BrepAttrResultAggregate.BrepAttrResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<string>("BrepAttrType")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("OwnerComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<string>("PropertyKey")
                        .HasColumnType("TEXT");

                    b.Property<int>("Result")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ValueType")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("BrepAttrResults");
                });

            // ComponentResult links a component pair to a configurator file; the index on
            // ConfiguratorFileId serves fetching all results of one file.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.ComponentResultAggregate.ComponentResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("ComponentResults");
                });

            // ElementResult is indexed on ElementPairId rather than on ConfiguratorFileId; its
            // per-key property results are added in the second pass.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.ElementResultAggregate.ElementResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ElementPairId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ElementPairId");

                    b.ToTable("ElementResults");
                });

            // GeomDiffResult carries a 64-bit GeomDiffId and a required GeomDiffType and is
            // indexed by its owning component pair; its three owned property rows are configured
            // later.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.GeomDiffResultAggregate.GeomDiffResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<long>("GeomDiffId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GeomDiffType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("OwnerComponentPairId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("OwnerComponentPairId");

                    b.ToTable("GeomDiffResults");
                });

            // InstanceResult has no index besides its key, so both ConfiguratorFileId and
            // InstancePairId lookups scan the table.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.InstanceResultAggregate.InstanceResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("InstancePairId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("InstanceResults");
                });

            // IntegratedResult stores a ResultId together with an INTEGER ResultType; no table is
            // configured for ResultId, so the database does not check which row it names.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.IntegratedResultAggregate.IntegratedResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ResultId")
                        .HasColumnType("TEXT");

                    b.Property<int>("ResultType")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("IntegratedResults");
                });

            // ConfiguratorFile pairs a first and a second model by id; many tables below carry a
            // ConfiguratorFileId that points at this key by value only.
            modelBuilder.Entity("LorreVex.Report.Domain.ConfiguratorFileAggregate.ConfiguratorFile", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("FirstModelId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("SecondModelId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ConfiguratorFiles");
                });

            // ElementTypeSetting holds an on/off flag per TypeKey for one configurator file. The
            // bool is stored as INTEGER, and nothing in the schema stops two rows with the same
            // TypeKey for the same file.
            modelBuilder.Entity("LorreVex.Report.Domain.ElementTypeSettingAggregate.ElementTypeSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TypeKey")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("ElementTypeSettings");
                });

            // ExecutionProperty is a key/value row per configurator file with a required Key and
            // optional Value; only ConfiguratorFileId is indexed, so Key is not unique per file.
            modelBuilder.Entity("LorreVex.Report.Domain.Information.ExecutionPropertyAggregate.ExecutionProperty", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Key")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("ExecutionProperties");
                });

            // ValidationSetting adds an optional Name and an INTEGER Order beside the key and
            // value; Order has no index or uniqueness, so ordering is left to the queries that
            // read it.
            modelBuilder.Entity("LorreVex.Report.Domain.Information.ValidationSettingAggregate.ValidationSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Key")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<int>("Order")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("ValidationSettings");
                });

            // ComponentPair matches a component of the first model with one of the second. Both
            // sides are nullable, so a pair can hold only one side, and Result is a nullable
            // INTEGER so a pair can exist before it has a result.
            modelBuilder.Entity("LorreVex.Report.Domain.Mapping.ComponentPairAggregate.ComponentPair", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstComponentId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Result")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("SecondComponentId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("ComponentPairs");
                });

            // ElementPair does the same for elements inside a component pair; either element id
            // may be null and the pairs are indexed by OwnerComponentPairId.
            modelBuilder.Entity("LorreVex.Report.Domain.Mapping.ElementPairAggregate.ElementPair", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstElementId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("OwnerComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("SecondElementId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("OwnerComponentPairId");

                    b.ToTable("ElementPairs");
                });

            // GroupingResult is keyed per configurator file with a required ElementType and
            // PropertyKey; its candidate pairs live in an owned table added in the second pass.
            modelBuilder.Entity("LorreVex.Report.Domain.Mapping.GroupingResultAggregate.GroupingResult", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<string>("ElementType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PropertyKey")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("GroupingResults");
                });

            // InstancePair matches instances of the two models, either side nullable, indexed by
            // configurator file.
            modelBuilder.Entity("LorreVex.Report.Domain.Mapping.InstancePairAggregate.InstancePair", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstInstanceId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("SecondInstanceId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("InstancePairs");
                });

            // PreviewMaster records the CAD ids of both models, an InitialDataId, an optional name
            // and comment, and a creation time; its Previews collection is configured in the
            // second pass.
            modelBuilder.Entity("LorreVex.Report.Domain.PreviewMasterAggregate.PreviewMaster", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<string>("Comment")
                        .HasColumnType("TEXT");

                    b.Property<long>("FirstModelCadId")
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("InitialDataId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<long>("SecondModelCadId")
                        .HasColumnType("INTEGER");

                    // The model member is named _created but the column is named Created through
                    // HasColumnName; the DateTime is stored as TEXT, so ordering by it in SQL
                    // follows text order.
                    b.Property<DateTime>("_created")
                        .HasColumnType("TEXT")
                        .HasColumnName("Created");

                    b.HasKey("Id");

                    b.ToTable("PreviewMasters");
                });

            // The query-model entities below declare no primary key here. Each maps to its own
            // summary table, holding counts such as Same, Diff, SourceOnly and TargetOnly for a
            // file and a component pair.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.BrepAttrTypeSummaryQueryModel", b =>
                {
                    b.Property<string>("BrepAttrType")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Diff")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("FirstComponentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Same")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("SecondComponentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("SourceOnly")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TargetOnly")
                        .HasColumnType("INTEGER");

                    // In a composite index the column order matters: it serves filters on
                    // ConfiguratorFileId alone, or on it with FirstComponentId, or with both
                    // component ids, but not a filter on SecondComponentId alone.
                    b.HasIndex("ConfiguratorFileId", "FirstComponentId", "SecondComponentId");

                    b.ToTable("BrepAttrTypeSummaries");
                });

            // CategorySummary counts Same, Diff and CantCompare per element type and category,
            // indexed in that order after ConfiguratorFileId.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.CategorySummaryQueryModel", b =>
                {
                    b.Property<int>("CantCompare")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Category")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Diff")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ElementType")
                        .HasColumnType("TEXT");

                    b.Property<int>("Same")
                        .HasColumnType("INTEGER");

                    b.HasIndex("ConfiguratorFileId", "ElementType", "Category");

                    b.ToTable("CategorySummaries");
                });

            // ComponentSummary holds one Result per component result with both component ids
            // nullable, indexed only by configurator file.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.ComponentSummaryQueryModel", b =>
                {
                    b.Property<Guid>("ComponentResultId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstComponentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Result")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("SecondComponentId")
                        .HasColumnType("TEXT");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("ComponentSummaries");
                });

            // ElementPropertyKey lists property keys per element pair. Besides the composite
            // index, each element id has its own index, so a lookup by SecondElementId alone is
            // also indexed.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.ElementPropertyKeyQueryModel", b =>
                {
                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstElementId")
                        .HasColumnType("TEXT");

                    b.Property<string>("PropertyKey")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("SecondElementId")
                        .HasColumnType("TEXT");

                    b.HasIndex("FirstElementId");

                    b.HasIndex("SecondElementId");

                    b.HasIndex("ConfiguratorFileId", "FirstElementId", "SecondElementId");

                    b.ToTable("ElementPropertyKeys");
                });

            // ElementSummary joins element result, element pair and component pair ids with an
            // INTEGER Result; its index leads with file and component ids, so a filter on element
            // ids alone is not covered.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.ElementSummaryQueryModel", b =>
                {
                    b.Property<Guid>("ComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ElementResultId")
                        .HasColumnType("TEXT");

                    b.Property<string>("ElementType")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstComponentId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstElementId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Result")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("SecondComponentId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("SecondElementId")
                        .HasColumnType("TEXT");

                    b.HasIndex("ConfiguratorFileId", "FirstComponentId", "SecondComponentId");

                    b.ToTable("ElementSummaries");
                });

            // GeomDiffTypeSummary counts only Diff per GeomDiffType, with no Same or
            // source/target-only columns.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.GeomDiffTypeSummaryQueryModel", b =>
                {
                    b.Property<Guid>("ComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Diff")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("FirstComponentId")
                        .HasColumnType("TEXT");

                    b.Property<string>("GeomDiffType")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("SecondComponentId")
                        .HasColumnType("TEXT");

                    b.HasIndex("ConfiguratorFileId", "FirstComponentId", "SecondComponentId");

                    b.ToTable("GeomDiffTypeSummaries");
                });

            // InstancePropertyKey mirrors ElementPropertyKey for instance pairs, with the same
            // three-index layout.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.InstancePropertyKeyQueryModel", b =>
                {
                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstInstanceId")
                        .HasColumnType("TEXT");

                    b.Property<string>("PropertyKey")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("SecondInstanceId")
                        .HasColumnType("TEXT");

                    b.HasIndex("FirstInstanceId");

                    b.HasIndex("SecondInstanceId");

                    b.HasIndex("ConfiguratorFileId", "FirstInstanceId", "SecondInstanceId");

                    b.ToTable("InstancePropertyKeys");
                });

            // InstanceSummary holds one Result per instance result, indexed only by configurator
            // file.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.InstanceSummaryQueryModel", b =>
                {
                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstInstanceId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("InstanceResultId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Result")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("SecondInstanceId")
                        .HasColumnType("TEXT");

                    b.HasIndex("ConfiguratorFileId");

                    b.ToTable("InstanceSummaries");
                });

            // TypeSummary counts Same, Diff, SourceOnly and TargetOnly per element type for a
            // component pair, with the same index layout as the other pair summaries.
            modelBuilder.Entity("LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels.TypeSummaryQueryModel", b =>
                {
                    b.Property<Guid>("ComponentPairId")
                        .HasColumnType("TEXT");

                    b.Property<Guid>("ConfiguratorFileId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Diff")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ElementType")
                        .HasColumnType("TEXT");

                    b.Property<Guid?>("FirstComponentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Same")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("SecondComponentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("SourceOnly")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TargetOnly")
                        .HasColumnType("INTEGER");

                    b.HasIndex("ConfiguratorFileId", "FirstComponentId", "SecondComponentId");

                    b.ToTable("TypeSummaries");
                });

            // Calling Entity again with a name already used returns the same entity type's
            // builder, so this second pass adds owned types to Element rather than defining a new
            // entity.
            modelBuilder.Entity("LorreVex.Report.Domain.ComparableModel.ElementAggregate.Element", b =>
                {
                    // Element owns a collection of ElementProperty rows stored in their own table
                    // and reached through the Properties navigation; owned rows are loaded with
                    // their element and have no existence without it.
                    b.OwnsMany("LorreVex.Report.Domain.ComparableModel.ElementAggregate.ElementProperty", "Properties", b1 =>
                        {
                            b1.Property<Guid>("ElementId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Key")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Category")
                                .HasColumnType("TEXT");

                            b1.Property<string>("DisplayValue")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Value")
                                .HasColumnType("TEXT");

                            b1.Property<string>("ValueType")
                                .HasColumnType("TEXT");

                            // The key is the pair of owner id and Key, so one element can hold
                            // each property key at most once; adding two properties with the same
                            // Key to an element fails on save.
                            b1.HasKey("ElementId", "Key");

                            // The null schema argument places the table in the database's default
                            // schema.
                            b1.ToTable("ElementProperties", (string)null);

                            // ElementId is both part of the key and the foreign key to the owning
                            // element, so deleting an element deletes its property rows with it.
                            b1.WithOwner()
                                .HasForeignKey("ElementId");
                        });

                    b.Navigation("Properties");
                });

            // Instance owns a collection of InstanceProperty rows shaped like element properties
            // but without a Category column, keyed by instance id and Key.
            modelBuilder.Entity("LorreVex.Report.Domain.ComparableModel.InstanceAggregate.Instance", b =>
                {
                    b.OwnsMany("LorreVex.Report.Domain.ComparableModel.InstanceAggregate.InstanceProperty", "Properties", b1 =>
                        {
                            b1.Property<Guid>("InstanceId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Key")
                                .HasColumnType("TEXT");

                            b1.Property<string>("DisplayValue")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Value")
                                .HasColumnType("TEXT");

                            b1.Property<string>("ValueType")
                                .HasColumnType("TEXT");

                            // As with element properties, a Key may appear only once per instance.
                            b1.HasKey("InstanceId", "Key");

                            b1.ToTable("InstanceProperties", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("InstanceId");
                        });

                    b.Navigation("Properties");
                });

            // BrepAttrResult owns two single values of the same CLR type, FirstProperty and
            // SecondProperty, each mapped to a separate table so the two sides never share rows.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.BrepAttrResultAggregate.BrepAttrResult", b =>
                {
                    b.OwnsOne("LorreVex.Report.Domain.Compare.BrepAttrResultAggregate.BrepAttrResultProperty", "FirstProperty", b1 =>
                        {
                            // Unlike owned collections keyed by owner and Key, each one-to-one
                            // owned row has its own Guid Id, and the link to its owner is a
                            // separate column.
                            b1.Property<Guid>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("TEXT");

                            b1.Property<string>("BoundingBox")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("BrepAttrResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelatedEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Values")
                                .HasColumnType("TEXT");

                            b1.HasKey("Id");

                            // The unique index on BrepAttrResultId allows at most one
                            // first-property row per result, which keeps the mapping one-to-one.
                            b1.HasIndex("BrepAttrResultId")
                                .IsUnique();

                            b1.ToTable("BrepAttrResultFirstProperties", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("BrepAttrResultId");
                        });

                    // SecondProperty repeats the same columns in BrepAttrResultSecondProperties,
                    // with its own unique index on the owner id.
                    b.OwnsOne("LorreVex.Report.Domain.Compare.BrepAttrResultAggregate.BrepAttrResultProperty", "SecondProperty", b1 =>
                        {
                            b1.Property<Guid>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("TEXT");

                            b1.Property<string>("BoundingBox")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("BrepAttrResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelatedEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Values")
                                .HasColumnType("TEXT");

                            b1.HasKey("Id");

                            b1.HasIndex("BrepAttrResultId")
                                .IsUnique();

                            b1.ToTable("BrepAttrResultSecondProperties", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("BrepAttrResultId");
                        });

                    b.Navigation("FirstProperty");

                    b.Navigation("SecondProperty");
                });

            // ElementResult owns one PropertyResult per property Key, keyed by the owning result
            // and Key, so a key is compared at most once per element result.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.ElementResultAggregate.ElementResult", b =>
                {
                    b.OwnsMany("LorreVex.Report.Domain.Compare.ElementResultAggregate.ElementPropertyResult", "PropertyResults", b1 =>
                        {
                            b1.Property<Guid>("ElementResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Key")
                                .HasColumnType("TEXT");

                            b1.Property<int>("Result")
                                .HasColumnType("INTEGER");

                            // UsingEnf is a bool stored as INTEGER, 0 or 1.
                            b1.Property<bool>("UsingEnf")
                                .HasColumnType("INTEGER");

                            b1.HasKey("ElementResultId", "Key");

                            b1.ToTable("ElementPropertyResults", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("ElementResultId");
                        });

                    b.Navigation("PropertyResults");
                });

            // GeomDiffResult owns three one-to-one values: first-side and second-side properties
            // of the same CLR type in two tables, and a common property in a third, each tied to
            // the result by a unique index.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.GeomDiffResultAggregate.GeomDiffResult", b =>
                {
                    b.OwnsOne("LorreVex.Report.Domain.Compare.GeomDiffResultAggregate.GeomDiffResultProperty", "FirstProperty", b1 =>
                        {
                            b1.Property<Guid>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("TEXT");

                            b1.Property<string>("DistancesToRelatedEnfId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Feature")
                                .HasColumnType("TEXT");

                            b1.Property<string>("FeatureNames")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("GeomDiffResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("LocalMMBox")
                                .HasColumnType("TEXT");

                            // Distances such as MaxDist and MinDist are stored as TEXT, not
                            // numbers, so SQL comparisons or sorting on them follow text order.
                            b1.Property<string>("MaxDist")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MaxDistCod")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MaxDistCodForDisplay")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MinDist")
                                .HasColumnType("TEXT");

                            b1.Property<string>("NeighborEdgeEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("NeighborFaceEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelatedCadIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelatedEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelevantVolumeEnfIds")
                                .HasColumnType("TEXT");

                            b1.HasKey("Id");

                            b1.HasIndex("GeomDiffResultId")
                                .IsUnique();

                            b1.ToTable("GeomDiffResultFirstProperties", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("GeomDiffResultId");
                        });

                    // SecondProperty uses exactly the columns of FirstProperty, stored in
                    // GeomDiffResultSecondProperties.
                    b.OwnsOne("LorreVex.Report.Domain.Compare.GeomDiffResultAggregate.GeomDiffResultProperty", "SecondProperty", b1 =>
                        {
                            b1.Property<Guid>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("TEXT");

                            b1.Property<string>("DistancesToRelatedEnfId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Feature")
                                .HasColumnType("TEXT");

                            b1.Property<string>("FeatureNames")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("GeomDiffResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("LocalMMBox")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MaxDist")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MaxDistCod")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MaxDistCodForDisplay")
                                .HasColumnType("TEXT");

                            b1.Property<string>("MinDist")
                                .HasColumnType("TEXT");

                            b1.Property<string>("NeighborEdgeEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("NeighborFaceEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelatedCadIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelatedEnfIds")
                                .HasColumnType("TEXT");

                            b1.Property<string>("RelevantVolumeEnfIds")
                                .HasColumnType("TEXT");

                            b1.HasKey("Id");

                            b1.HasIndex("GeomDiffResultId")
                                .IsUnique();

                            b1.ToTable("GeomDiffResultSecondProperties", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("GeomDiffResultId");
                        });

                    // CommonProperty holds only PolygonInfo as TEXT beside its Id and owner id.
                    b.OwnsOne("LorreVex.Report.Domain.Compare.GeomDiffResultAggregate.GeomDiffResultCommonProperty", "CommonProperty", b1 =>
                        {
                            b1.Property<Guid>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("GeomDiffResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("PolygonInfo")
                                .HasColumnType("TEXT");

                            b1.HasKey("Id");

                            b1.HasIndex("GeomDiffResultId")
                                .IsUnique();

                            b1.ToTable("GeomDiffResultCommonProperties", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("GeomDiffResultId");
                        });

                    b.Navigation("CommonProperty");

                    b.Navigation("FirstProperty");

                    b.Navigation("SecondProperty");
                });

            // InstanceResult owns per-key property results like ElementResult, but without a
            // UsingEnf flag.
            modelBuilder.Entity("LorreVex.Report.Domain.Compare.InstanceResultAggregate.InstanceResult", b =>
                {
                    b.OwnsMany("LorreVex.Report.Domain.Compare.InstanceResultAggregate.InstancePropertyResult", "PropertyResults", b1 =>
                        {
                            b1.Property<Guid>("InstanceResultId")
                                .HasColumnType("TEXT");

                            b1.Property<string>("Key")
                                .HasColumnType("TEXT");

                            b1.Property<int>("Result")
                                .HasColumnType("INTEGER");

                            b1.HasKey("InstanceResultId", "Key");

                            b1.ToTable("InstancePropertyResults", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("InstanceResultId");
                        });

                    b.Navigation("PropertyResults");
                });

            // GroupingResult owns a collection of candidate pairs, each naming a first and a
            // second id.
            modelBuilder.Entity("LorreVex.Report.Domain.Mapping.GroupingResultAggregate.GroupingResult", b =>
                {
                    b.OwnsMany("LorreVex.Report.Domain.Mapping.GroupingResultAggregate.GroupingResultCandidatePair", "CandidatePairs", b1 =>
                        {
                            b1.Property<Guid>("GroupingResultId")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("FirstId")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("SecondId")
                                .HasColumnType("TEXT");

                            // All three columns form the key, so the same first/second pair can be
                            // stored once per grouping result, while one id may appear in several
                            // pairs.
                            b1.HasKey("GroupingResultId", "FirstId", "SecondId");

                            b1.ToTable("GroupingResultCandidatePairs", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("GroupingResultId");
                        });

                    b.Navigation("CandidatePairs");
                });

            // PreviewMaster owns a collection of Previews in their own table; unlike the other
            // owned collections, each preview has its own Guid Id key.
            modelBuilder.Entity("LorreVex.Report.Domain.PreviewMasterAggregate.PreviewMaster", b =>
                {
                    b.OwnsMany("LorreVex.Report.Domain.PreviewMasterAggregate.Preview", "Previews", b1 =>
                        {
                            b1.Property<Guid>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("ConfiguratorFileId")
                                .HasColumnType("TEXT");

                            // Each preview records draft ids with matching INTEGER revisions for
                            // the customize utility, the extraction for each model and the
                            // validation, plus a configurator file and a setting configuration id.
                            b1.Property<Guid>("CustomizeUtilityDraftId")
                                .HasColumnType("TEXT");

                            b1.Property<int>("CustomizeUtilityRevision")
                                .HasColumnType("INTEGER");

                            b1.Property<Guid>("ExtractionForFirstModelDraftId")
                                .HasColumnType("TEXT");

                            b1.Property<int>("ExtractionForFirstModelRevision")
                                .HasColumnType("INTEGER");

                            b1.Property<Guid>("ExtractionForSecondModelDraftId")
                                .HasColumnType("TEXT");

                            b1.Property<int>("ExtractionForSecondModelRevision")
                                .HasColumnType("INTEGER");

                            b1.Property<Guid>("PreviewMasterId")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("SettingConfigurationId")
                                .HasColumnType("TEXT");

                            b1.Property<Guid>("ValidationDraftId")
                                .HasColumnType("TEXT");

                            b1.Property<int>("ValidationRevision")
                                .HasColumnType("INTEGER");

                            // As on PreviewMaster, the _created member is stored in a column named
                            // Created as TEXT.
                            b1.Property<DateTime>("_created")
                                .HasColumnType("TEXT")
                                .HasColumnName("Created");

                            b1.HasKey("Id");

                            // The index on PreviewMasterId serves loading all previews of a
                            // master, and deleting a master removes its previews through this
                            // owner key.
                            b1.HasIndex("PreviewMasterId");

                            b1.ToTable("Previews", (string)null);

                            b1.WithOwner()
                                .HasForeignKey("PreviewMasterId");
                        });

                    b.Navigation("Previews");
                });
#pragma warning restore 612, 618
        }
    }
}
