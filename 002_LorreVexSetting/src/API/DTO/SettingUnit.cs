/*
 * Groups a validation setting id with the two model extraction setting ids.
 */
namespace LorreVex.Setting.API.DTO;

public class SettingUnit
{
    public Guid Id { get; set; }
    public Guid ValidationSettingId { get; set; }
    public Guid FirstModelExtractionSettingId { get; set; }
    public Guid SecondModelExtractionSettingId { get; set; }
}
