/*
 * Wraps calls to a settings service over HTTP. It reads revision sets and logic snippets as JSON,
 * downloads either an exported settings archive or a single utility script into a folder, and
 * uploads a file to create a configuration. Every request goes through the shared HttpClientHolder
 * client. Any status other than 200 OK, including other success codes, raises a plain Exception
 * carrying the request URL. GET bodies are parsed with Utf8Json using camel-case names, while the
 * upload response is parsed with Newtonsoft.Json. GetRevision supplies the DraftRevisionSet that
 * DownloadCustomizeTable needs to build its query.
 */
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.IO.Compression;
using Utf8Json;
using Utf8Json.Resolvers;
using LorreVex.Report.API.DTO;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

namespace LorreVex.Report.API.Application
{
    public class SettingServiceQueries
    {
        private readonly ILogger _logger;

        public SettingServiceQueries(IServiceProvider _serviceProvider)
        {
            // GetRequiredService throws if no ILogger for this type is registered, so construction
            // fails early rather than at first use.
            _logger = _serviceProvider.GetRequiredService<ILogger<SettingServiceQueries>>();
        }

        /// <summary>
        /// validationSettingRevision is optional. When it is null, the revision parameter is left
        /// out of the query entirely.
        /// </summary>
        public async Task<DraftRevisionSet?> GetRevision(string settingServiceUrl, Guid configurationId, Guid validationSettingDraftId, int? validationSettingRevision)
        {
            var url = $"{settingServiceUrl}/api/v1/settings/configurations/{configurationId}/revision?validationSettingDraftId={validationSettingDraftId}";
            if (validationSettingRevision != null) {
                url += $"&validationSettingDraftRevision={validationSettingRevision}";
            }

            var response = await HttpClientHolder.HttpClient.GetAsync(url);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("failed to get draft setting from " + url);
            }

            using var stream = await response.Content.ReadAsStreamAsync();
            return await Utf8Json.JsonSerializer.DeserializeAsync<DraftRevisionSet>(stream, StandardResolver.CamelCase);
        }

        public async Task DownloadCustomizeTable(string settingServiceUrl, Guid settingConfigurationId, DraftRevisionSet revisions, string customizeFolder)
        {
            // Every draft id and revision in the query comes from revisions, so its Validation
            // entry and both extraction entries must be present. The customize utility pair is
            // appended only when CustomizeUtility is set.
            var url = $"{settingServiceUrl}/api/v1/settings/draft/export/{settingConfigurationId}";
            url += $"?validationSettingDraftId={revisions.Validation.DraftId}";
            url += $"&validationSettingDraftRevision={revisions.Validation.Revision}";
            url += $"&extractionSettingDraftIdForFirstModel={revisions.ExtractionForFirstModel.DraftId}";
            url += $"&extractionSettingDraftRevisionForFirstModel={revisions.ExtractionForFirstModel.Revision}";
            url += $"&extractionSettingDraftIdForSecondModel={revisions.ExtractionForSecondModel.DraftId}";
            url += $"&extractionSettingDraftRevisionForSecondModel={revisions.ExtractionForSecondModel.Revision}";
            if (revisions.CustomizeUtility != null) {
                url += $"&customizeUtilityDraftId={revisions.CustomizeUtility.DraftId}";
                url += $"&customizeUtilityDraftRevision={revisions.CustomizeUtility.Revision}";
            }

            var response = await HttpClientHolder.HttpClient.GetAsync(url);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("failed to get draft setting from " + url);
            }

            // The whole archive is first written to setting.zip in the target folder, replacing
            // any existing file, and it is left there after extraction.
            var filePath = Path.Combine(customizeFolder, "setting.zip");
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                using (var tempStream = new FileStream(filePath, FileMode.Create))
                {
                    await stream.CopyToAsync(tempStream);
                }
            }
            using (ZipArchive archive = ZipFile.OpenRead(filePath))
            {
                // Entries are matched on their full path, ignoring case, so only files at the
                // archive root with these exact names are found.
                var customize = archive.Entries.FirstOrDefault<ZipArchiveEntry>(x => x.FullName.Equals("customize_table.csv", StringComparison.OrdinalIgnoreCase));
                var customizeUtility = archive.Entries.FirstOrDefault<ZipArchiveEntry>(x => x.FullName.Equals("customize_utility.rb", StringComparison.OrdinalIgnoreCase));
                var parameterFile = archive.Entries.FirstOrDefault<ZipArchiveEntry>(x => x.FullName.Equals("cadvalidator.prm", StringComparison.OrdinalIgnoreCase));
                // Both required entries are checked before anything is extracted, so a missing
                // utility script means the table is not written either. The parameter file is
                // optional.
                if (customize == null)
                {
                    throw new Exception("customize_table.csv not found");
                }
                if (customizeUtility == null)
                {
                    throw new Exception("customize_utility.rb not found");
                }
                using (var stream = customize.Open())
                {
                    // FileMode.Create replaces any file of the same name already in the folder.
                    using (var tempStream = new FileStream(Path.Combine(customizeFolder, "customize_table.csv"), FileMode.Create))
                    {
                        await stream.CopyToAsync(tempStream);
                    }
                }
                using (var stream = customizeUtility.Open())
                {
                    using (var tempStream = new FileStream(Path.Combine(customizeFolder, "customize_utility.rb"), FileMode.Create))
                    {
                        await stream.CopyToAsync(tempStream);
                    }
                }
                if (parameterFile != null)
                {
                    using (var stream = parameterFile.Open())
                    {
                        using (var tempStream = new FileStream(Path.Combine(customizeFolder, "cadvalidator.prm"), FileMode.Create))
                        {
                            await stream.CopyToAsync(tempStream);
                        }
                    }
                }
            }
        }

        public async Task DownloadCustomizeUtility(string settingServiceUrl, Guid settingConfigurationId, string outputFolder)
        {
            var url = $"{settingServiceUrl}/api/v1/settings/draft/exportCustomizeUtility/{settingConfigurationId}";
            var response = await HttpClientHolder.HttpClient.GetAsync(url);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("failed to get draft setting from " + url);
            }

            // Unlike the archive export, this response body is saved as it is, straight to
            // customize_utility.rb in outputFolder, overwriting any existing copy.
            var filePath = Path.Combine(outputFolder, "customize_utility.rb");
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                using (var tempStream = new FileStream(filePath, FileMode.Create))
                {
                    await stream.CopyToAsync(tempStream);
                }
            }
        }

        /// <summary>
        /// revision is optional and is omitted from the query when null. The body is read as a
        /// sequence of LogicSnippet objects with camel-case names.
        /// </summary>
        public async Task<IEnumerable<LogicSnippet>?> GetMappingSettingLogicSnippets(string settingServiceUrl, Guid draftId, int? revision, string typeKey)
        {
            var url = $"{settingServiceUrl}/api/v1/settings/validation/draft/{draftId}/mappingSettingLogicSnippets?typeKey={typeKey}";
            if (revision != null) {
                url += $"&revision={revision}";
            }

            var response = await HttpClientHolder.HttpClient.GetAsync(url);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("failed to get draft setting from " + url);
            }

            using var stream = await response.Content.ReadAsStreamAsync();
            return await Utf8Json.JsonSerializer.DeserializeAsync<IEnumerable<LogicSnippet>>(stream, StandardResolver.CamelCase);
        }

        public async Task<ValidationConfiguration?> UploadCustomizeTable(string settingServiceUrl, string filePath, string name, string comment)
        {
            // The file stream stays open until PostAsync has sent the form, because the request
            // reads the part from it.
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                var form = new MultipartFormDataContent();

                var content = new StreamContent(stream);
                // The part is sent as form field file under the local file name, with the
                // octet-binary media type set explicitly.
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = Path.GetFileName(filePath)
                };
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-binary");
                form.Add(content, "file");

                // name and comment are URL-escaped, and a null for either is sent as an empty
                // value.
                var url = $"{settingServiceUrl}/api/v1/settings/import/?name={Uri.EscapeDataString(name ?? string.Empty)}&comment={Uri.EscapeDataString(comment ?? string.Empty)}";
                var response = await HttpClientHolder.HttpClient.PostAsync(url, form);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("failed to upload configuration file. " + url);
                }

                var body = await response.Content.ReadAsStringAsync();
                // Returns null when the body deserializes to nothing, such as a JSON null.
                return JsonConvert.DeserializeObject<ValidationConfiguration>(body);
            }
        }
    }
}
