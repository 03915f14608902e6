/*
 * Defines the contract for domain event payloads. Each implementer turns itself into a string
 * through Serialize, so callers can handle any payload as text without knowing its concrete type.
 */
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using Newtonsoft.Json;

namespace LorreVex.Setting.Domain.DomainEvent
{
    public interface IDomainEventData
    {
        string Serialize();
    }
}
