/*
 * Records one preview run of a configurator file with the draft Id and revision it used from each
 * of four inputs: validation, first-model extraction, second-model extraction and customize
 * utility. Previews are held in PreviewMaster's list, which adds them through AddPreview and
 * compares these eight values to find earlier runs with the same settings.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.PreviewMasterAggregate;
public class Preview
    : Entity
{
    private DateTime _created;

    public Guid ConfiguratorFileId { get; private set; }
    public Guid SettingConfigurationId { get; private set; }
    public Guid ValidationDraftId { get; private set; }
    public int ValidationRevision { get; private set; }
    public Guid ExtractionForFirstModelDraftId { get; private set; }
    public int ExtractionForFirstModelRevision { get; private set; }
    public Guid ExtractionForSecondModelDraftId { get; private set; }
    public int ExtractionForSecondModelRevision { get; private set; }
    public Guid CustomizeUtilityDraftId { get; private set; }
    public int CustomizeUtilityRevision { get; private set; }

    protected Preview() { }
    /// <summary>
    /// SettingConfigurationId is stored but is not among the values PreviewMaster compares, and the
    /// creation time is recorded in UTC at construction.
    /// </summary>
    public Preview(Guid settingConfigurationId, Guid validationDraftId, int validationRevision, Guid extractionForFirstModelDraftId, int extractionForFirstModelRevision, Guid extractionForSecondModelDraftId, int extractionForSecondModelRevision, Guid customizeUtilityDraftId, int customizeUtilityRevision, ConfiguratorFile configuratorFile)
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.SettingConfigurationId = settingConfigurationId;
        this.ValidationDraftId = validationDraftId;
        this.ValidationRevision = validationRevision;
        this.ExtractionForFirstModelDraftId = extractionForFirstModelDraftId;
        this.ExtractionForFirstModelRevision = extractionForFirstModelRevision;
        this.ExtractionForSecondModelDraftId = extractionForSecondModelDraftId;
        this.ExtractionForSecondModelRevision = extractionForSecondModelRevision;
        this.CustomizeUtilityDraftId = customizeUtilityDraftId;
        this.CustomizeUtilityRevision = customizeUtilityRevision;

        this._created = DateTime.UtcNow;
    }
}
