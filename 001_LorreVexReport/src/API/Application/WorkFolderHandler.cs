/*
 * Runs caller work inside a fresh scratch folder and turns the outcome into a result object
 * instead of an exception. RunOnTempFolder creates a uniquely named folder under the configured
 * base and passes its path to the callback. It then deletes the folder and wraps either the value
 * or the error message in WorkFolderHandlerResult.
 */
using Microsoft.Extensions.Logging;

namespace LorreVex.Report.API.Application
{
    public class WorkFolderHandlerResult<T>
    {
        public bool Success { get; private set; }
        public T? Value { get; private set; }
        public string? FailedMessage { get; private set; }

        /// <summary>
        /// Private so that instances come only from Succeeded or Failed, which keep Success, Value
        /// and FailedMessage consistent.
        /// </summary>
        private WorkFolderHandlerResult()
        { }
        public static WorkFolderHandlerResult<T> Succeeded(T value)
        {
            return new WorkFolderHandlerResult<T> {
                Success = true,
                Value = value,
                FailedMessage = null
            };
        }
        public static WorkFolderHandlerResult<T> Failed(string message)
        {
            return new WorkFolderHandlerResult<T> {
                Success = false,
                Value = default,
                FailedMessage = message
            };
        }
    }

    public class WorkFolderHandler
    {
        private readonly ILogger _logger;

        private readonly string _workBaseFolder;
        public WorkFolderHandler(IServiceProvider _serviceProvider, string workBaseFolder)
        {
            _logger = _serviceProvider.GetRequiredService<ILogger<WorkFolderHandler>>();
            _workBaseFolder = workBaseFolder;
        }

        public async Task<WorkFolderHandlerResult<T>> RunOnTempFolder<T>(Func<string, Task<T>> func)
        {
            try
            {
                // A null or empty base setting falls back to a fixed folder under the system temp
                // path. A new GUID folder per call keeps concurrent runs apart.
                var baseFolder = string.IsNullOrEmpty(_workBaseFolder) ? Path.Combine(Path.GetTempPath(), "Elysium", "CvReport") : _workBaseFolder;

                var workFolder = Path.Combine(baseFolder, Guid.NewGuid().ToString());

                Directory.CreateDirectory(workFolder);
                var result = await func(workFolder);
                // Cleanup errors are logged and swallowed here, so a folder that cannot be deleted
                // does not turn a successful result into a failure.
                DeleteDirectoryIgnoringError(workFolder);
                return WorkFolderHandlerResult<T>.Succeeded(result);
            }
            catch (Exception e)
            {
                _logger.LogError("Failed to run on work folder: {Message}\n{StackTrace}", e.Message, e.StackTrace);
                return WorkFolderHandlerResult<T>.Failed(e.Message);
            }
        }

        private void DeleteDirectoryIgnoringError(string folder)
        {
            try
            {
                Directory.Delete(folder, true);
            }
            catch (Exception e)
            {
                _logger.LogError("Failed to delete folder: {Message}\n{StackTrace}", e.Message, e.StackTrace);
            }
            
        }
    }
}
