/*
 * Points at one comparison result of any kind by a ResultType tag and a plain Guid, under a
 * configurator file; nothing here checks that the Id exists in the aggregate the tag names.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
public class IntegratedResult
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public ResultType ResultType { get; private set; }
    public Guid ResultId { get; private set; }

    protected IntegratedResult()
    {
        this.Id = Guid.NewGuid();
    }

    public IntegratedResult(ConfiguratorFile configuratorFile, ResultType resultType, Guid resultId)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.ResultType = resultType;
        this.ResultId = resultId;
    }
}
