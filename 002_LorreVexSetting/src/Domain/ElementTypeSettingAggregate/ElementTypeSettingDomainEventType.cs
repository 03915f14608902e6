/*
 * Lists the two element type setting event kinds; their ids become the EventTypeId held in each
 * event header.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeSettingAggregate;

public class ElementTypeSettingDomainEventType : Enumeration
{
    public ElementTypeSettingDomainEventType(int id, string name) : base(id, name)
    {
    }

    public static ElementTypeSettingDomainEventType Created = new(1, nameof(Created));
    public static ElementTypeSettingDomainEventType Updated = new(2, nameof(Updated));
}
