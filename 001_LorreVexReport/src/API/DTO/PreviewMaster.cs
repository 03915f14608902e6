/*
 * Holds draft references and project file data, and decides whether a project file's schema
 * version is accepted. DraftRevisionSet groups four DraftRevision values. ProjectFile ties its ids
 * to an optional ValidationConfiguration and to metadata. IsValidFileVersion checks that
 * metadata's Version against the fixed schema version.
 */
using System;

namespace LorreVex.Report.API.DTO {
    public class DraftRevisionSet {
        public DraftRevision Validation { get; set; }
        public DraftRevision ExtractionForFirstModel { get; set; }
        public DraftRevision ExtractionForSecondModel { get; set; }
        public DraftRevision CustomizeUtility { get; set; }

        /// <summary>
        /// Leaves all four drafts null until they are assigned.
        /// </summary>
        public DraftRevisionSet() { }

        public DraftRevisionSet(DraftRevision validation, DraftRevision extractionForFirstModel,
                                DraftRevision extractionForSecondModel, DraftRevision customizeUtility) {
            this.Validation = validation;
            this.ExtractionForFirstModel = extractionForFirstModel;
            this.ExtractionForSecondModel = extractionForSecondModel;
            this.CustomizeUtility = customizeUtility;
        }
    }

    public class DraftRevision {
        public Guid DraftId { get; set; }
        public int Revision { get; set; }

        public DraftRevision() { }

        public DraftRevision(Guid draftId, int revision) {
            this.DraftId = draftId;
            this.Revision = revision;
        }
    }

    public class ProjectFile {
        public Guid PreviewMasterId { get; set; }
        public Guid ConfiguratorFileId { get; set; }

        public ValidationConfiguration? Configuration { get; set; }
        public ProjectFileMetadata Metadata { get; set; }
    }

    public class ProjectFileMetadata {
        public string Version { get; set; }
        public bool PreviewUpdated { get; set; }

        public static string GetSchemaVersion() {
            return "1.4.0";
        }

        /// <summary>
        /// Accepts a file whose major.minor is no newer than the schema's; build and revision parts
        /// are ignored. With schema 1.4.0, "1.4.9" and "0.9" pass, while "1.5.0" and "2.0" fail. A
        /// null, one-part or malformed string makes the Version constructor throw instead of
        /// returning false.
        /// </summary>
        public static bool IsValidFileVersion(string version) {
            var fileSchema = new Version(version);
            var compatibleFileShema = new Version(GetSchemaVersion());

            if (compatibleFileShema.Major < fileSchema.Major ||
                (compatibleFileShema.Major == fileSchema.Major && compatibleFileShema.Minor < fileSchema.Minor)) {
                return false;
            } else {
                return true;
            }
        }
    }
}
