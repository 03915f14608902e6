/*
 * Maps the BrepAttrResult entity to its tables. Scalar columns and the Result enum go on the main
 * row. Two owned property objects share one shape but each get a table of their own. Configure
 * calls BuildPropertyTable once per side, passing "First" or "Second", so both side tables follow
 * the same rules.
 */
using LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class BrepAttrResultEntityTypeConfiguration : IEntityTypeConfiguration<BrepAttrResult>
    {
        public void Configure(EntityTypeBuilder<BrepAttrResult> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ConfiguratorFileId);
            builder.Property<Guid>(x => x.OwnerComponentPairId);
            builder.Property<string>(x => x.BrepAttrType);
            builder.Property<string>(x => x.PropertyKey);
            builder.Property<string>(x => x.ValueType);
            // Result is stored through EnumValueConverter and marked required, so its column does
            // not accept null.
            builder.Property<Result>(x => x.Result)
                .HasConversion<EnumValueConverter<Result>>()
                .IsRequired(true);
            builder.OwnsOne(x => x.FirstProperty, pBuilder =>
            {
                BuildPropertyTable(pBuilder, "First");
            });
            builder.OwnsOne(x => x.SecondProperty, pBuilder =>
            {
                BuildPropertyTable(pBuilder, "Second");
            });
        }

        /// <summary>
        /// Builds one side's table, named after the side; for example, "First" gives
        /// BrepAttrResultFirstProperties. Rows link back to their owner through the shadow column
        /// BrepAttrResultId and keep their own Id key.
        /// </summary>
        private void BuildPropertyTable(OwnedNavigationBuilder<BrepAttrResult, BrepAttrResultProperty> ownershipBuilder, string side)
        {
            ownershipBuilder.ToTable($"BrepAttrResult{side}Properties")
                .WithOwner()
                .HasForeignKey("BrepAttrResultId");
            ownershipBuilder.HasKey(x => x.Id);
            // Both string collections are stored via StringArrayValueConverter. StringArrayCompare
            // is the value comparer EF uses to detect changes in their contents.
            ownershipBuilder.Property<IReadOnlyCollection<string>>(x => x.Values).HasConversion<StringArrayValueConverter, StringArrayCompare>();
            ownershipBuilder.Property<BoundingBox>(x => x.BoundingBox)
                .HasConversion(x => x.ToString(), x => BoundingBox.Parse(x));
            ownershipBuilder.Property<IReadOnlyCollection<string>>(x => x.RelatedEnfIds).HasConversion<StringArrayValueConverter, StringArrayCompare>();
        }
    }
}
