/*
 * Declares add, update and ValueTask lookup by Guid for ExtractionSettingMaster aggregates on top
 * of the shared IRepository contract.
 */
using LorreVex.Share.Domain;
using MediatR;
using System.Runtime.CompilerServices;

namespace LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;

public interface IExtractionSettingMasterRepository : IRepository<ExtractionSettingMaster>
{
    ExtractionSettingMaster Add(ExtractionSettingMaster master);
    ValueTask<ExtractionSettingMaster> GetAsync(Guid id);
    void Update(ExtractionSettingMaster master);
}
