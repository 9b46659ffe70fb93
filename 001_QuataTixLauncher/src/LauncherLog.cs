/*
 * Writes timestamped lines to a Launcher.log under local app data, falling back to the console
 * when a debugger is attached or the file could not be set up. The constructor fixes the path and
 * rotates an oversized file once. After that, each Append or AppendException call opens the file,
 * writes one line and closes it.
 */
using QuataTix.Launcher.Properties;
using System;
using System.Diagnostics;
using System.IO;

namespace QuataTix.Launcher {
  public class LauncherLog {
    private readonly string _logFilePath;

    /// <summary>
    /// This is false when the path or the setup failed, and it does not change after construction.
    /// </summary>
    private bool _canWrite;

    public LauncherLog() {
      _logFilePath = GetLauncherLogPath();
      _canWrite = TrySetupLogFile(_logFilePath);
    }

    private static string GetLauncherLogPath() {
      try {
        string specialFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string dravoniaFolderPath = Path.Combine(specialFolderPath, "DravoNia", "QuataTixSchool", "Launcher");
        if (!Directory.Exists(dravoniaFolderPath)) {
          Directory.CreateDirectory(dravoniaFolderPath);
        }
        return Path.Combine(dravoniaFolderPath, "Launcher.log");
      } catch (Exception ex) {
        Console.WriteLine(ex);
        // An empty path makes TrySetupLogFile return false, which sends all logging to the
        // console.
        return string.Empty;
      }
    }

    private static bool TrySetupLogFile(string logFilePath) {
      if (string.IsNullOrEmpty(logFilePath)) {
        return false;
      }
      try {
        if (!File.Exists(logFilePath)) {
          File.CreateText(logFilePath).Close();
        } else {
          string[] lines = File.ReadAllLines(logFilePath);
          // A log of 200 or more lines is moved to Launcher.log.backup, replacing any older
          // backup, and the next Append recreates the log through AppendText.
          if (lines.Length >= 200) {
            string backupFilePath = logFilePath + ".backup";
            if (File.Exists(backupFilePath)) {
              File.Delete(backupFilePath);
            }
            File.Copy(logFilePath, backupFilePath);
            File.Delete(logFilePath);
          }
        }
      } catch (Exception ex) {
        Console.WriteLine(ex);
        return false;
      }
      return true;
    }

    public void Append(string logMessage) {
      if (Debugger.IsAttached || !_canWrite) {
        Console.WriteLine(logMessage);
      } else {
        try {
          using (StreamWriter writer = File.AppendText(_logFilePath)) {
            writer.WriteLine("{0} {1} : {2}",
              DateTime.Now.ToShortDateString(),
              DateTime.Now.ToLongTimeString(),
              logMessage);
          }
        } catch (Exception ex) {
          // A failed write is printed to the console and never thrown to the caller.
          Console.WriteLine(ex);
        }
      }
    }

    public void AppendException(Exception exception) {
      Append(string.Format(Resources.Exception, exception));
    }
  }
}
