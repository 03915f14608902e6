/*
 * Declares persistence for Draft aggregates: Add returns the added draft, GetAsync loads one by
 * its Guid id, and Update takes a changed draft.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.ParameterFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public interface IDraftRepository : IRepository<Draft>
    {
        Draft Add(Draft draft);
        ValueTask<Draft> GetAsync(Guid id);
        void Update(Draft draft);
    }
}
