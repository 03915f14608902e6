/*
 * Maps the GeomDiffResult aggregate onto EF Core tables: the root row holds the required ids and
 * the diff type, with an index on OwnerComponentPairId. FirstProperty and SecondProperty are owned
 * entities of the same type, each stored in its own table by the shared helper, and CommonProperty
 * gets a third table. All three owned tables point back to the root through a shadow
 * GeomDiffResultId foreign key and have their own Id key. Geometry values are kept as text via
 * ToString and Parse, and array values go through shared converters paired with comparers.
 */
using LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class GeomDiffResultEntityTypeConfiguration : IEntityTypeConfiguration<GeomDiffResult>
    {
        public void Configure(EntityTypeBuilder<GeomDiffResult> builder)
        {
            builder.HasKey(x => x.Id);

            builder.Property(x => x.ConfiguratorFileId).IsRequired();
            builder.Property(x => x.OwnerComponentPairId).IsRequired();
            builder.HasIndex(x => x.OwnerComponentPairId);

            builder.Property(x => x.GeomDiffType).IsRequired();
            builder.Property(x => x.GeomDiffId).IsRequired();

            //  Nested property
            builder.OwnsOne(x => x.FirstProperty, pBuilder =>
            {
                // The side string only picks the table name, so both sides get the same columns
                // and conversions.
                BuildPropertyTable(pBuilder, "First");
            });

            builder.OwnsOne(x => x.SecondProperty, pBuilder =>
            {
                BuildPropertyTable(pBuilder, "Second");
            });

            builder.OwnsOne(x => x.CommonProperty, pBuilder =>
            {
                pBuilder.ToTable("GeomDiffResultCommonProperties")
                        .WithOwner()
                        .HasForeignKey("GeomDiffResultId");
                // The owned row is keyed by its own Id rather than by the owner key, while
                // GeomDiffResultId links it to the root.
                pBuilder.HasKey(x => x.Id);

                pBuilder.Property(x => x.PolygonInfo);
            });
        }

        /// <summary>
        /// Builds one side's table, for example side "Second" gives the table
        /// GeomDiffResultSecondProperties with a GeomDiffResultId foreign key.
        /// </summary>
        private void BuildPropertyTable(OwnedNavigationBuilder<GeomDiffResult, GeomDiffResultProperty> ownershipBuilder, string side)
        {
            ownershipBuilder.ToTable($"GeomDiffResult{side}Properties")
                    .WithOwner()
                    .HasForeignKey("GeomDiffResultId");
            ownershipBuilder.HasKey(x => x.Id);

            ownershipBuilder.Property(x => x.Feature);
            ownershipBuilder.Property(x => x.MinDist);
            ownershipBuilder.Property(x => x.MaxDist);

            // Stored as the text from ToString and rebuilt with Point3D.Parse on read, so Parse
            // must accept exactly what ToString writes or loading the row fails.
            ownershipBuilder.Property(x => x.MaxDistCod).HasConversion(x => x.ToString(), x => Point3D.Parse(x));

            ownershipBuilder.Property(x => x.MaxDistCodForDisplay);

            ownershipBuilder.Property(x => x.LocalMMBox).HasConversion(x => x.ToString(), x => BoundingBox.Parse(x));
            // Each array converter is paired with a comparer type so EF can tell when the array
            // contents change, not only when the reference is replaced.
            ownershipBuilder.Property(x => x.RelatedEnfIds).HasConversion<StringArrayValueConverter, StringArrayCompare>();
            ownershipBuilder.Property(x => x.RelatedCadIds).HasConversion<StringArrayValueConverter, StringArrayCompare>();
            ownershipBuilder.Property(x => x.DistancesToRelatedEnfId).HasConversion<DoubleArrayValueConverter, DoubleArrayCompare>();
            ownershipBuilder.Property(x => x.FeatureNames).HasConversion<StringArrayValueConverter, StringArrayCompare>();
            ownershipBuilder.Property(x => x.NeighborFaceEnfIds).HasConversion<StringArrayValueConverter, StringArrayCompare>();
            ownershipBuilder.Property(x => x.NeighborEdgeEnfIds).HasConversion<StringArrayValueConverter, StringArrayCompare>();
            ownershipBuilder.Property(x => x.RelevantVolumeEnfIds).HasConversion<StringArrayValueConverter, StringArrayCompare>();
        }
    }
}
