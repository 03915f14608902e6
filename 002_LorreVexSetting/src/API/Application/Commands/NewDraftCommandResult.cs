/*
 * Pairs a command's result of any type with the drafts it produced, copying the supplied sequence
 * into a list once at construction.
 */
using LorreVex.Setting.API.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreVex.Setting.API.Application.Commands
{
    public class NewDraftCommandResult<T> : INewDrafts
    {
        public T CommandResult { get; }
        public IReadOnlyCollection<(Guid id, Draft draft)> Drafts { get; }

        public NewDraftCommandResult(T commandResult, IEnumerable<(Guid, Draft)> drafts)
        {
            CommandResult = commandResult;
            Drafts = drafts.ToList();
        }
    }
}
