/*
 * Serializable copy of a draft's identity, base version, revision and state.
 */
namespace LorreVex.Setting.API.DTO;

public class Draft
{
	public Guid Id { get; set; }
    public Guid MasterId { get; set; }
    public int BaseVersion { get; set; }
    public int Revision { get; set; }
    public string State { get; set; }

    public Draft() { }

	public Draft(Domain.DraftAggregate.Draft draft)
	{
		Id = draft.Id;
		MasterId = draft.MasterId;
		BaseVersion = draft.BaseVersion;
		Revision = draft.Revision;
		// State is exposed as the enumeration's Name rather than its numeric value.
		State = draft.State.Name;
	}
}
