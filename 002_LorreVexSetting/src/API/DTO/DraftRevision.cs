namespace LorreVex.Setting.API.DTO;

/// <summary>
/// Identifies one revision of one draft.
/// </summary>
public class DraftRevision
{
	public Guid DraftId { get; set; }
	public int Revision { get; set; }

	public DraftRevision() { }

	public DraftRevision(Guid draftId, int revision)
	{
		DraftId = draftId;
		Revision = revision;
	}
}
