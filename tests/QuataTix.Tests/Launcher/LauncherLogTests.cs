/*
 * Tests LauncherLog's file output: timestamped lines including exception text, and rolling the log
 * over to a .backup file once it reaches 200 lines. The constructor points XDG_DATA_HOME at a
 * fresh temporary folder, and Dispose restores the variable and deletes the folder. Because the
 * variable is process-wide, the collection runs these tests without parallelism.
 */
using System;
using System.IO;
using QuataTix.Launcher;
using Xunit;

namespace QuataTix.Tests.Launcher
{
    [CollectionDefinition("LocalApplicationData", DisableParallelization = true)]
    public class LocalApplicationDataCollection { }

    /// <summary>
    /// LauncherLog writes under LocalApplicationData, which on Linux follows XDG_DATA_HOME: each
    /// test points it at a temporary folder.
    /// </summary>
    [Collection("LocalApplicationData")]
    public class LauncherLogTests : IDisposable
    {
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string _dataHome = Directory.CreateTempSubdirectory().FullName;
        private readonly string _logPath;

        public LauncherLogTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            // This is the exact file the logger is expected to write under the redirected data
            // folder.
            _logPath = Path.Combine(_dataHome, "DravoNia", "QuataTixSchool", "Launcher", "Launcher.log");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            Directory.Delete(_dataHome, true);
        }

        [Fact]
        public void AppendWritesTimestampedLinesAndExceptions()
        {
            var log = new LauncherLog();
            log.Append("hello");
            log.AppendException(new InvalidOperationException("boom"));

            string text = File.ReadAllText(_logPath);
            Assert.StartsWith(DateTime.Now.ToShortDateString(), text);
            Assert.Contains(" : hello", text);
            Assert.Contains("boom", text);
        }

        [Fact]
        public void LogOf200LinesMovesToBackupAndRestarts()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_logPath));
            // The 200 null entries are written as 200 empty lines, the size at which the next
            // Append moves the log to .backup, replacing "older", and starts a new file that holds
            // only the new line.
            File.WriteAllLines(_logPath, new string[200]);
            File.WriteAllText(_logPath + ".backup", "older");

            new LauncherLog().Append("first");

            Assert.Equal(200, File.ReadAllLines(_logPath + ".backup").Length);
            string[] lines = File.ReadAllLines(_logPath);
            Assert.Single(lines);
            Assert.EndsWith(" : first", lines[0]);
        }
    }
}
