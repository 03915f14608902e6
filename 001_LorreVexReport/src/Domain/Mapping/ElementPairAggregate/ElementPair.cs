/*
 * Matches an element of the first model with one of the second inside an existing component pair.
 * Each element that is present must belong to the matching side of the owner pair, and the
 * constructor checks this before storing any Id.
 */
using LorreVex.Report.Domain.ComparableModel;
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.ElementPairAggregate;
public class ElementPair
    : Entity, IAggregateRoot
{
    public Guid OwnerComponentPairId { get; private set; }
    public Guid? FirstElementId { get; private set; }
    public Guid? SecondElementId { get; private set; }

    protected ElementPair()
    {
        this.Id = Guid.NewGuid();
    }

    public ElementPair(ComponentPair owner, Element? first, Element? second)
        : this()
    {
        // For example owner.FirstComponentId = A with a first element owned by B throws; a null
        // element skips its own check, so two nulls pass and give a pair with two null element
        // Ids.
        if ((first != null && first.OwnerComponentId != owner.FirstComponentId) ||
        (second != null && second.OwnerComponentId != owner.SecondComponentId))
        {
            throw new ReportDomainException($"Owner does not match: (Owner.First: ${owner.FirstComponentId}, Owner.Second: ${owner.SecondComponentId}, FirstElement.Owner: ${first?.OwnerComponentId}, SecondElement.Owner: ${second?.OwnerComponentId})");
        }

        this.OwnerComponentPairId = owner.Id;
        this.FirstElementId = first?.Id;
        this.SecondElementId = second?.Id;
    }
}
