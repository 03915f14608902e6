/*
 * Holds one keyless row naming a PropertyKey for a file and an optional pair of element ids.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class ElementPropertyKeyQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid? FirstElementId { get; set; }
    public Guid? SecondElementId { get; set; }
    public string PropertyKey { get; set; }
}
