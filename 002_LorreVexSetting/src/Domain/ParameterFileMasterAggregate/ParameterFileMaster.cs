/*
 * Tracks the version history of one master and hands out drafts based on its current version.
 * Version is the highest recorded version number, or 0 when there is none. TryAddNewVersion
 * appends the next number only for a fixed draft of this master whose base version is still
 * current.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ParameterFileMasterAggregate;

public class ParameterFileMaster: Entity, IAggregateRoot
{
    private readonly List<ParameterFileVersion> _versions;

    /// <summary>
    /// DefaultIfEmpty yields 0 for an empty list, so a new master reports Version 0 instead of
    /// throwing.
    /// </summary>
    public int Version => Versions.Select(x => x.Version).DefaultIfEmpty().Max();
    public IReadOnlyCollection<ParameterFileVersion> Versions => _versions;

    public ParameterFileMaster()
    {
        Id = Guid.NewGuid();
        _versions = new();
    }

    public Draft CreateNewDraft()
    {
        // The draft records this master's id and the version it starts from, which
        // TryAddNewVersion checks later.
        return new Draft(Id, Version);
    }

    public bool TryAddNewVersion(Draft draft)
    {
        if (!draft.Fixed)
        {
            return false;
        }

        if (Id != draft.MasterId)
        {
            return false;
        }

        // Rejects stale drafts: with versions 1 and 2 recorded, only a draft based on 2 passes,
        // and it adds version 3 with its own revision. Each failure returns false rather than
        // throwing.
        if (Version != draft.BaseVersion)
        {
            return false;
        }
        
        _versions.Add(new ParameterFileVersion(draft.Id, draft.BaseVersion + 1, draft.Revision));
        return true;
    }

    public ParameterFileVersion? GetLatestVersion()
    {
        // Returns null when no versions exist, since no entry has version 0.
        return Versions.FirstOrDefault(x => x.Version == Version);
    }
}
