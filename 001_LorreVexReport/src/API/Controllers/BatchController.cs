/*
 * Imports a configurator file through MediatR, then writes one presenter cache file per query
 * result into an output directory. The constructor resolves the queries object, the mediator and
 * ReportContext, opens the context's connection and applies migrations. That one open connection
 * is then passed to every query. Callers construct the controller, await CreatePresenterCacheAsync
 * and dispose it so the connection is closed. The returned integer is 1 for bad options and a
 * BatchResults value otherwise.
 */
using LorreVex.Report.API.Application.Commands;
using LorreVex.Report.API.DTO;
using LorreVex.Report.API.Queries;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using LorreVex.Report.Infrastructure;
using LorreVex.Share.Utils;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using Utf8Json;
using Utf8Json.Resolvers;

namespace LorreVex.Report.API.Controllers
{
    /// <summary>
    /// Holds an open database connection from construction until Dispose, so every instance must be
    /// disposed to close it.
    /// </summary>
    public class BatchController : IDisposable
    {
        private readonly IConfiguratorFileQueries _queries;
        private readonly IMediator _mediator;
        /// <summary>
        /// Taken from ReportContext, shared by all query calls and closed only in Dispose.
        /// </summary>
        private readonly DbConnection _dbConnection;

        public BatchController(IServiceProvider serviceProvider)
        {
            _queries = serviceProvider.GetRequiredService<IConfiguratorFileQueries>();
            _mediator = serviceProvider.GetRequiredService<IMediator>();

            var reportContext = serviceProvider.GetRequiredService<ReportContext>();
            _dbConnection = reportContext.Database.GetDbConnection();
            // The connection is opened before Migrate, so the context finds it already open, and
            // it stays open for the queries that follow.
            _dbConnection.Open();
            // Pending migrations are applied before any query runs, so the tables read later match
            // the current model.
            reportContext.Database.Migrate();
        }

        /// <summary>
        /// リソース解放処理
        /// </summary>
        public void Dispose()
        {
            // Only the connection opened in the constructor is closed here; the context is not
            // disposed in this method.
            _dbConnection.Close();
        }

        /// <summary>
        /// プレゼンター用のキャッシュファイルを保存する処理
        /// </summary>
        public async Task<int> CreatePresenterCacheAsync(string configuratorFilePath, string outputDir)
        {
            // An exception from the import, a query or a cache write is caught below and returned
            // as the ErrorExit code instead of propagating.
            try
            {
                BatchFuncs.WriteLog($"- CreatePresenterCache start (input: {configuratorFilePath}, outputDir: {outputDir})", doLog: true);

                ///--- オプションの検証
                if (ValidateBatchOptions(configuratorFilePath, outputDir) == false)
                {
                    // Invalid options return the literal 1 rather than a BatchResults value;
                    // ValidateBatchOptions has already logged the reason.
                    return 1;
                }

                ///--- プレビュー用 configuratorFile を取り込み
                var previewMaster = await ImportConfiguratorFileAsync(configuratorFilePath);
                // Every cache query below is keyed on the InitialDataId of the master just
                // imported, so the caches describe this run's file.
                var configuratorFileId = previewMaster.InitialDataId;
                // Each of the nine steps below starts one query, passing Guid.Empty and null to
                // some of them. It then awaits RunGetDataAndOutputJsonTask with the query, a path
                // built from outputDir and a fixed name, and a fixed prefix. The steps run in
                // sequence, so a failure in one skips the rest and jumps to the catch.
                BatchFuncs.WriteLog($"ConfiguratorFileId: {configuratorFileId}", doLog: false);

                ///----- プレゼンターキャッシュ作成
                /// ComponentSummary
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetComponentSummaries(configuratorFileId, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "componentSummaries"),
                    "CV_COMPONENT_SUMMARIES_CACHE=");

                /// ElementSummaries
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetElementSummaries(configuratorFileId, Guid.Empty, Guid.Empty, null, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "elementSummaries"),
                    "CV_ELEMENT_SUMMARIES_CACHE=");

                /// InstanceSummaries
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetInstanceSummaries(configuratorFileId, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "instanceSummaries"),
                    "CV_INSTANCE_SUMMARIES_CACHE=");

                /// CompareResult
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetCompareResults(configuratorFileId, Guid.Empty, Guid.Empty, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "compareResults"),
                    "CV_COMPARE_RESULTS_CACHE=");

                /// InstanceCompareResult
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetInstanceCompareResults(configuratorFileId, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "instanceCompareResults"),
                    "CV_INSTANCE_COMPARE_RESULTS_CACHE=");

                /// GeomDiffResult
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetGeomDiffResults(configuratorFileId, Guid.Empty, Guid.Empty, null, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "geomDiffResults"),
                    "CV_GEOM_DIFF_RESULTS_CACHE=");

                /// BrepAttrResult
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetBrepAttrResults(configuratorFileId, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "brepAttrResults"),
                    "CV_BREP_ATTR_RESULTS_CACHE=");

                /// IntegratedResult
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetIntegratedResults(configuratorFileId, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "integratedResults"),
                    "CV_INTEGRATED_RESULTS_CACHE=");

                /// Information
                await BatchFuncs.RunGetDataAndOutputJsonTask(
                    _queries.GetInformation(configuratorFileId, _dbConnection),
                    BatchFuncs.GetCacheJsPath(outputDir, "information"),
                    "CV_INFORMATION_CACHE=");

                // Reached only after all nine cache steps complete.
                var result = (int)BatchResults.Success;
                BatchFuncs.WriteLog($"- CreatePresenterCache done (code: {result})", doLog: true);

                return result;
            }
            catch (Exception err)
            {
                // Logs the message and stack trace; files written by earlier steps are left in
                // place.
                BatchFuncs.WriteLog($"[ERROR] CreatePresenterCache failed ({err.Message})\n{err.StackTrace}", doLog: false);
                return (int)BatchResults.ErrorExit;
            }
        }

        /// <summary>
        /// コンフィグファイルの取込み
        /// </summary>
        private async Task<PreviewMaster> ImportConfiguratorFileAsync(string filePath, string name = null, string comment = null)
        {
            BatchFuncs.WriteLog("-- ImportConfiguratorFile start", doLog: true);

            // Name and Comment stay null here because CreatePresenterCacheAsync passes only the
            // path.
            var stream = FileUtils.OpenReadSharedMode(filePath);
            var command = new ImportConfiguratorFileCommand
            {
                Name = name,
                Comment = comment,
                ConfiguratorFileData = stream
            };
            // The command's result is returned as the PreviewMaster whose InitialDataId the caller
            // uses.
            var result = await _mediator.Send(command);

            BatchFuncs.WriteLog("-- ImportConfiguratorFile end", doLog: true);
            return result;
        }

        /// <summary>
        /// 与えられたオプションの検証
        /// </summary>
        /// <returns>成功時に true</returns>
        private bool ValidateBatchOptions(string configuratorFilePath, string outputDir)
        {
            // Checks run in order and stop at the first failure, so only one error is logged;
            // whitespace-only values count as missing.
            if (string.IsNullOrWhiteSpace(configuratorFilePath))
            {
                BatchFuncs.WriteLog("[ERROR] configurator file path not specified with '-i' option", doLog: false);
                return false;
            }

            // File.Exists is also false for a directory path, so a folder given with -i is
            // rejected here.
            if (File.Exists(configuratorFilePath) == false)
            {
                BatchFuncs.WriteLog($"[ERROR] configurator file does not exist: \"{configuratorFilePath}\"", doLog: false);
                return false;
            }

            if (string.IsNullOrWhiteSpace(outputDir))
            {
                BatchFuncs.WriteLog("[ERROR] output directory is not specified with '-o' option", doLog: false);
                return false;
            }

            // A missing output directory is created rather than rejected, so an absent "out" is
            // created and validation passes. Validation fails here only if creating the directory
            // throws.
            if (Directory.Exists(outputDir) == false)
            {
                try { Directory.CreateDirectory(outputDir); }
                catch (Exception err)
                {
                    BatchFuncs.WriteLog($"[ERROR] failed to create output directory: \"{outputDir}\" ({err.Message})\n{err.StackTrace}", doLog: false);
                    return false;
                }
            }

            return true;
        }
    }
}
