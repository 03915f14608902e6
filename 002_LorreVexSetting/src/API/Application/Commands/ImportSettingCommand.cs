/*
 * Imports a validation configuration from an uploaded zip. Handle copies the upload to a temporary
 * file, opens it as an archive, and picks the first entries ending in .csv, .rb and .prm
 * (case-insensitive) as the customize table, customize utility and parameter file. It then passes
 * those entry streams to ImportSettingFiles. That static method requires the table and builds the
 * configuration from it. It attaches a utility master and a parameter file master when those
 * streams yield one, saves once through the repository's unit of work and returns a DTO of the
 * configuration's ids. The temporary file is deleted whether the import succeeds or fails.
 */
namespace LorreVex.Setting.API.Application.Commands;

using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.API.Application.CustomizeTable;
using LorreVex.Setting.API.Application.CustomizeUtility;
using LorreVex.Setting.API.Application.ParameterFile;
using LorreVex.Setting.API.DTO;
using Microsoft.AspNetCore.Http;
using MediatR;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ValidationConfiguration = LorreVex.Setting.API.DTO.ValidationConfiguration;

/// <summary>
/// Properties have private setters, so an import request is fixed once constructed; name and
/// comment default to empty strings.
/// </summary>
public class ImportSettingCommand : IRequest<ValidationConfiguration>
{
    public IFormFile ZipFile { get; private set; }
    public string Name { get; private set; }
    public string Comment { get; private set; }

    public ImportSettingCommand(IFormFile zipFile, string name = "", string comment = "")
    {
        ZipFile = zipFile;
        Name = name;
        Comment = comment;
    }
}

public class ImportSettingCommandHandler
    : IRequestHandler<ImportSettingCommand, ValidationConfiguration>
{
    private readonly IValidationConfigurationRepository _configurationRepository;
    private readonly ILogger<ImportSettingCommandHandler> _logger;
    private readonly CustomizeTableHandler _customizeTableHandler;
    private readonly CustomizeUtilityHandler _customizeUtilityHandler;
    private readonly ParameterFileHandler _parameterFileHandler;

    public ImportSettingCommandHandler(
        IValidationConfigurationRepository configurationRepository,
        ILogger<ImportSettingCommandHandler> logger,
        CustomizeTableHandler customizeTableHandler,
        CustomizeUtilityHandler customizeUtilityHandler,
        ParameterFileHandler parameterFileHandler)
    {
        _configurationRepository = configurationRepository ?? throw new ArgumentNullException(nameof(configurationRepository));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _customizeTableHandler = customizeTableHandler ?? throw new ArgumentNullException(nameof(customizeTableHandler));
        _customizeUtilityHandler = customizeUtilityHandler ?? throw new ArgumentNullException(nameof(customizeUtilityHandler));
        _parameterFileHandler = parameterFileHandler ?? throw new ArgumentNullException(nameof(parameterFileHandler));
    }

    public async Task<ValidationConfiguration> Handle(ImportSettingCommand request, CancellationToken cancellationToken)
    {
        // GetTempFileName already creates an empty file, so the finally block has a file to delete
        // even when the copy below fails.
        var filePath = Path.GetTempFileName();
        try
        {
            using (var stream = request.ZipFile.OpenReadStream())
            using (var tempStream = new FileStream(filePath, FileMode.Create))
            {
                // The inner using blocks close the FileStream before ZipFile.OpenRead reopens the
                // same path.
                await stream.CopyToAsync(tempStream);
            }

            using (var archive = ZipFile.OpenRead(filePath))
            {
                // Only the first match per extension is used; further .csv, .rb or .prm entries
                // are ignored, and a missing entry leaves its stream null.
                var customizeTableEntry = archive.Entries.FirstOrDefault(x => x.FullName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase));
                var customizeUtilityEntry = archive.Entries.FirstOrDefault(x => x.FullName.EndsWith(".rb", StringComparison.OrdinalIgnoreCase));
                var parameterFileEntry = archive.Entries.FirstOrDefault(x => x.FullName.EndsWith(".prm", StringComparison.OrdinalIgnoreCase));

                // The using statements accept null streams, so a missing entry reaches
                // ImportSettingFiles as null and that method decides which files are required.
                using (var customizeTable = customizeTableEntry?.Open())
                {
                    using (var customizeUtility = customizeUtilityEntry?.Open())
                    {
                        using (var parameterFile = parameterFileEntry?.Open())
                        {
                            // The call is awaited inside all three usings and the archive's using,
                            // so the entry streams stay open until the import has read them.
                            return await ImportSettingFiles(
                                _configurationRepository,
                                customizeTable,
                                customizeUtility,
                                parameterFile,
                                _customizeTableHandler,
                                _customizeUtilityHandler,
                                _parameterFileHandler,
                                request.Name,
                                request.Comment);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Only the message is logged; the original exception is rethrown with its stack trace.
            _logger.LogError("Failed to import setting zip file: {Message}", e.Message);
            throw;
        }
        finally
        {
            // The existence check guards the delete; cleanup runs on success, on failure and on
            // rethrow.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }

#region static methods

    /// <summary>
    /// Static and given every dependency as a parameter, so it needs no handler instance and works
    /// on any streams, not only zip entries. The customize utility and parameter file are optional.
    /// </summary>
    public static async Task<ValidationConfiguration> ImportSettingFiles(
        IValidationConfigurationRepository configurationRepository,
        Stream customizeTable, Stream customizeUtility, Stream parameterFile,
        CustomizeTableHandler customizeTableHandler, CustomizeUtilityHandler customizeUtilityHandler, ParameterFileHandler parameterFileHandler,
        string name, string comment)
    {
        // Only the customize table is required; a null table or table handler throws before any
        // element types are cleared or anything is read.
        if (customizeTable == null || customizeTableHandler == null)
        {
            throw new Exception("CustmizeTable not found");
        }

        // Import customize table
        var configuration = await ReadCustomizeTable(customizeTable, customizeTableHandler, name, comment);

        // Import customize utility
        if (customizeUtility != null && customizeUtilityHandler != null)
        {
            // A null utility master from Import is tolerated and simply leaves the configuration
            // without a utility.
            CustomizeUtilityMaster utilityMaster = await customizeUtilityHandler.Import(customizeUtility);
            if (utilityMaster != null)
            {
                configuration.AttachCustomizeUtility(utilityMaster);
            }

            // Update runs whenever the utility stream and handler are present, even when Import
            // returned null and nothing was attached.
            configurationRepository.Update(configuration);
        }

        // Import parameter file
        if (parameterFile != null && parameterFileHandler != null)
        {
            var parameterFileMaster = await parameterFileHandler.Import(parameterFile);
            if (parameterFileMaster != null)
            {
                configuration.AttachParameterFile(parameterFileMaster);
            }
            configurationRepository.Update(configuration);
        }
        // A single save at the end persists the configuration together with whatever was attached.
        await configurationRepository.UnitOfWork.SaveEntitiesAsync();

        // The DTO is filled after the save and carries only the configuration's id and the ids it
        // links to.
        return new ValidationConfiguration()
        {
            Id = configuration.Id,
            ValidationSettingId = configuration.ValidationSettingId,
            FirstModelExtractionSettingId = configuration.FirstModelExtractionSettingId,
            SecondModelExtractionSettingId = configuration.SecondModelExtractionSettingId,
            CustomizeUtilityId = configuration.CustomizeUtilityId,
            ParameterFileId = configuration.ParameterFileId,
        };
    }

    /// <summary>
    /// Builds the domain configuration from the table stream, retrying once after registering
    /// element types the table refers to but that are unknown.
    /// </summary>
    private static async Task<Domain.ValidationConfigurationAggregate.ValidationConfiguration> ReadCustomizeTable(
        Stream customizeTable, CustomizeTableHandler customizeTableHandler,
        string name, string comment)
    {
        Domain.ValidationConfigurationAggregate.ValidationConfiguration configuration = null;

        // ClearElementTypes runs before the table is read, every time this method is called.
        await customizeTableHandler.ClearElementTypes();

        // The source is buffered once into memory because it is read up to three times, and an
        // archive entry stream may not support seeking; each read gets its own copy.
        using (var memoryStream = CopyStream(customizeTable))
        {
            try
            {
                using (var stream = CopyStream(memoryStream))
                {
                    configuration = await customizeTableHandler.Import(stream, name, comment);
                }
            }
            catch (CustomizeTableImportException)
            {
                // Import unregistered element types and retry import
                using (var stream = CopyStream(memoryStream))
                {
                    // On CustomizeTableImportException, the unregistered element types are
                    // imported from a fresh copy and Import is retried once; a second failure, or
                    // any other exception type, propagates to the caller.
                    await customizeTableHandler.ImportUnregisteredElementTypes(stream);
                }
                using (var stream = CopyStream(memoryStream))
                {
                    configuration = await customizeTableHandler.Import(stream, name, comment);
                }
            }
        }

        return configuration;
    }

    /// <summary>
    /// Copies the rest of srcStream into a new MemoryStream rewound to position 0, then rewinds the
    /// source if it can seek. Because the rewind happens, memoryStream in ReadCustomizeTable can be
    /// copied again for the retry. The caller owns and disposes the returned stream.
    /// </summary>
    private static Stream CopyStream(System.IO.Stream srcStream)
    {
        var destStream = new MemoryStream();
        srcStream.CopyTo(destStream);
        destStream.Seek(0, SeekOrigin.Begin);
        if (srcStream.CanSeek)
        {
            srcStream.Seek(0, SeekOrigin.Begin);
        }
        return destStream;
    }

#endregion
}
