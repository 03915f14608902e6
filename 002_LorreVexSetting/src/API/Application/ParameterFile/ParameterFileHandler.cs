using System.Text;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ParameterFileAggregate;
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Share.Utils;

namespace LorreVex.Setting.API.Application.ParameterFile;

using ParameterFile = LorreVex.Setting.Domain.ParameterFileAggregate.ParameterFile;

/// <summary>
/// Imports a parameter file (.prm, an INI profile in the ANSI code page, as the Report writes it)
/// as one row per key, and writes the rows of a version or a draft back as INI text.
/// </summary>
public class ParameterFileHandler
{
    private readonly IParameterFileMasterRepository _masterRepository;
    private readonly IParameterFileRepository _repository;
    private readonly IDraftRepository _draftRepository;

    public ParameterFileHandler(IParameterFileMasterRepository masterRepository, IParameterFileRepository repository, IDraftRepository draftRepository)
    {
        _masterRepository = masterRepository ?? throw new ArgumentNullException(nameof(masterRepository));
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
    }

    /// <summary>
    /// Each "Key=Value" line becomes a row under the "[Section]" above it, in file order; other
    /// lines are skipped. The caller saves the master, draft and rows together.
    /// </summary>
    public async Task<ParameterFileMaster> Import(Stream stream)
    {
        var master = new ParameterFileMaster();
        var draft = master.CreateNewDraft();

        using var reader = new StreamReader(stream, ANSICodePage.Encoding);
        string? section = null;
        var order = 0;
        string? line;
        while ((line = await reader.ReadLineAsync()) != null)
        {
            var trimmed = line.Trim();
            if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
            {
                section = trimmed.Substring(1, trimmed.Length - 2).Trim();
                continue;
            }

            var eq = trimmed.IndexOf('=');
            if (eq > 0 && !trimmed.StartsWith(";") && !trimmed.StartsWith("#"))
            {
                _repository.Add(ParameterFile.CreateNew(draft, section, trimmed.Substring(0, eq).Trim(), trimmed.Substring(eq + 1).Trim(), order++));
            }
        }

        draft.TryFix();
        master.TryAddNewVersion(draft);
        _draftRepository.Add(draft);
        _masterRepository.Add(master);
        return master;
    }

    /// <summary>
    /// Exports the requested version, or the latest one when none or a later one is asked for.
    /// Null when the configuration has no parameter file.
    /// </summary>
    public async Task<byte[]?> Export(ValidationConfiguration configuration, (int? version, int? revision)? target)
    {
        if (configuration.ParameterFileId == null)
        {
            return null;
        }

        var master = await _masterRepository.GetAsync(configuration.ParameterFileId.Value);
        var version = Math.Min(master.Version, target?.version ?? int.MaxValue);
        var draft = await _draftRepository.GetAsync(master.Versions.First(x => x.Version == version).DraftId);
        return Export(configuration, (draft, target?.revision));
    }

    /// <summary>
    /// A draft holds one set of rows, so the revision does not change the result.
    /// </summary>
    public byte[]? Export(ValidationConfiguration configuration, (Draft? draft, int? revision) target)
    {
        if (target.draft == null)
        {
            return null;
        }

        var text = new StringBuilder();
        string? section = null;
        foreach (var row in _repository.GetAllByDraft(target.draft.Id))
        {
            if (row.Section != null && row.Section != section)
            {
                section = row.Section;
                text.Append('[').Append(section).Append("]\r\n");
            }
            text.Append(row.Key).Append('=').Append(row.Value).Append("\r\n");
        }
        return ANSICodePage.Encoding.GetBytes(text.ToString());
    }
}
