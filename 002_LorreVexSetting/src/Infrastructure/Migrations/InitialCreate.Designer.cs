using LorreVex.Setting.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace LorreVex.Setting.Infrastructure.Migrations
{
    [DbContext(typeof(SettingContext))]
    [Migration("20230519055645_Initial-Create")]
    public partial class InitialCreate : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.5");

            modelBuilder.Entity("MappingSettingSnapshots", b =>
                {
                    b.Property<string>("MasterId")
                        .HasColumnType("TEXT");

                    b.Property<string>("DraftId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Revision")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ElementType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Property")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Column")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnExpression")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnSnapshotName")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ColumnOrder")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ColumnBackgroundColor")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnFontColor")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ColumnIsRequired")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ColumnIsDisabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ColumnIsHidden")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ColumnRegex")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnRequiredExpression")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnDisabledExpression")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnHiddenExpression")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnAlert")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColumnMaxFileCount")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ColumnMaxFileSize")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ColumnFileType")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnDefaultValue")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColumnValidationExpression")
                        .HasColumnType("TEXT");

                    b.ToTable("MappingSettingSnapshots");
                });
#pragma warning restore 612, 618
        }
    }
}
