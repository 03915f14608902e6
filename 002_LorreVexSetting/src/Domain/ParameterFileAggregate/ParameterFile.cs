/*
 * A single section/key/value entry with an ordering number, tied to a draft. It is created only
 * through draft.TryEdit.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ParameterFileAggregate;

public class ParameterFile: Entity,  IAggregateRoot
{
    public Guid DraftId { get; private set; }

    /// <summary>
    /// These four properties have public setters; DraftId is set only at construction.
    /// </summary>
    public string Section { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public int Order { get; set; }

    protected ParameterFile()
    {
        
    }

    protected ParameterFile(Draft draft, string section, string key, string value, int order)
    {
        DraftId = draft.Id;
        Section = section;
        Key = key;
        Value = value;
        Order = order;
    }

    /// <summary>
    /// TryEdit with the draft's own id wraps the construction, and its result is returned.
    /// </summary>
    public static ParameterFile CreateNew(Draft draft, string section, string key, string value, int order)
    {
        return draft.TryEdit(draft.Id,
            () => new ParameterFile(draft, section, key, value, order));
    }
}
