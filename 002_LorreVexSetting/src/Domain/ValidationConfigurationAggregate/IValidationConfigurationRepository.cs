/*
 * Declares add, update and ValueTask lookup by Guid for ValidationConfiguration aggregates,
 * extending the shared IRepository contract.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ValidationConfigurationAggregate
{
    public interface IValidationConfigurationRepository : IRepository<ValidationConfiguration>
    {
        ValidationConfiguration Add(ValidationConfiguration configuration);
        ValueTask<ValidationConfiguration> GetAsync(Guid id);
        void Update(ValidationConfiguration configuration);
    }
}
