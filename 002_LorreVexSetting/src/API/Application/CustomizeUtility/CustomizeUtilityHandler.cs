using System.Text;
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;

namespace LorreVex.Setting.API.Application.CustomizeUtility;

using CustomizeUtility = LorreVex.Setting.Domain.CustomizeUtilityAggregate.CustomizeUtility;

/// <summary>
/// Imports a customize utility script (.rb) as the first version of a new master, and exports the
/// script body of a version or a draft. The body is kept verbatim, one per draft.
/// </summary>
public class CustomizeUtilityHandler
{
    private readonly ICustomizeUtilityMasterRepository _masterRepository;
    private readonly ICustomizeUtilityRepository _repository;
    private readonly IDraftRepository _draftRepository;

    public CustomizeUtilityHandler(ICustomizeUtilityMasterRepository masterRepository, ICustomizeUtilityRepository repository, IDraftRepository draftRepository)
    {
        _masterRepository = masterRepository ?? throw new ArgumentNullException(nameof(masterRepository));
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
    }

    /// <summary>
    /// Adds the master, its fixed first draft and the script; the caller saves them together.
    /// </summary>
    public async Task<CustomizeUtilityMaster> Import(Stream stream)
    {
        using var reader = new StreamReader(stream, Encoding.UTF8);
        var body = await reader.ReadToEndAsync();

        var master = new CustomizeUtilityMaster();
        var draft = master.CreateNewDraft();
        _repository.Add(CustomizeUtility.CreateNewOnImport(draft, body));
        draft.TryFix();
        master.TryAddNewVersion(draft);
        _draftRepository.Add(draft);
        _masterRepository.Add(master);
        return master;
    }

    /// <summary>
    /// Exports the requested version, or the latest one when none or a later one is asked for.
    /// Null when the configuration has no customize utility.
    /// </summary>
    public async Task<byte[]?> Export(ValidationConfiguration configuration, (int? version, int? revision)? target)
    {
        if (configuration.CustomizeUtilityId == null)
        {
            return null;
        }

        var master = await _masterRepository.GetAsync(configuration.CustomizeUtilityId.Value);
        var version = Math.Min(master.Version, target?.version ?? int.MaxValue);
        var draft = await _draftRepository.GetAsync(master.Versions.First(x => x.Version == version).DraftId);
        return await Export(configuration, (draft, target?.revision));
    }

    /// <summary>
    /// A draft holds one script body, so the revision does not change the result.
    /// </summary>
    public async Task<byte[]?> Export(ValidationConfiguration configuration, (Draft? draft, int? revision) target)
    {
        if (target.draft == null)
        {
            return null;
        }

        var utility = await _repository.Find(target.draft.Id);
        return utility == null ? null : Encoding.UTF8.GetBytes(utility.FileBody);
    }
}
