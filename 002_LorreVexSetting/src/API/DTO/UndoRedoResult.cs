/*
 * Result of an undo or redo: the draft, the current event sequence and the events.
 */
namespace LorreVex.Setting.API.DTO;

public class UndoRedoResult
{
    /// <summary>
    /// Get-only properties, so the values are fixed by the constructor.
    /// </summary>
    public Draft Draft { get; }
	public int CurrentSequence { get; }
	public IEnumerable<Event> Events { get; }

	public UndoRedoResult(Draft draft, int sequence, IEnumerable<Event> events)
	{
		Draft = draft;
		CurrentSequence = sequence;
		Events = events;
	}
}
