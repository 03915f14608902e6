/*
 * Identifies the comparison of a first and second model by holding both model Ids; many aggregates
 * in this domain link to it through a ConfiguratorFileId.
 */
using LorreVex.Report.Domain.ComparableModel.ModelAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ConfiguratorFileAggregate;
public class ConfiguratorFile
    : Entity, IAggregateRoot
{
    public Guid FirstModelId { get; private set; }
    public Guid SecondModelId { get; private set; }

    protected ConfiguratorFile()
    {
    }

    public ConfiguratorFile(Model firstModel, Model secondModel)
    {
        this.FirstModelId = firstModel.Id;
        this.SecondModelId = secondModel.Id;
    }
}
