/*
 * Declares persistence for ParameterFile aggregates. GetAllByDraft returns the files of one draft
 * synchronously as an IEnumerable, unlike the asynchronous lookups of the other repositories.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Jil;
using System.Text.Json.Serialization;

namespace LorreVex.Setting.Domain.ParameterFileAggregate
{
    public interface IParameterFileRepository : IRepository<ParameterFile>
    {
        ParameterFile Add(ParameterFile ParameterFile);
        IEnumerable<ParameterFile> GetAllByDraft(Guid draftId);
        void Update(ParameterFile setting);
    }
}
