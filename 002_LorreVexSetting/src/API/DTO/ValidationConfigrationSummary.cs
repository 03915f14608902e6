/*
 * Summary of a validation configuration, with its name, comment, both models' CAD ids, the ids of
 * its settings and an import date.
 */
namespace LorreVex.Setting.API.DTO;

public class ValidationConfigrationSummary
{
	public Guid Id { get; set; }
	public string Name { get; set; }
	public string Comment { get; set; }
	public string FirstModelCadId { get; set; }
	public string SecondModelCadId { get; set; }
	public Guid ValidationSettingId { get; set; }
	public Guid FirstModelExtractionSettingId { get; set; }
	public Guid SecondModelExtractionSettingId { get; set; }
	/// <summary>
	/// Nullable, so a configuration may have no customize utility.
	/// </summary>
	public Guid? CustomizeUtilityId { get; set; }
	/// <summary>
	/// Held as a string, so any date format is fixed by the code that fills it.
	/// </summary>
	public string ImportDate { get; set; }
}
