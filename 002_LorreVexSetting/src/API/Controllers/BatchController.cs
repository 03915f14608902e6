/*
 * Runs a command-line batch job that imports a customize table and an optional parameter file into
 * the setting database and then writes query results out as JavaScript cache files. The
 * constructor resolves the query services and the mediator from the service provider, opens the
 * setting context's database connection, applies migrations and seeds the database from the
 * template directory. That one open connection is held for the object's lifetime and handed to
 * every query, so the constructor must finish before CreateSettingCacheAsync runs, and Dispose
 * closes it afterwards. CreateSettingCacheAsync checks its options, sends the import command,
 * loads the imported validation setting's draft and writes one cache file per query in a fixed
 * sequence, returning an integer exit code.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using MediatR;
using QueryAPI = LorreVex.Setting.API.Queries;
using LorreVex.Setting.Infrastructure;
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.API.Infrastructure;
using LorreVex.Setting.API.Application.Commands;
using LorreVex.Share.Utils;

namespace LorreVex.Setting.API.Controllers
{
    public class BatchController : IDisposable
    {
        /// <summary>
        /// Query services and the mediator are resolved once in the constructor and reused for
        /// every call on this instance.
        /// </summary>
        private readonly QueryAPI.IElementTypeQueries _elementTypeQueries;	
        private readonly QueryAPI.ILogicQueries _logicQueries;	
        private readonly QueryAPI.ISnapshotQueries _snapshotQueries;	
        private readonly QueryAPI.IValidationSettingQueries _validationSettingQueries;	
        private readonly IMediator _mediator;
        /// <summary>
        /// The connection is opened in the constructor and passed to every query call, so all cache
        /// output reads through it until Dispose closes it.
        /// </summary>
        private readonly DbConnection _dbConnection;

        public BatchController(IServiceProvider serviceProvider, string templateDir)
        {
            _elementTypeQueries = serviceProvider.GetRequiredService<QueryAPI.IElementTypeQueries>();
            _logicQueries = serviceProvider.GetRequiredService<QueryAPI.ILogicQueries>();
            _snapshotQueries = serviceProvider.GetRequiredService<QueryAPI.ISnapshotQueries>();
            _validationSettingQueries = serviceProvider.GetRequiredService<QueryAPI.IValidationSettingQueries>();
            _mediator = serviceProvider.GetRequiredService<IMediator>();
            var settingContext = serviceProvider.GetRequiredService<SettingContext>();
            _dbConnection = settingContext.Database.GetDbConnection();
            // The connection is opened before migration and seeding, and it stays open afterwards
            // for the queries in CreateSettingCacheAsync.
            _dbConnection.Open();
            settingContext.Database.Migrate();
            // Seeding runs on every construction with the template directory; the two middle
            // arguments are passed as null.
            new SettingContextSeed().Seed(settingContext, null, null, templateDir);
        }

        /// <summary>
        /// Closes the connection opened in the constructor; the context itself is not disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
            _dbConnection.Close();
        }

        /// <summary>
        /// Returns 1 when option checks fail, the Success code when every cache file is written,
        /// and the ErrorExit code when any step throws.
        /// </summary>
        public async Task<int> CreateSettingCacheAsync(
            string customizeTablePath, string prmFilePath, string outputDir)
        {
            BatchFuncs.WriteLog($"- CreateSettingCache start (customizeTable: {customizeTablePath}, parameterFile: {prmFilePath}, outputDir: {outputDir})", true); 
            // Option errors are logged inside ValidateBatchOptions, so this path only returns the
            // code.
            if (!ValidateBatchOptions(customizeTablePath, outputDir))
            {
                return 1;
            }
            // Any exception from opening the files, importing, querying or writing is logged with
            // its stack trace and mapped to ErrorExit; the using declarations close both streams
            // on either path.
            try
            {
                using FileStream customizeTable = String.IsNullOrEmpty(customizeTablePath) ? null : FileUtils.OpenReadSharedMode(customizeTablePath);
                using FileStream parameterFile = String.IsNullOrEmpty(prmFilePath) ? null : FileUtils.OpenReadSharedMode(prmFilePath);
                // Empty paths give null streams; the validation option check has already rejected
                // an empty customize table path, so only the parameter file stream can be null
                // here.
                ValidationConfiguration validationConfiguration = await _mediator.Send(
                    new ImportSettingFilesCommand(customizeTable, parameterFile, "", ""));
                // The imported validation setting's draft is fetched with 1 as the version
                // argument, and its Id and Revision select the comparing settings written last.
                Draft draft = await _validationSettingQueries.GetDraftOfSpecifiedVersion(validationConfiguration.ValidationSettingId, 1, _dbConnection);
                // The parameter file cache is written only when prmFilePath is non-null; the other
                // three cache files are always written.
                if (prmFilePath!= null)
                {
                    await BatchFuncs.RunGetDataAndOutputJsonTask(_validationSettingQueries.GetParameterFile(_dbConnection),
                        BatchFuncs.GetCacheJsPath(outputDir, "parameterFile"), "CV_PARAMETER_FILE_CACHE=");
                }
                // Each call pairs a query result with a cache file name under outputDir and a
                // variable prefix such as "CV_ELEMENT_TYPES_CACHE=".
                await BatchFuncs.RunGetDataAndOutputJsonTask(_elementTypeQueries.GetElementTypes(_dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "elementTypes"), "CV_ELEMENT_TYPES_CACHE=");
                await BatchFuncs.RunGetDataAndOutputJsonTask(_logicQueries.GetCompareLogics(_dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "presetCompareLogics"), "CV_PRESET_COMPARE_LOGICS_CACHE=");
                await BatchFuncs.RunGetDataAndOutputJsonTask(_snapshotQueries.GetComparingSettings(draft.Id, draft.Revision, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "comparingSettings"), "CV_COMPARING_SETTING_CACHE=");
                const int returnValue = (int)BatchResults.Success;
                BatchFuncs.WriteLog($"- CreateSettingCache done (code: {returnValue})", true); 
                return returnValue;
            }
            catch (Exception e)
            {
                BatchFuncs.WriteLog($"[ERROR] CreateCache failed ({e.Message})\n{e.StackTrace}", false);
                return (int)BatchResults.ErrorExit;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, logging an error and returning false;
        /// a missing output directory is created rather than rejected.
        /// </summary>
        private bool ValidateBatchOptions(string customizeTablePath, string outputDir)
        {
            if (String.IsNullOrWhiteSpace(customizeTablePath))
            {
                BatchFuncs.WriteLog("[ERROR] customizeTable file path not specified with '-i' option", false);
                return false;
            }
            // Only the customize table is checked for existence here; the parameter file path is
            // not checked before it is opened.
            if (!File.Exists(customizeTablePath))
            {
                BatchFuncs.WriteLog($"[ERROR] customizeTable file does not exist: \"{customizeTablePath}\"", false);
                return false;
            }
            if (String.IsNullOrWhiteSpace(outputDir))
            {
                BatchFuncs.WriteLog("[ERROR] output directory is not specified with '-o' option", false);
                return false;
            }
            if (!Directory.Exists(outputDir))
            {
                // A creation failure, such as an invalid path or denied access, is logged and
                // reported as a failed check instead of being thrown.
                try
                {
                    Directory.CreateDirectory(outputDir);
                }
                catch (Exception e)
                {
                    BatchFuncs.WriteLog($"[ERROR] failed to create output directory: \"{outputDir}\" ({e.Message})\n{e.StackTrace}", false);
                    return false;
                }
            }
            return true;
        }
    }
}
