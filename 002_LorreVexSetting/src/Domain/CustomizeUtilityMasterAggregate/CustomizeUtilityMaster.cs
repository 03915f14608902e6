/*
 * Tracks the published versions of one customization master. It hands out drafts based on the
 * current version and accepts a fixed draft back as the next version.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate
{
    public class CustomizeUtilityMaster : Entity, IAggregateRoot
    {
        private readonly List<CustomizeUtilityVersion> _versions;
        /// <summary>
        /// Highest recorded version number, or 0 when the list is empty.
        /// </summary>
        public int Version => Versions.Select(x => x.Version).DefaultIfEmpty(0).Max();
        public IReadOnlyCollection<CustomizeUtilityVersion> Versions => _versions;

        public CustomizeUtilityMaster()
        {
            Id = Guid.NewGuid();
            _versions = new List<CustomizeUtilityVersion>();
        }

        public Draft CreateNewDraft()
        {
            return new Draft(Id, Version);
        }

        public bool TryAddNewVersion(Draft draft)
        {
            if (!draft.Fixed) return false;
            if (Id != draft.MasterId) return false;
            // The draft must be fixed, belong to this master, and start from the current version.
            // With versions 1 and 2, a draft at base version 2 adds version 3 with the draft's
            // revision. A second draft also based on 2 then returns false, because Version is now
            // 3.
            if (Version != draft.BaseVersion) return false;

            _versions.Add(new CustomizeUtilityVersion(
                draft.Id,
                draft.BaseVersion + 1,
                draft.Revision
            ));

            return true;
        }

        public CustomizeUtilityVersion GetLatestVersion()
        {
            // Returns null when no versions exist.
            return Versions.FirstOrDefault(x => x.Version == Version);
        }
    }
}
