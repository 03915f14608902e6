/*
 * Aggregate root for a named extraction setting and its numbered versions. Version is the highest
 * stored version number, and CreateNewDraft opens a draft based on it. TryAddNewVersion accepts
 * only a fixed draft of this master that was based on the current version, and records a version
 * one higher. A draft started from an older version is therefore refused once a newer version has
 * been added.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;

public class ExtractionSettingMaster : Entity, IAggregateRoot
{
    private readonly List<ExtractionSettingVersion> _versions;

    public string AsfalisVersion { get; private set; }
    public string CadId { get; private set; }
    public string Name { get; private set; }
    public string Comment { get; private set; }
    
    /// <summary>
    /// DefaultIfEmpty() supplies 0 for an empty list, so a new master reports version 0 and its
    /// first added version is 1.
    /// </summary>
    public int Version => Versions.Select(x => x.Version).DefaultIfEmpty().Max();

    public IReadOnlyCollection<ExtractionSettingVersion> Versions => _versions;

    protected ExtractionSettingMaster()
    {
        Id = Guid.NewGuid();
        _versions = new List<ExtractionSettingVersion>();
    }
    
    public ExtractionSettingMaster(
        string asfalisVersion,
        string cadId,
        string name,
        string comment)
        : this()
    {
        AsfalisVersion = asfalisVersion;
        CadId = cadId;
        Name = name;
        Comment = comment;
    }

    public Draft CreateNewDraft()
    {
        return new Draft(Id, Version);
    }
    
    /// <summary>
    /// 子番を生成する
    /// </summary>
    /// <param name="draft">親番</param>
    public bool TryAddNewVersion(Draft draft)
    {
        // 親番がコミット状態であること
        if (!draft.Fixed)
        {
            return false;
        }

        // 親番は私の設定番であること
        if (Id != draft.MasterId)
        {
            return false;
        }
        
        // 親番は最新番であること
        if (Version != draft.BaseVersion)
        {
            return false;
        }

        _versions.Add(new ExtractionSettingVersion(draft.Id, draft.BaseVersion + 1, draft.Revision));
        
        return true;
    }

    public ExtractionSettingVersion GetLatestVersion()
    {
        // Returns null when no versions exist, since nothing then matches 0.
        return Versions.FirstOrDefault(x => x.Version == Version);
    }
}
