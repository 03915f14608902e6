/*
 * Declares add, update and ValueTask lookup by Guid for ParameterFileMaster aggregates, extending
 * the shared IRepository contract.
 */
using LorreVex.Share.Domain;
using MediatR;
using System.Runtime.CompilerServices;

namespace LorreVex.Setting.Domain.ParameterFileMasterAggregate;

public interface IParameterFileMasterRepository : IRepository<ParameterFileMaster>
{
    ParameterFileMaster Add(ParameterFileMaster master);
    ValueTask<ParameterFileMaster> GetAsync(Guid id);
    void Update(ParameterFileMaster master);
}
