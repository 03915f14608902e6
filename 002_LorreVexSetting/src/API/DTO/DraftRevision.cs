/*
 * Identifies one revision of a draft, with an extension that builds it from a domain draft.
 */
namespace LorreVex.Setting.API.DTO;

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

public static class DraftRevisionExtensions
{
	/// <summary>
	/// A null revision means the draft's current revision.
	/// </summary>
	public static DraftRevision ToDraftRevision(this Domain.DraftAggregate.Draft draft, int? revision)
	{
		// Passing 3 gives revision 3; passing null gives the draft's own Revision value.
		return new DraftRevision(draft.Id, revision ?? draft.Revision);
	}
}
