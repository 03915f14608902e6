/*
 * Records one CAD model of a comparison: its file, numeric id, optional size, and the version
 * given alongside the version actually executed.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ModelAggregate;
/// <summary>
/// One CAD model of a comparison, as described by the configurator file.
/// </summary>
public class Model
    : Entity, IAggregateRoot
{
    public string? CadFile { get; private set; }
    public long CadId { get; private set; }
    public long? CadSize { get; private set; }
    public string? CadVersion { get; private set; }
    public string? ExecutedCadVersion { get; private set; }

    /// <summary>
    /// Every instance gets a fresh Guid here, since the public constructor chains to this one.
    /// </summary>
    protected Model()
    {
        this.Id = Guid.NewGuid();
    }

    public Model(string cadFile, long cadId, long? cadSize, string cadVersion, string executedCadVersion)
        : this()
    {
        this.CadFile = cadFile;
        this.CadId = cadId;
        this.CadSize = cadSize;
        this.CadVersion = cadVersion;
        this.ExecutedCadVersion = executedCadVersion;
    }
}
