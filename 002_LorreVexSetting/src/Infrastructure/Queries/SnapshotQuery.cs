/*
 * Builds SQL text that reads setting snapshots as they look from a draft. Each query merges
 * snapshots saved under the master's committed versions, up to the draft's base version, with
 * snapshots saved on the draft itself, and then keeps the newest by version and revision. The Find
 * builders return the single newest snapshot for one key. The Search builders use row_number to
 * return the newest snapshot for each key. Table and column names come from the target enum, and
 * the revision filter comes from GetRevisionCondition. Values are left as named parameters, such
 * as @draftId, @typeKey, @propertyKey, @uniqueKey and @revision, which the caller must bind to
 * match the text produced.
 */
using System;

namespace LorreVex.Setting.Infrastructure.Queries
{
    public class SnapshotQuery
    {
        /// <summary>
        /// Element-level settings; Extraction reads the extraction version table, and Validation
        /// reads the validation one.
        /// </summary>
        public enum TargetElementSetting
        {
            Validation,
            Extraction
        }

        /// <summary>
        /// Property-level settings; only Extraction uses the extraction version table, while
        /// Mapping, Grouping and Comparing use the validation version tables.
        /// </summary>
        public enum TargetPropertySetting
        {
            Mapping,
            Grouping,
            Comparing,
            Extraction
        }

        /// <summary>
        /// Settings keyed by a unique key, all of which are resolved against the validation version
        /// tables.
        /// </summary>
        public enum TargetUniqueKeySetting
        {
            CategoryComparisonFilter
        }

        private static string GetRevisionCondition(bool specifyRevision)
        {
            return $"snapshot.[Revision] <= {(specifyRevision ? "@revision" : "draft.[Revision] + 1")}";
        }

        public static string MakeFindElementSettingSnapshotQueryString(TargetElementSetting target, bool specifyRevision = false)
        {
            // Extraction pairs with the extraction version table and master key column, and every
            // other target pairs with the validation ones.
            var settingVersionTable = target == TargetElementSetting.Extraction ? "ExtractionSettingVersions" : "ValidationSettingVersions";
            var masterKeyName = target == TargetElementSetting.Extraction ? "ExtractionSettingMasterId" : "ValidationSettingMasterId";
            // The default arm throws for enum values cast from integers that are not defined
            // members.
            var snapshotTable = target switch
            {
                TargetElementSetting.Validation => "ElementTypeSettingSnapshots",
                TargetElementSetting.Extraction => "ElementExtractionSettingSnapshots",
                _ => throw new InvalidOperationException()
            };
            var revisionCondition = GetRevisionCondition(specifyRevision);

            // The first branch keeps the real Version of committed rows, capped at BaseVersion.
            // The second branch labels draft rows BaseVersion + 1, so any draft snapshot outranks
            // every committed one. For example, with BaseVersion 3, committed snapshots in
            // versions 1 and 3, and draft revisions 1 and 2, the sort puts the draft's revision 2
            // first under version 4. If the draft has none, version 3's highest revision wins. If
            // neither branch matches, no row is returned.
            return @$"
                SELECT [Snapshot]
                FROM
                  (SELECT 
                    version.[Version],
                    snapshot.[Revision],
                    snapshot.[Snapshot]
                  FROM
                    [Drafts] draft
                    JOIN [{settingVersionTable}] version ON version.[{masterKeyName}] = draft.[MasterId]
                    JOIN [{snapshotTable}] snapshot ON version.[DraftId] = snapshot.[DraftId]
                  WHERE
                    draft.[Id] = @draftId
                    AND version.[Version] <= draft.[BaseVersion]
                    AND snapshot.[ElementType] = @typeKey
                  UNION SELECT
                    draft.[BaseVersion] + 1 AS Version,
                    snapshot.[Revision],
                    snapshot.[Snapshot]
                  FROM
                    [Drafts] draft
                    JOIN [{snapshotTable}] snapshot ON draft.[Id] = snapshot.[DraftId]
                  WHERE
                    snapshot.[DraftId] = @draftId
                    AND {revisionCondition}
                    AND snapshot.[ElementType] = @typeKey
                )
                ORDER BY
                  Version DESC, Revision DESC LIMIT 1";
        }

        public static string MakeFindPropertySettingSnapshotQueryString(TargetPropertySetting target, bool specifyRevision = false)
        {
            var settingVersionTable = target == TargetPropertySetting.Extraction ? "ExtractionSettingVersions" : "ValidationSettingVersions";
            var masterKeyName = target == TargetPropertySetting.Extraction ? "ExtractionSettingMasterId" : "ValidationSettingMasterId";
            var snapshotTable = target switch
            {
                TargetPropertySetting.Mapping => "MappingSettingSnapshots",
                TargetPropertySetting.Grouping => "GroupingSettingSnapshots",
                TargetPropertySetting.Comparing => "ComparingSettingSnapshots",
                TargetPropertySetting.Extraction => "PropertyExtractionSettingSnapshots",
                _ => throw new InvalidOperationException()
            };
            var revisionCondition = GetRevisionCondition(specifyRevision);

            return @$"
                SELECT [Snapshot]
                FROM
                  (SELECT 
                    version.[Version],
                    snapshot.[Revision],
                    snapshot.[Snapshot]
                  FROM
                    [Drafts] draft
                    JOIN [{settingVersionTable}] version ON version.[{masterKeyName}] = draft.[MasterId]
                    JOIN [{snapshotTable}] snapshot ON version.[DraftId] = snapshot.[DraftId]
                  WHERE
                    draft.[Id] = @draftId
                    AND version.[Version] <= draft.[BaseVersion]
                    AND snapshot.[ElementType] = @typeKey
                    AND snapshot.[Property] = @propertyKey
                  UNION SELECT
                    draft.[BaseVersion] + 1 AS Version,
                    snapshot.[Revision],
                    snapshot.[Snapshot]
                  FROM
                    [Drafts] draft
                    JOIN [{snapshotTable}] snapshot ON draft.[Id] = snapshot.[DraftId]
                  WHERE
                    snapshot.[DraftId] = @draftId
                    AND {revisionCondition}
                    AND snapshot.[ElementType] = @typeKey
                    AND snapshot.[Property] = @propertyKey
                )
                ORDER BY
                  Version DESC, Revision DESC LIMIT 1";
        }

        public static string MakeFindUniqueKeySnapshotQueryString(TargetUniqueKeySetting target, bool specifyRevision = false)
        {
            var settingVersionTable = "ValidationSettingVersions";
            var masterKeyName = "ValidationSettingMasterId";
            var snapshotTable = target switch
            {
                TargetUniqueKeySetting.CategoryComparisonFilter => "CategoryComparisonFilterSnapshots",
                _ => throw new InvalidOperationException()
            };
            var revisionCondition = GetRevisionCondition(specifyRevision);

            return @$"
                SELECT [Snapshot]
                FROM
                  (SELECT 
                    version.[Version],
                    snapshot.[Revision],
                    snapshot.[Snapshot]
                  FROM
                    [Drafts] draft
                    JOIN [{settingVersionTable}] version ON version.[{masterKeyName}] = draft.[MasterId]
                    JOIN [{snapshotTable}] snapshot ON version.[DraftId] = snapshot.[DraftId]
                  WHERE
                    draft.[Id] = @draftId
                    AND version.[Version] <= draft.[BaseVersion]
                    AND snapshot.[UniqueKey] = @uniqueKey
                  UNION SELECT
                    draft.[BaseVersion] + 1 AS Version,
                    snapshot.[Revision],
                    snapshot.[Snapshot]
                  FROM
                    [Drafts] draft
                    JOIN [{snapshotTable}] snapshot ON draft.[Id] = snapshot.[DraftId]
                  WHERE
                    snapshot.[DraftId] = @draftId
                    AND {revisionCondition}
                    AND snapshot.[UniqueKey] = @uniqueKey
                )
                ORDER BY
                  Version DESC, Revision DESC LIMIT 1";
        }

        public static string MakeSearchElementSettingSnapshotQueryString(TargetElementSetting target, bool specifyRevision)
        {
            var settingVersionTable = target == TargetElementSetting.Extraction ? "ExtractionSettingVersions" : "ValidationSettingVersions";
            var masterKeyName = target == TargetElementSetting.Extraction ? "ExtractionSettingMasterId" : "ValidationSettingMasterId";
            var snapshotTable = target switch
            {
                TargetElementSetting.Validation => "ElementTypeSettingSnapshots",
                TargetElementSetting.Extraction => "ElementExtractionSettingSnapshots",
                _ => throw new InvalidOperationException()
            };
            var revisionCondition = GetRevisionCondition(specifyRevision);

            // row_number restarts for each ElementType and numbers rows newest-first by Version
            // then Revision, so RN = 1 is the same row the Find query's LIMIT 1 would pick for
            // that type.
            return @$"
                SELECT ElementType, Snapshot
                FROM
                  (SELECT 
                    *, 
                    row_number() OVER (PARTITION BY ElementType ORDER BY Version DESC, Revision DESC) AS RN
                  FROM 
                    (SELECT 
                      version.[Version],
                      snapshot.[Revision],
                      snapshot.[ElementType],
                      snapshot.[Snapshot]
                    FROM
                      [Drafts] draft
                      JOIN [{settingVersionTable}] version ON version.[{masterKeyName}] = draft.[MasterId]
                      JOIN [{snapshotTable}] snapshot ON version.[DraftId] = snapshot.[DraftId]
                    WHERE
                      draft.[Id] = @draftId
                      AND version.[Version] <= draft.[BaseVersion]
                    UNION SELECT
                      draft.[BaseVersion] + 1 AS Version,
                      snapshot.[Revision],
                      snapshot.[ElementType],
                      snapshot.[Snapshot]
                    FROM
                      [Drafts] draft
                      JOIN [{snapshotTable}] snapshot ON draft.[Id] = snapshot.[DraftId]
                    WHERE
                      snapshot.[DraftId] = @draftId
                      AND {revisionCondition}
                  )
                )
                WHERE RN = 1";
        }

        public static string MakeSearchPropertySettingSnapshotQueryString(TargetPropertySetting target, bool specifyRevision, bool specifyType)
        {
            var settingVersionTable = target == TargetPropertySetting.Extraction ? "ExtractionSettingVersions" : "ValidationSettingVersions";
            var masterKeyName = target == TargetPropertySetting.Extraction ? "ExtractionSettingMasterId" : "ValidationSettingMasterId";
            var snapshotTable = target switch
            {
                TargetPropertySetting.Mapping => "MappingSettingSnapshots",
                TargetPropertySetting.Grouping => "GroupingSettingSnapshots",
                TargetPropertySetting.Comparing => "ComparingSettingSnapshots",
                TargetPropertySetting.Extraction => "PropertyExtractionSettingSnapshots",
                _ => throw new InvalidOperationException()
            };
            var revisionCondition = GetRevisionCondition(specifyRevision);
            // The type filter goes into both union branches so that committed and draft rows are
            // limited alike.
            var typeCondition = specifyType ? "AND snapshot.[ElementType] = @typeKey" : "";
            // With one type fixed, partitioning by Property alone is enough. Without the filter,
            // ElementType must join the partition, or one type's newer row would hide another
            // type's row for a property with the same name.
            var groupKey = specifyType ? "Property" : "ElementType, Property";

            return @$"
                SELECT ElementType, Property, Snapshot
                FROM
                  (SELECT 
                    *, 
                    row_number() OVER (PARTITION BY {groupKey} ORDER BY Version DESC, Revision DESC) AS RN
                  FROM 
                    (SELECT 
                      version.[Version],
                      snapshot.[Revision],
                      snapshot.[ElementType],
                      snapshot.[Property],
                      snapshot.[Snapshot]
                    FROM
                      [Drafts] draft
                      JOIN [{settingVersionTable}] version ON version.[{masterKeyName}] = draft.[MasterId]
                      JOIN [{snapshotTable}] snapshot ON version.[DraftId] = snapshot.[DraftId]
                    WHERE
                      draft.[Id] = @draftId
                      AND version.[Version] <= draft.[BaseVersion]
                      {typeCondition}
                    UNION SELECT
                      draft.[BaseVersion] + 1 AS Version,
                      snapshot.[Revision],
                      snapshot.[ElementType],
                      snapshot.[Property],
                      snapshot.[Snapshot]
                    FROM
                      [Drafts] draft
                      JOIN [{snapshotTable}] snapshot ON draft.[Id] = snapshot.[DraftId]
                    WHERE
                      snapshot.[DraftId] = @draftId
                      AND {revisionCondition}
                      {typeCondition}
                  )
                )
                WHERE RN = 1";
        }

        /// <summary>
        /// Returns the newest snapshot for each UniqueKey across committed versions and the draft.
        /// Only the Snapshot column is selected, so the key itself is not in the result.
        /// </summary>
        public static string MakeSearchUniqueKeySnapshotQueryString(TargetUniqueKeySetting target, bool specifyRevision)
        {
            var settingVersionTable = "ValidationSettingVersions";
            var masterKeyName = "ValidationSettingMasterId";
            var snapshotTable = target switch
            {
                TargetUniqueKeySetting.CategoryComparisonFilter => "CategoryComparisonFilterSnapshots",
                _ => throw new InvalidOperationException()
            };
            var revisionCondition = GetRevisionCondition(specifyRevision);

            // UniqueKey is selected in both branches only so that the window can partition on it.
            return @$"
                SELECT [Snapshot]
                FROM
                  (SELECT 
                    *, 
                    row_number() OVER (PARTITION BY UniqueKey ORDER BY Version DESC, Revision DESC) AS RN
                  FROM 
                    (SELECT 
                      version.[Version],
                      snapshot.[Revision],
                      snapshot.[UniqueKey],
                      snapshot.[Snapshot]
                    FROM
                      [Drafts] draft
                      JOIN [{settingVersionTable}] version ON version.[{masterKeyName}] = draft.[MasterId]
                      JOIN [{snapshotTable}] snapshot ON version.[DraftId] = snapshot.[DraftId]
                    WHERE
                      draft.[Id] = @draftId
                      AND version.[Version] <= draft.[BaseVersion]
                    UNION SELECT
                      draft.[BaseVersion] + 1 AS Version,
                      snapshot.[Revision],
                      snapshot.[UniqueKey],
                      snapshot.[Snapshot]
                    FROM
                      [Drafts] draft
                      JOIN [{snapshotTable}] snapshot ON draft.[Id] = snapshot.[DraftId]
                    WHERE
                      snapshot.[DraftId] = @draftId
                      AND {revisionCondition}
                  )
                )
                WHERE RN = 1";
        }
    }
}
