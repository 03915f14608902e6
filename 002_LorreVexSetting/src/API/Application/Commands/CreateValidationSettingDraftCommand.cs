/*
 * Carries a request to create a validation setting draft for an id, optionally starting from a
 * base version.
 */
using System;
using LorreVex.Setting.API.DTO;
using MediatR;

namespace LorreVex.Setting.API.Application.Commands
{
    public class CreateValidationSettingDraftCommand : IRequest<NewDraftCommandResult<Draft>>
    {
        public Guid Id { get; set; }

        public int? BaseVersion { get; set; }
    }
}
