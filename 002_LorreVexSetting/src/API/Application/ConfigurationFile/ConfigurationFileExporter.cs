/*
 * Builds downloadable configuration packages for a validation configuration by gathering settings
 * from several repositories and passing them to the table, utility and parameter file handlers.
 * Each public method first loads the configuration and returns null when it is not found. Export
 * works from plain version numbers. ExportDraft, ExportCustomizeUtility and GetRevisions first
 * resolve one draft per setting: an explicit draft id is loaded directly, and otherwise the master
 * record's latest version supplies the draft id. The customize table is always packaged, while the
 * utility and parameter file are added only when their handler returns content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Setting.API.Application.CustomizeTable;
using LorreVex.Setting.API.Application.CustomizeUtility;
using LorreVex.Setting.API.Application.ParameterFile;
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Share.Utils;
using Draft = LorreVex.Setting.Domain.DraftAggregate.Draft;
using ValidationConfiguration = LorreVex.Setting.Domain.ValidationConfigurationAggregate.ValidationConfiguration;

namespace LorreVex.Setting.API.Application.ConfigurationFile;

public class ConfigurationFileExporter
{
    /// <summary>
    /// Every public method loads the configuration from here first, and it names the setting ids
    /// used to find drafts.
    /// </summary>
    private readonly IValidationConfigurationRepository _validationConfigurationRepository;

    private readonly IValidationSettingMasterRepository _validationSettingMasterRepository;

    private readonly IExtractionSettingMasterRepository _extractionSettingMasterRepository;

    private readonly ICustomizeUtilityMasterRepository _customizeUtilityMasterRepository;

    private readonly IParameterFileMasterRepository _parameterFileMasterRepository;

    /// <summary>
    /// Loads each draft the Get...Draft helpers resolve, whether from an explicit id or from a
    /// master's latest version.
    /// </summary>
    private readonly IDraftRepository _draftRepository;

    private readonly CustomizeTableHandler _customizeTableHandler;

    private readonly CustomizeUtilityHandler _customizeUtilityHandler;

    private readonly ParameterFileHandler _parameterFileHandler;

    /// <summary>
    /// Sets no dependencies; the public constructor below fills every field and rejects a null one
    /// with ArgumentNullException.
    /// </summary>
    protected ConfigurationFileExporter()
    {
    }

    public ConfigurationFileExporter(
        IValidationConfigurationRepository validationConfigurationRepository,
        IValidationSettingMasterRepository validationSettingMasterRepository,
        IExtractionSettingMasterRepository extractionSettingMasterRepository,
        ICustomizeUtilityMasterRepository customizeUtilityMasterRepository,
        IParameterFileMasterRepository parameterFileMasterRepository,
        IDraftRepository draftRepository,
        CustomizeTableHandler customizeTableHandler,
        CustomizeUtilityHandler customizeUtilityHandler,
        ParameterFileHandler parameterFileHandler)
    {
        _validationConfigurationRepository = validationConfigurationRepository ?? throw new ArgumentNullException(nameof(validationConfigurationRepository));
        _validationSettingMasterRepository = validationSettingMasterRepository ?? throw new ArgumentNullException(nameof(validationSettingMasterRepository));
        _extractionSettingMasterRepository = extractionSettingMasterRepository ?? throw new ArgumentNullException(nameof(extractionSettingMasterRepository));
        _customizeUtilityMasterRepository = customizeUtilityMasterRepository ?? throw new ArgumentNullException(nameof(customizeUtilityMasterRepository));
        _parameterFileMasterRepository = parameterFileMasterRepository ?? throw new ArgumentNullException(nameof(parameterFileMasterRepository));
        _draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
        _customizeTableHandler = customizeTableHandler ?? throw new ArgumentNullException(nameof(customizeTableHandler));
        _customizeUtilityHandler = customizeUtilityHandler ?? throw new ArgumentNullException(nameof(customizeUtilityHandler));
        _parameterFileHandler = parameterFileHandler ?? throw new ArgumentNullException(nameof(parameterFileHandler));
    }

    /// <summary>
    /// Exports by version numbers without resolving drafts: each handler gets the version paired
    /// with a null second item, so customizeUtilityVersion 3 becomes (3, null), and a null version
    /// is passed on as null.
    /// </summary>
    public async ValueTask<byte[]?> Export(
        Guid configurationId,
        int? validationSettingVersion,
        int? firstModelExtractionSettingVersion,
        int? secondModelExtractionSettingVersion,
        int? customizeUtilityVersion,
        int? parameterFileVersion)
    {
        var configuration = await _validationConfigurationRepository.GetAsync(configurationId);

        // A missing configuration makes the whole export return null rather than an empty archive.
        if (configuration == null!)
        {
            return null;
        }

        var customizeTable = await _customizeTableHandler.Export(
            configuration,
            (validationSettingVersion, null),
            (firstModelExtractionSettingVersion, null),
            (secondModelExtractionSettingVersion, null));

        var customizeUtility = await _customizeUtilityHandler.Export(
            configuration,
            (customizeUtilityVersion, null));

        var parameterFile = await _parameterFileHandler.Export(
            configuration,
            (parameterFileVersion, null));

        // The customize table is always the first entry; the other two files are appended only
        // when their content is non-null.
        var files = new List<(string, byte[])>
        {
            ("customize_table.csv", customizeTable),
        };

        if (customizeUtility != null)
        {
            files.Add(("customize_utility.rb", customizeUtility));
        }

        if (parameterFile != null)
        {
            files.Add(("cadvalidator.prm", parameterFile));
        }

        // The (file name, bytes) pairs go to FileUtils.WriteToZip, whose result is returned as is.
        return FileUtils.WriteToZip(files);
    }

    /// <summary>
    /// Exports from drafts: each optional (DraftId, Version) pair chooses a draft, and its Version
    /// travels with the resolved draft to the handler. When a pair or its DraftId is null, the
    /// helper falls back to the latest draft of the matching master, so passing null everywhere
    /// exports the latest drafts.
    /// </summary>
    public async ValueTask<byte[]?> ExportDraft(
        Guid configurationId,
        (Guid? DraftId, int? Version)? validation,
        (Guid? DraftId, int? Version)? extraction1,
        (Guid? DraftId, int? Version)? extraction2,
        (Guid? DraftId, int? Version)? customizeUtility,
        (Guid? DraftId, int? Version)? parameterFile)
    {
        var configuration = await _validationConfigurationRepository.GetAsync(configurationId);

        if (configuration == null!)
        {
            return null;
        }

        // The two extraction settings share one helper; ModelSide selects whether the first or
        // second model's setting id is used.
        var validationSettingDraft = await GetValidationSettingDraft(configuration, validation?.DraftId);
        var extractionSettingDraftForFirstModel = await GetExtractionSettingDraft(configuration, extraction1?.DraftId, ModelSide.First);
        var extractionSettingDraftForSecondModel = await GetExtractionSettingDraft(configuration, extraction2?.DraftId, ModelSide.Second);
        var customizeUtilityDraft = await GetCustomizeUtilityDraft(configuration, customizeUtility?.DraftId);
        var parameterFileDraft = await GetParameterFileDraft(configuration, parameterFile?.DraftId);

        // Each draft is paired with its requested version; a null pair gives a null version beside
        // the resolved draft.
        var customizeTableContent = await _customizeTableHandler.Export(
            configuration,
            (validationSettingDraft, validation?.Version),
            (extractionSettingDraftForFirstModel, extraction1?.Version),
            (extractionSettingDraftForSecondModel, extraction2?.Version));

        var customizeUtilityContent = await _customizeUtilityHandler.Export(
            configuration,
            (customizeUtilityDraft, customizeUtility?.Version));

        var parameterFileContent = _parameterFileHandler.Export(
            configuration,
            (parameterFileDraft, parameterFile?.Version));

        // File names and inclusion rules match Export, so both methods produce archives with the
        // same layout.
        var files = new List<(string, byte[])>
        {
            ("customize_table.csv", customizeTableContent),
        };

        if (customizeUtilityContent != null)
        {
            files.Add(("customize_utility.rb", customizeUtilityContent));
        }

        if (parameterFileContent != null)
        {
            files.Add(("cadvalidator.prm", parameterFileContent));
        }

        return FileUtils.WriteToZip(files);
    }

    /// <summary>
    /// Returns only the customize utility content rather than a zip, with the draft resolved as in
    /// ExportDraft.
    /// </summary>
    public async ValueTask<byte[]?> ExportCustomizeUtility(
        Guid configurationId,
        (Guid? DraftId, int? Version)? customizeUtility)
    {
        var configuration = await _validationConfigurationRepository.GetAsync(configurationId);

        if (configuration == null!)
        {
            return null;
        }

        var customizeUtilityDraft = await GetCustomizeUtilityDraft(configuration, customizeUtility?.DraftId);
        return await _customizeUtilityHandler.Export(
            configuration,
            (customizeUtilityDraft, customizeUtility?.Version));
    }

    /// <summary>
    /// Resolves the same five drafts as ExportDraft, but returns a DraftRevisionSet of revisions
    /// built by ToDraftRevision from each draft and its requested version, not file contents.
    /// </summary>
    public async Task<DraftRevisionSet?> GetRevisions(
        Guid configurationId,
        (Guid? DraftId, int? Version)? validation,
        (Guid? DraftId, int? Version)? extraction1,
        (Guid? DraftId, int? Version)? extraction2,
        (Guid? DraftId, int? Version)? customizeUtility,
        (Guid? DraftId, int? Version)? parameterFile)
    {
        var configuration = await _validationConfigurationRepository.GetAsync(configurationId);

        if (configuration == null!)
        {
            return null;
        }

        var validationDraft = await GetValidationSettingDraft(configuration, validation?.DraftId);
        var extractionDraft1 = await GetExtractionSettingDraft(configuration, extraction1?.DraftId, ModelSide.First);
        var extractionDraft2 = await GetExtractionSettingDraft(configuration, extraction2?.DraftId, ModelSide.Second);
        var customizeUtilityDraft = await GetCustomizeUtilityDraft(configuration, customizeUtility?.DraftId);
        var parameterFileDraft = await GetParameterFileDraft(configuration, parameterFile?.DraftId);

        // The customize utility and parameter file drafts are called through ?., so an absent
        // draft gives a null entry there.
        return new DraftRevisionSet(
            validationDraft.ToDraftRevision(validation?.Version),
            extractionDraft1.ToDraftRevision(extraction1?.Version),
            extractionDraft2.ToDraftRevision(extraction2?.Version),
            customizeUtilityDraft?.ToDraftRevision(customizeUtility?.Version),
            parameterFileDraft?.ToDraftRevision(parameterFile?.Version));
    }

    /// <summary>
    /// An explicit draft id wins; otherwise the master named by ValidationSettingId is loaded and
    /// its latest version's DraftId is used, giving null when that master is missing.
    /// </summary>
    private async ValueTask<Draft?> GetValidationSettingDraft(ValidationConfiguration configuration, Guid? draftId)
    {
        if (draftId == null)
        {
            var result = await _validationSettingMasterRepository.GetAsync(configuration.ValidationSettingId);

            if (result == null!)
            {
                return null;
            }

            return await _draftRepository.GetAsync(result.GetLatestVersion().DraftId);
        }

        return await _draftRepository.GetAsync(draftId.Value);
    }

    /// <summary>
    /// Resolves like the validation helper; ModelSide.First picks FirstModelExtractionSettingId,
    /// and any other side picks the second model's id.
    /// </summary>
    private async ValueTask<Draft?> GetExtractionSettingDraft(ValidationConfiguration configuration, Guid? draftId, ModelSide side)
    {
        if (draftId == null)
        {
            var result = await _extractionSettingMasterRepository.GetAsync(
                side == ModelSide.First
                    ? configuration.FirstModelExtractionSettingId
                    : configuration.SecondModelExtractionSettingId);

            if (result == null!)
            {
                return null;
            }

            return await _draftRepository.GetAsync(result.GetLatestVersion().DraftId);
        }

        return await _draftRepository.GetAsync(draftId.Value);
    }

    /// <summary>
    /// The configuration's customize utility id is optional, so with no id there and no explicit
    /// draft id, the result is null.
    /// </summary>
    private async ValueTask<Draft?> GetCustomizeUtilityDraft(ValidationConfiguration configuration, Guid? draftId)
    {
        if (draftId == null)
        {
            if (!configuration.CustomizeUtilityId.HasValue)
            {
                return null;
            }

            var result = await _customizeUtilityMasterRepository.GetAsync(configuration.CustomizeUtilityId.Value);

            if (result == null!)
            {
                return null;
            }

            return await _draftRepository.GetAsync(result.GetLatestVersion().DraftId);
        }

        // An explicit draft id is loaded even when the configuration has no customize utility,
        // because the id check sits only in the fallback branch.
        return await _draftRepository.GetAsync(draftId.Value);
    }

    /// <summary>
    /// Mirrors the customize utility helper for the optional ParameterFileId, including loading an
    /// explicit draft id without checking the configuration.
    /// </summary>
    private async ValueTask<Draft?> GetParameterFileDraft(ValidationConfiguration configuration, Guid? draftId)
    {
        if (draftId == null)
        {
            if (!configuration.ParameterFileId.HasValue)
            {
                return null;
            }

            var result = await _parameterFileMasterRepository.GetAsync(configuration.ParameterFileId.Value);

            if (result == null!)
            {
                return null;
            }

            return await _draftRepository.GetAsync(result.GetLatestVersion().DraftId);
        }

        return await _draftRepository.GetAsync(draftId.Value);
    }
}
