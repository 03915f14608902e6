/*
 * Full validation configuration: the ids of each setting it holds and the draft of each one.
 */
namespace LorreVex.Setting.API.DTO;

public class ValidationConfiguration
{
	public Guid Id { get; set; }
	public Guid ValidationSettingId { get; set; }
	public Guid FirstModelExtractionSettingId { get; set; }
	public Guid SecondModelExtractionSettingId { get; set; }
	/// <summary>
	/// The customize utility and parameter file ids are nullable, so a configuration may have
	/// neither.
	/// </summary>
	public Guid? CustomizeUtilityId { get; set; }
	public Guid? ParameterFileId { get; set; }
	public Draft ValidationSettingDraft { get; set; }
	public Draft FirstModelExtractionSettingDraft { get; set; }
	public Draft SecondModelExtractionSettingDraft { get; set; }
	public Draft CustomizeUtilityDraft { get; set; }
}
