/*
 * Declares add and read access for SimpleGroupingLogic aggregates, with no Update.
 * GetByTargetValueType synchronously returns the logics for one ElementTypeAggregate.ValueType.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;
using MediatR;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;

public interface ISimpleGroupingLogicRepository : IRepository<SimpleGroupingLogic>
{
    SimpleGroupingLogic Add(SimpleGroupingLogic logic);
    ValueTask<SimpleGroupingLogic> GetAsync(Guid id);
    IEnumerable<SimpleGroupingLogic> GetByTargetValueType(ElementTypeAggregate.ValueType valueType);
}
