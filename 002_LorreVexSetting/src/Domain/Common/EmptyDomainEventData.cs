/*
 * Single shared payload for events without data: Serialize yields an empty string, and Deserialize
 * ignores its input and returns Instance.
 */
using LorreVex.Setting.Domain.DomainEvent;

namespace LorreVex.Setting.Domain.Common;

public class EmptyDomainEventData : IDomainEventData
{
    private EmptyDomainEventData()
    {
    }
    public string Serialize() => string.Empty;
    public static EmptyDomainEventData Deserialize(string json) => Instance;
    //------------------------------------------------------------------------
    public static EmptyDomainEventData Instance { get; } = new();
}
