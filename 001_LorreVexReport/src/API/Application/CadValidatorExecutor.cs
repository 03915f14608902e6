/*
 * Runs the cadvalidator batch scripts under a module folder as child processes, either to update a
 * preview from a configurator file or to score pairs of elements. Each public method starts a
 * background task that creates a Process, registers a cancellation callback that kills it, and
 * calls a matching Impl method. The Impl method writes an INI profile into the work folder and
 * fills in the command arguments. The shared executeProcessAndOutputLog then runs the process and
 * saves its output, and any nonzero exit code faults the returned task. Both runs use the same
 * fixed file names, so a later run in one work folder replaces the earlier run's files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LorreVex.Share.API.Application;
using LorreVex.Share.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace LorreVex.Report.API.Application
{
    public class CadValidatorExecutor
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Throws if no ILogger for this class is registered, because GetRequiredService fails on a
        /// missing service.
        /// </summary>
        public CadValidatorExecutor(IServiceProvider _serviceProvider)
        {
            _logger = _serviceProvider.GetRequiredService<ILogger<CadValidatorExecutor>>();
        }

        public Task UpdatePreview(string asfalisModuleFolder, string workFolder, string customizeFolder,
            string configuratorFilePath, string outputConfiguratorFilePath, CancellationToken cancellationToken)
        {

            // The token also goes to StartNew, so a token that is already cancelled before the
            // task runs cancels it without starting the delegate. The blocking wait on the process
            // runs inside this task, not on the caller.
            return Task.Factory.StartNew(() =>
            {
                using var process = new Process();
                using var registration = cancellationToken.Register(() =>
                {
                    // HasExited throws before Start; a cancel before the process starts is left
                    // to the token passed to StartNew.
                    try
                    {
                        if (!process.HasExited)
                        {
                            // Passing true kills the whole process tree, including any programs
                            // the batch script started. The method then sees the killed process's
                            // exit code, and a nonzero code surfaces as the failure exception
                            // below rather than as a cancellation.
                            process.Kill(true);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                });

                var rc = UpdatePreviewImpl(process, asfalisModuleFolder, workFolder, customizeFolder, configuratorFilePath, outputConfiguratorFilePath);

                // Unregister before the process is disposed so a late cancel cannot call Kill on a
                // disposed Process; if the run throws, disposing the registration does the same.
                registration.Unregister();

                // Because the exception is thrown inside the task, it faults the task and is
                // rethrown to the caller on await. For example, exit code 2 gives "cadvalidator
                // failed. rc=2, work=..." with the work folder.
                if (rc != 0)
                {
                    throw new Exception($"cadvalidator failed. rc={rc}, work={workFolder}");
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Leaves the input profile untouched. If cadvalidator.prm exists, its settings are copied
        /// into output_cadvalidator.prm and the two GEOMDIFF keys are overridden there. If it is
        /// absent, the output profile holds only those two keys.
        /// </summary>
        private int UpdatePreviewImpl(Process process, string asfalisModuleFolder, string workFolder, string customizeFolder,
            string configuratorFile, string outputConfiguratorFile)
        {
            var logPath = Path.Combine(workFolder, "output.log");

            // customize setting ini file
            var inputProfilePath = Path.Combine(workFolder, "cadvalidator.prm");
            var outputProfilePath = Path.Combine(workFolder, "output_cadvalidator.prm");
            var ini = new IniFile();
            if (File.Exists(inputProfilePath))
            {
                ini.Read(inputProfilePath, ANSICodePage.Encoding);
            }
            ini.SetConfig("GEOMDIFF", "CustomizeFolder", customizeFolder);
            ini.SetConfig("GEOMDIFF", "CreateConfiguratorFile", "1");
            ini.Write(outputProfilePath, ANSICodePage.Encoding);

            var programPath = Path.Combine(new string[] { asfalisModuleFolder, "tools", "win", "cadvalidator", "bin", "cadvalidator_by_configurator_file.bat" });

            process.StartInfo.FileName = programPath;
            // Each flag and its value form one argument with no space between them, for example
            // "-i" plus "C:\w\in.json" gives "-iC:\w\in.json".
            process.StartInfo.ArgumentList.Add("-i" + configuratorFile);
            process.StartInfo.ArgumentList.Add("-o" + outputConfiguratorFile);
            process.StartInfo.ArgumentList.Add("-c" + outputProfilePath);
            process.StartInfo.ArgumentList.Add("-l" + logPath);

            return executeProcessAndOutputLog(process, workFolder, "UpdatePreview");
        }

        public Task CalculateScoresForPairElements(string asfalisModuleFolder, string workFolder,
            string pairElementsPropertyListPath, string pairElementsScoresPath, string elementMapFilePath, CancellationToken cancellationToken)
        {

            return Task.Factory.StartNew(() =>
            {
                using var process = new Process();
                using var registration = cancellationToken.Register(() =>
                {
                    try
                    {
                        if (!process.HasExited)
                        {
                            process.Kill(true);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                });

                var rc = CalculateScoresForPairElementsImpl(process, asfalisModuleFolder, workFolder, pairElementsPropertyListPath, pairElementsScoresPath, elementMapFilePath);

                registration.Unregister();

                if (rc != 0)
                {
                    throw new Exception($"cadvalidator failed. rc={rc}, work={workFolder}");
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Unlike UpdatePreviewImpl, this reads no existing profile. It writes a new
        /// output_cadvalidator.prm whose CustomizeFolder is the work folder itself.
        /// </summary>
        private int CalculateScoresForPairElementsImpl(Process process, string asfalisModuleFolder, string workFolder,
            string pairElementsPropertyListPath, string pairElementsScoresPath, string elementMapFilePath)
        {
            var logPath = Path.Combine(workFolder, "output.log");

            var profile = Path.Combine(workFolder, "output_cadvalidator.prm");
            var ini = new IniFile();
            ini.SetConfig("GEOMDIFF", "CustomizeFolder", workFolder);
            ini.Write(profile, ANSICodePage.Encoding);

            var programPath = Path.Combine(new string[] { asfalisModuleFolder, "tools", "win", "cadvalidator", "bin", "calculate_scores_for_pair_elements.bat" });

            process.StartInfo.FileName = programPath;
            process.StartInfo.ArgumentList.Add("-i" + pairElementsPropertyListPath);
            // The -e argument is added only when an element map path is given. MappingScoreHandler
            // passes null when scoring components.
            if (elementMapFilePath != null)
            {
                process.StartInfo.ArgumentList.Add("-e" + elementMapFilePath);
            }
            process.StartInfo.ArgumentList.Add("-o" + pairElementsScoresPath);
            process.StartInfo.ArgumentList.Add("-c" + profile);
            process.StartInfo.ArgumentList.Add("-l" + logPath);

            return executeProcessAndOutputLog(process, workFolder, "CalculateScoresForPairElements");
        }

        /// <summary>
        /// Returns the raw exit code without checking it; the callers decide what counts as
        /// failure. Exceptions from Start propagate, and in that case no log files are written.
        /// </summary>
        private int executeProcessAndOutputLog(Process process, string workFolder, string taskNameForLog)
        {
            var psi = process.StartInfo;

            // Redirecting standard output and error requires UseShellExecute to be false.
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WorkingDirectory = workFolder;

            // Each output line is kept on its own line; the null that ends a stream adds nothing.
            var stdOut = new StringBuilder();
            psi.RedirectStandardOutput = true;
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) stdOut.AppendLine(e.Data); };

            var stdErr = new StringBuilder();
            psi.RedirectStandardError = true;
            process.ErrorDataReceived += (sender, e) => { if (e.Data != null) stdErr.AppendLine(e.Data); };

            // Used only for the log lines. For example, arguments "-ia" and "-ob" give path "-ia"
            // "-ob", each argument wrapped in quotes.
            var cmd = psi.FileName + " \"" + string.Join("\" \"", psi.ArgumentList) + "\"";
            _logger.LogInformation("{task} -- Start ({cmd})", taskNameForLog, cmd);
            var sw = new Stopwatch();
            sw.Start();
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The parameterless WaitForExit also waits for the redirected output to reach end of
            // stream, so both builders are complete when they are written below.
            process.WaitForExit();
            sw.Stop();
            var rc = process.ExitCode;
            // Elapsed time is logged in seconds, for example 2345 ms becomes 2.345.
            _logger.LogInformation("{task} -- End ({cmd}), rc={exitCode}, elapsed_time=({seconds})", taskNameForLog, cmd, rc, sw.ElapsedMilliseconds / 1000.0);

            // Both logs are overwritten on every run and are written whatever the exit code.
            File.WriteAllText(Path.Combine(workFolder, "stdout.log"), stdOut.ToString());
            File.WriteAllText(Path.Combine(workFolder, "stderr.log"), stdErr.ToString());

            return rc;
        }
    }
}
