/*
 * Turns an import command's customize table, parameter file, name and comment into a validation
 * configuration DTO by handing them to the shared static routine
 * ImportSettingCommandHandler.ImportSettingFiles, together with the injected repository and the
 * two file handlers. The handler adds no import logic of its own: it forwards the request fields,
 * and if the routine throws for any reason it logs the message and rethrows, so the caller still
 * receives the original exception.
 */
using LorreVex.Setting.API.Application.CustomizeTable;
using LorreVex.Setting.API.Application.ParameterFile;
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using ValidationConfiguration = LorreVex.Setting.API.DTO.ValidationConfiguration;

namespace LorreVex.Setting.API.Application.Commands
{
    /// <summary>
    /// Handles an import of customize table and parameter file into a new validation configuration;
    /// the customize utility is never part of this path.
    /// </summary>
    public class ImportSettingFilesCommandHandler
        : IRequestHandler<ImportSettingFilesCommand, ValidationConfiguration>
    {
        /// <summary>
        /// Repository and file handlers are passed straight through to the shared import routine;
        /// this class never calls them itself.
        /// </summary>
        private readonly IValidationConfigurationRepository _configurationRepository;
        private readonly ILogger<ImportSettingFilesCommandHandler> _logger;
        private readonly CustomizeTableHandler _customizeTableHandler;
        private readonly ParameterFileHandler _parameterFileHandler;

        public ImportSettingFilesCommandHandler(
            IValidationConfigurationRepository configurationRepository,
            ILogger<ImportSettingFilesCommandHandler> logger,
            CustomizeTableHandler customizeTableHandler,
            ParameterFileHandler parameterFileHandler)
        {
            // Every dependency is required, so a missing registration fails when the handler is
            // built rather than halfway through an import.
            _configurationRepository = configurationRepository ?? throw new ArgumentNullException(nameof(configurationRepository));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _customizeTableHandler = customizeTableHandler ?? throw new ArgumentNullException(nameof(customizeTableHandler));
            _parameterFileHandler = parameterFileHandler ?? throw new ArgumentNullException(nameof(parameterFileHandler));
        }

        /// <summary>
        /// The cancellation token is accepted but not passed to the import routine, so an import
        /// that has started runs to completion or failure.
        /// </summary>
        public async Task<ValidationConfiguration> Handle(ImportSettingFilesCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Customize utility and its handler are passed as null, so the shared import routine
                // must accept their absence for this command.
                return await ImportSettingCommandHandler.ImportSettingFiles(
                    _configurationRepository,
                    customizeTable: request.CustomizeTable,
                    customizeUtility: null,
                    parameterFile: request.ParameterFile,
                    customizeTableHandler: _customizeTableHandler,
                    customizeUtilityHandler: null,
                    parameterFileHandler: _parameterFileHandler,
                    name: request.Name,
                    comment: request.Comment);
            }
            catch (Exception ex)
            {
                // Only the exception message goes into the log entry; the bare throw below then
                // rethrows the same exception with its stack trace unchanged, so logging here
                // never swallows the failure.
                _logger.LogError("Failed to import setting files: {Message}", ex.Message);
                throw;
            }
        }
    }
}
