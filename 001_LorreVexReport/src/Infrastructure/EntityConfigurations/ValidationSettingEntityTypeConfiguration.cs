/*
 * Maps the ValidationSetting entity for EF Core: Id is the key, ConfiguratorFileId and Key are
 * required, ConfiguratorFileId is indexed, and Name and Value are plain columns.
 */
using LorreVex.Report.Domain.Information.ValidationSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    /// <summary>
    /// Конфигурация для сущности <see cref="Domain.Information.ValidationSettingAggregate.ValidationSetting"/> в EF.
    /// </summary>
    public class ValidationSettingEntityTypeConfiguration : IEntityTypeConfiguration<ValidationSetting>
    {
        /// <summary>
        /// Конфигурация для сущности <see cref="Domain.Information.ValidationSettingAggregate.ValidationSetting"/> в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<ValidationSetting> builder)
        {
            builder.HasKey(x => x.Id);
            
            builder.Property(x => x.ConfiguratorFileId)
                .IsRequired();
            // The index is non-unique, so several settings may share one ConfiguratorFileId.
            builder.HasIndex(x => x.ConfiguratorFileId);
            
            // Key is required, but nothing here makes the file id and key pair unique, so the
            // database accepts repeated keys for one file.
            builder.Property(x => x.Key)
                .IsRequired();
            
            builder.Property(x => x.Name);
            builder.Property(x => x.Value);
        }
    }
}
