/*
 * Points a configuration at a validation setting by id and embeds a Draft, which records a master
 * id, base version, revision and state.
 */
using System;

namespace LorreVex.Report.API.DTO {
    public class ValidationConfiguration {
        public Guid Id { get; set; }
        public Guid ValidationSettingId { get; set; }
        public Draft ValidationSettingDraft { get; set; }
    }

    public class Draft {
        public Guid Id { get; set; }
        public Guid MasterId { get; set; }
        public int BaseVersion { get; set; }
        public int Revision { get; set; }
        public string State { get; set; }
    }
}
