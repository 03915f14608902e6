/*
 * Gathers the details of a run: the first and second CAD models, each with file, id, size and
 * versions. It also holds key-value lists of execution properties and validation settings.
 */
using System;
using System.Collections.Generic;

namespace LorreVex.Report.API.DTO {
    public class Information {
        public ModelInfo FirstCadModel { get; set; }
        public ModelInfo SecondCadModel { get; set; }
        public List<ExecutionProperty> ExecutionProperties { get; set; }
        public List<ValidationSetting> ValidationSettings { get; set; }
    }

    public class ModelInfo {
        public string CadFile { get; set; }
        public Int64 CadId { get; set; }
        /// <summary>
        /// CadSize is a nullable number and the two versions are nullable strings; CadFile and
        /// CadId are not nullable.
        /// </summary>
        public Int64? CadSize { get; set; }
        public string? CadVersion { get; set; }
        public string? ExecutedCadVersion { get; set; }
    }

    public class ExecutionProperty {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ValidationSetting {
        public string Key { get; set; }
        public string? Name { get; set; }
        public string Value { get; set; }
    }
}
