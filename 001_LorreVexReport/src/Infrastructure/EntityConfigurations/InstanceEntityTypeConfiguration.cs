/*
 * Maps the Instance aggregate: the required, indexed OriginalComponentId, the bounding box and
 * matrix kept as text through ToString and Parse, and the Properties collection in its own table.
 * The child id list is stored in one string column by ChildInstanceIdValueConverter, and
 * ChildInstanceIdValueCompare lets EF detect edits made inside that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
using LorreVex.Report.Domain.Type;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class InstanceEntityTypeConfiguration : IEntityTypeConfiguration<Instance>
    {
        public void Configure(EntityTypeBuilder<Instance> builder)
        {
            builder.HasKey(x => x.Id);

            builder.Property(x => x.OriginalComponentId).IsRequired();
            builder.HasIndex(x => x.OriginalComponentId);

            builder.Property(x => x.OriginalInstanceId);
            builder.Property(x => x.ParentInstanceId);
            builder.Property(x => x.AliasIndex).IsRequired();
            builder.Property(x => x.ChildInstanceIds)
                   .HasConversion<ChildInstanceIdValueConverter, ChildInstanceIdValueCompare>();

            builder.Property(x => x.GlobalBoundingBox).HasConversion(x => x.ToString(), x => BoundingBox.Parse(x));

            builder.Property(x => x.GlobalInstanceMatrix).HasConversion(x => x.ToString(), x => InstanceMatrix.Parse(x));

            builder.OwnsMany(x => x.Properties, ownershipBuilder =>
            {
                ownershipBuilder.ToTable("InstanceProperties");

                // Keyed by owner id plus Key, so a property Key can occur only once per instance.
                ownershipBuilder.HasKey("InstanceId", nameof(InstanceProperty.Key));

                ownershipBuilder.Property(x => x.Key);
                ownershipBuilder.Property(x => x.Value);
                ownershipBuilder.Property(x => x.ValueType);
                ownershipBuilder.Property(x => x.DisplayValue);
            });

        }
    }
    internal class ChildInstanceIdValueConverter : ValueConverter<List<Guid>, string>
    {
        public ChildInstanceIdValueConverter()
            : base(x => string.Join(" ", x), x => ParseChildInstanceIds(x))
        {
        }

        private static List<Guid> ParseChildInstanceIds(string data)
        {
            // An empty list is saved as an empty string; without this check Split would return one
            // empty entry and Guid.Parse would throw.
            if (data.Length == 0)
            {
                return new List<Guid>();
            }
            return data.Split(" ").Select(y => Guid.Parse(y)).ToList();
        }
    }
    /// <summary>
    /// Compares child id lists element by element, so that EF notices a change inside the list.
    /// </summary>
    internal class ChildInstanceIdValueCompare : ValueComparer<List<Guid>>
    {
        /// <summary>
        /// The hash starts at 17 and folds each element as hash times 31 plus its hash, so order
        /// matters, and the snapshot is a new list from ToList so later in-place edits differ from
        /// it.
        /// </summary>
        public ChildInstanceIdValueCompare()
            : base((a, b) => a == null ? b == null : b != null && a.SequenceEqual(b),
                   x => x.Aggregate(17, (hash, v) => hash * 31 + v.GetHashCode()),
                   x => x.ToList())
        {
        }
    }
}
