/*
 * Holds one model's CAD file details and root instance alias index, and defines equality as every
 * field matching.
 */
namespace LorreVex.Report.API.Application.PreviewData
{
    public class ModelInfo
    {
        public string CadFile { get; set; }
        public long CadId { get; set; }
        /// <summary>
        /// Nullable: DeepEquals treats two null sizes as equal and a null size against any value as
        /// unequal.
        /// </summary>
        public long? CadSize { get; set; }
        public int TopInstanceAliasIndex { get; set; }
        public string CadVersion { get; set; }
        public string ExecutedCadVersion { get; set; }
    }

    public static class ModelInfoExtensions
    {
        public static bool DeepEquals(this ModelInfo self, ModelInfo other)
        {
            return self.CadFile == other.CadFile
            && self.CadId == other.CadId
            && self.CadSize == other.CadSize
            && self.TopInstanceAliasIndex == other.TopInstanceAliasIndex
            && self.CadVersion == other.CadVersion
            && self.ExecutedCadVersion == other.ExecutedCadVersion;
        }
    }
}
