/*
 * Result of saving a draft: the draft and a success flag.
 */
namespace LorreVex.Setting.API.DTO;

public class SaveDraftResult
{
	public Draft Draft { get; set; }
	public bool Success { get; set; }
}
