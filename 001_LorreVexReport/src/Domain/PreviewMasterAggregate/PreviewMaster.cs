/*
 * Groups the previews run for one pair of CAD models, starting from an initial configurator file.
 * AddPreview calls GetSpecifiedConfiguratorFileId to find an earlier preview whose eight draft Ids
 * and revisions all match, then appends a new Preview for the given configurator file. The list is
 * private and exposed read-only, and inside this class only AddPreview adds to it.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.PreviewMasterAggregate;
public class PreviewMaster
    : Entity, IAggregateRoot
{
    private readonly List<Preview> _previews;
    private DateTime _created;

    public string Name { get; private set; }
    public string Comment { get; private set; }
    public long FirstModelCadId { get; private set; }
    public long SecondModelCadId { get; private set; }
    public Guid InitialDataId { get; private set; }
    public IReadOnlyList<Preview> Previews => this._previews;

    /// <summary>
    /// Creates the empty preview list and stamps the creation time in UTC; the public constructor
    /// chains here.
    /// </summary>
    private PreviewMaster()
    {
        this._previews = new List<Preview>();
        this._created = DateTime.UtcNow;
    }
    public PreviewMaster(string name, string comment, long firstModelCadId, long secondModelCadId, ConfiguratorFile initialData)
        : this()
    {
        this.Name = name;
        this.Comment = comment;
        this.FirstModelCadId = firstModelCadId;
        this.SecondModelCadId = secondModelCadId;
        this.InitialDataId = initialData.Id;
    }

    /// <summary>
    /// Throws only when a matching preview exists and its ConfiguratorFileId equals the one passed
    /// in; a match tied to another file lets the call go ahead. For example a stored preview with
    /// the same eight values for file F rejects AddPreview(..., F) but accepts AddPreview(..., G),
    /// leaving two previews with the same settings.
    /// </summary>
    public void AddPreview(Guid settingConfigurationId, Guid validationDraftId, int validationRevision, Guid extractionForFirstModelDraftId, int extractionForFirstModelRevision, Guid extractionForSecondModelDraftId, int extractionForSecondModelRevision, Guid customizeUtilityDraftId, int customizeUtilityRevision, ConfiguratorFile configuratorFile)
    {
        var sameResultId = GetSpecifiedConfiguratorFileId(validationDraftId, validationRevision, extractionForFirstModelDraftId, extractionForFirstModelRevision, extractionForSecondModelDraftId, extractionForSecondModelRevision, customizeUtilityDraftId, customizeUtilityRevision);
        if (sameResultId is { } && sameResultId == configuratorFile.Id)
        {
            throw new ReportDomainException("A preview executed with the same settings is already registered");
        }

        this._previews.Add(new Preview(settingConfigurationId, validationDraftId, validationRevision, extractionForFirstModelDraftId, extractionForFirstModelRevision, extractionForSecondModelDraftId, extractionForSecondModelRevision, customizeUtilityDraftId, customizeUtilityRevision, configuratorFile));
    }

    /// <summary>
    /// Scans previews in insertion order and returns the ConfiguratorFileId of the first one whose
    /// eight values all equal the arguments, or null when none does, including when the list is
    /// empty.
    /// </summary>
    public Guid? GetSpecifiedConfiguratorFileId(Guid validationDraftId, int validationRevision, Guid extractionForFirstModelDraftId, int extractionForFirstModelRevision, Guid extractionForSecondModelDraftId, int extractionForSecondModelRevision, Guid customizeUtilityDraftId, int customizeUtilityRevision)
    {
        var sameResult = this.Previews.FirstOrDefault((x) =>
            x.ValidationDraftId == validationDraftId &&
            x.ValidationRevision == validationRevision &&
            x.ExtractionForFirstModelDraftId == extractionForFirstModelDraftId &&
            x.ExtractionForFirstModelRevision == extractionForFirstModelRevision &&
            x.ExtractionForSecondModelDraftId == extractionForSecondModelDraftId &&
            x.ExtractionForSecondModelRevision == extractionForSecondModelRevision &&
            x.CustomizeUtilityDraftId == customizeUtilityDraftId &&
            x.CustomizeUtilityRevision == customizeUtilityRevision
            );

        return sameResult?.ConfiguratorFileId;
    }
}
