using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using Microsoft.Extensions.Logging;
using MediatR;
using System;

namespace LorreVex.Setting.API.Application.Commands
{
    /// <summary>
    /// Request to turn grouping on or off for one property of an element type in a draft.
    /// </summary>
    public class SaveGroupingSettingCommand : IRequest<GroupingSetting>
    {
        public Guid DraftId { get; set; }
        public string TypeKey { get; set; }
        public string PropertyKey { get; set; }
        public bool IsEnabled { get; set; }
    }
}
