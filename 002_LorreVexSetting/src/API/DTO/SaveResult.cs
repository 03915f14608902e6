/*
 * Result of a save: the setting's id and version number.
 */
namespace LorreVex.Setting.API.DTO;

public class SaveResult
{
	public Guid SettingId { get; set; }
	public int Version { get; set; }
}
