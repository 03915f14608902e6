/*
 * Maps the PreviewMaster aggregate and its owned Previews collection for EF Core. The master row
 * holds the name, comment, both model CAD ids, a required InitialDataId and a Created column bound
 * to _created. Each owned preview goes to its own Previews table and has its own key, required
 * draft ids and revisions, and its own Created column. Because the previews are owned, they are
 * reached only through their master and have no DbSet of their own.
 */
using LorreVex.Report.Domain.PreviewMasterAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    /// <summary>
    /// Конфигурация для сущности <see cref="Domain.PreviewMasterAggregate.PreviewMaster"/> в EF.
    /// </summary>
    public class PreviewMasterEntityTypeConfiguration : IEntityTypeConfiguration<PreviewMaster>
    {
        /// <summary>
        /// Конфигурация для сущности <see cref="Domain.PreviewMasterAggregate.PreviewMaster"/> в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<PreviewMaster> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property(x => x.Name);
            builder.Property(x => x.Comment);
            builder.Property(x => x.FirstModelCadId);
            builder.Property(x => x.SecondModelCadId);
            
            builder.Property(x => x.InitialDataId)
                .IsRequired();
            
            // Mapped by the string name _created rather than by a lambda, so renaming that member
            // in the entity is not caught at compile time; the column is named Created.
            builder.Property<DateTime>("_created")
                .HasColumnName("Created")
                .HasConversion<DateTime>();
            
            // OwnsMany stores previews in a separate table keyed by each preview's own Id, and EF
            // adds a foreign key back to the master.
            builder.OwnsMany(x => x.Previews, ownershipBuilder =>
            {
                // настройка имени таблицы для множества элементов previews
                ownershipBuilder.ToTable("Previews");
                
                // настройка первичного ключа
                ownershipBuilder.HasKey(x => x.Id);

                // IsRequired on this and each following id and revision makes their columns NOT
                // NULL, so a preview with any of them missing cannot be saved.
                ownershipBuilder.Property(x => x.ConfiguratorFileId)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.SettingConfigurationId)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.ValidationDraftId)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.ValidationRevision)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.ExtractionForFirstModelDraftId)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.ExtractionForFirstModelRevision)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.ExtractionForSecondModelDraftId)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.ExtractionForSecondModelRevision)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.CustomizeUtilityDraftId)
                    .IsRequired();
                
                ownershipBuilder.Property(x => x.CustomizeUtilityRevision)
                    .IsRequired();

                // Uses the same name-based mapping of _created as the master, giving each preview
                // its own Created column in the Previews table.
                ownershipBuilder.Property<DateTime>("_created")
                    .HasColumnName("Created")
                    .HasConversion<DateTime>();
            });
        }
    }
}
