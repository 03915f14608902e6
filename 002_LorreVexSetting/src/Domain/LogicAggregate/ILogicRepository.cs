/*
 * Declares persistence for Logic aggregates. A single logic is loaded by its Guid, and FindAsync
 * returns a collection filtered by both a LogicCategory and the ElementTypeAggregate.ValueType it
 * targets.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;
using Jil;
using System.Text.Json.Serialization;

namespace LorreVex.Setting.Domain.LogicAggregate
{
    public interface ILogicRepository : IRepository<Logic>
    {
        Logic Add(Logic logic);
        void Update(Logic logic);
        ValueTask<Logic> GetAsync(Guid id);
        Task<IEnumerable<Logic>> FindAsync(LogicCategory logicCategory, ElementTypeAggregate.ValueType targetType);
    }
}
