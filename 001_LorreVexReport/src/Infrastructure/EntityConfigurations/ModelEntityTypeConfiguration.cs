/*
 * Maps the Model aggregate for EF Core by setting its key and registering its five CAD properties
 * as columns whose names, types and nullability come from EF conventions.
 */
using LorreVex.Report.Domain.ComparableModel.ModelAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    /// <summary>
    /// Конфигурация для модели в EF.
    /// </summary>
    public class ModelEntityTypeConfiguration : IEntityTypeConfiguration<Model>
    {
        /// <summary>
        /// Конфигурация для модели в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<Model> builder)
        {
            // Id is the primary key, so EF treats it as unique and non-null for every stored
            // model.
            builder.HasKey(x => x.Id);
            builder.Property(x => x.CadFile);
            builder.Property(x => x.CadId);
            builder.Property(x => x.CadSize);
            builder.Property(x => x.CadVersion);
            builder.Property(x => x.ExecutedCadVersion);
        }
    }
}
