/*
 * Reads the package identity (name, version and publisher id) from a package.json under the
 * launcher's base directory. It compares that identity with the current user's installed packages
 * whose family name contains a fixed prefix, and from this decides whether to install and whether
 * to copy settings over from an older generation. Installation goes through the Windows
 * PackageManager, using the bundle and dependency files from the Appx folder next to the
 * executable. Launching goes through an application activation manager. The constructor loads the
 * included identity and a snapshot of the installed packages, which the later decision and
 * migration methods share, and most failures are logged, some also rethrown.
 */
using QuataTix.Launcher.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Data.Json;
using Windows.Management.Deployment;

namespace QuataTix.Launcher {
  public class DravoNiaPackageManager {
    private readonly PackageManager _packageManager;

    // See constraints below.
    // https://msdn.microsoft.com/en-us/library/windows/apps/dn424195
    private readonly string _includedSideloadingKitPath;

    private readonly LauncherLog _launcherLog;

    /// <summary>
    /// This filtered sequence is captured at construction, or is null when the user SID can't be
    /// read or the query throws; its Where filter runs again each time a method enumerates it.
    /// </summary>
    private readonly IEnumerable<Package> _installedPackages;

    /// <summary>
    /// The identity comes from the included package.json: Name carries the generation number after
    /// the prefix, and FamilyName is filled from the PublisherId field.
    /// </summary>
    public readonly PackageInformation IncludedPackageInformation;

    public DravoNiaPackageManager(LauncherLog launcherLog) {
      _launcherLog = launcherLog;
      _packageManager = new PackageManager();

      // The directory where the Launcher.exe exists.
      string baseFolderPath = AppDomain.CurrentDomain.BaseDirectory;
      // Package.appmanifest
      IncludedPackageInformation = LoadIncludedPackageInformation(baseFolderPath);
      // Appx folder that includes an appxbundle file.
      _includedSideloadingKitPath = Path.Combine(baseFolderPath, @"Appx");
      // This runs after IncludedPackageInformation is set; if package.json could not be loaded,
      // the constructor has already thrown.
      _installedPackages = SafeGetInstalledPackages();
    }

    private static string ReportPackageVersion(PackageVersion version) {
      return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }

    private static int ComparePackageVersions(PackageVersion left, PackageVersion right) {
      if (left.Major > right.Major) {
        return 1;
      }
      if (left.Major < right.Major) {
        return -1;
      }
      if (left.Minor > right.Minor) {
        return 1;
      }
      if (left.Minor < right.Minor) {
        return -1;
      }
      if (left.Build > right.Build) {
        return 1;
      }
      if (left.Build < right.Build) {
        return -1;
      }
      if (left.Revision > right.Revision) {
        return 1;
      }
      if (left.Revision < right.Revision) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Strips every occurrence of the prefix and compares the remainders as integers, so
    /// "&lt;prefix&gt;9" sorts before "&lt;prefix&gt;12" (9 &lt; 12) even though string order would
    /// put it after; int.Parse throws on a remainder that is not a number.
    /// </summary>
    private static int ComparePackageGenerations(string leftPackageName, string rightPackageName) {
      string leftName = leftPackageName.Replace("LorvoRia.51956F723A3DD.s", "");
      string rightName = rightPackageName.Replace("LorvoRia.51956F723A3DD.s", "");
      return int.Parse(leftName).CompareTo(int.Parse(rightName));
    }

    /// <summary>
    /// Uses the same stripping as above but with TryParse, so a name whose remainder is not an
    /// integer gives false instead of throwing.
    /// </summary>
    private static bool CanParsePackageGeneration(string packageName) {
      return int.TryParse(packageName.Replace("LorvoRia.51956F723A3DD.s", ""), out _);
    }

    /// <summary>
    /// Serves as the sort key for picking the newest generation and is called only on names already
    /// accepted by CanParsePackageGeneration.
    /// </summary>
    private static int GetPackageGeneration(string packageName) {
      return int.Parse(packageName.Replace("LorvoRia.51956F723A3DD.s", ""));
    }

    private static PackageInformation ParsePackageInformation(string jsonString) {
      if (string.IsNullOrEmpty(jsonString)) {
        throw new ArgumentException("jsonString is null or empty.");
      }

      // Sanitize json string.
      string[] names = {"Name", "Version", "PublisherId"};
      // If a field name never appears in double quotes, every occurrence of it is wrapped in
      // quotes, so {Name: "X"} becomes {"Name": "X"}; input that is already quoted is left as it
      // is.
      string sanitizedJson = jsonString;
      foreach (string name in names) {
        string pattern = $"\"{name}\"";
        if (!Regex.IsMatch(sanitizedJson, pattern)) {
          sanitizedJson = Regex.Replace(sanitizedJson, name, "\"$&\"");
        }
      }

      var json = JsonObject.Parse(sanitizedJson);
      // A missing Name or PublisherId gives an empty string rather than throwing.
      string packageName = json.GetNamedString("Name", string.Empty);
      string familyName = json.GetNamedString("PublisherId", string.Empty);
      var versionValue = json.GetNamedString("Version", "0.0.0.0").Split('.').Select(item => Convert.ToUInt16(item)).ToArray();
      var version = new PackageVersion();
      // A version with other than four parts, such as "1.2", keeps the default PackageVersion.
      if (versionValue.Length == 4) {
        version = new PackageVersion {
          Major = versionValue[0],
          Minor = versionValue[1],
          Build = versionValue[2],
          Revision = versionValue[3]
        };
      }
      return new PackageInformation(packageName, version, familyName);
    }

    // DravoNia Note School's settings.dat file stores
    // a launcher json file path that will be loaded on launch.
    private static string GetPackageSettingsFilePath(string packageFamilyName) {
      // Builds %LOCALAPPDATA%\Packages\<family name>\Settings\settings.dat for the given package
      // family.
      Environment.SpecialFolder folder = Environment.SpecialFolder.LocalApplicationData;
      string localSpecialFolderPath = Environment.GetFolderPath(folder);
      return Path.Combine(
        localSpecialFolderPath,
        @"Packages",
        packageFamilyName,
        @"Settings",
        @"settings.dat");
    }

    private static string GetIncludedPackageJson(string applicationRootFolderPath) {
      // Searches the whole tree under the root folder and takes the first package.json found;
      // Directory.GetFiles promises no order, so with several copies the pick is not fixed.
      string packageJsonPath = Directory.GetFiles(applicationRootFolderPath, "package.json", SearchOption.AllDirectories).FirstOrDefault();
      if (string.IsNullOrEmpty(packageJsonPath)) {
        throw new FileNotFoundException("Could not find an included package.json file.");
      }
      return File.ReadAllText(packageJsonPath);
    }

    public bool TryMigrateSettingsFile() {
      // Finds the newest installed generation by dropping names without a numeric suffix and
      // sorting the rest by generation, descending; the result is null when _installedPackages is
      // null or nothing remains.
      var latestPackage = _installedPackages?
        .Where((item) => CanParsePackageGeneration(item.Id.Name))
        .OrderByDescending((item) => GetPackageGeneration(item.Id.Name))
        .DefaultIfEmpty(null)
        .FirstOrDefault();
      if (latestPackage == null) {
        _launcherLog.Append(Resources.CouldNotFindPreviousSettingsFile);
        return false;
      }
      var srcFamilyName = latestPackage.Id.FamilyName;
      var dstFamilyName = IncludedPackageInformation.FamilyName;
      try {
        // We follow https://msdn.microsoft.com/library/system.io.file.copy(v=vs.110).aspx
        File.Copy(GetPackageSettingsFilePath(srcFamilyName), GetPackageSettingsFilePath(dstFamilyName), true);
        _launcherLog.Append(string.Format(Resources.CopiedAppSettingsFile, srcFamilyName));
        return true;
      } catch (Exception exception) {
        _launcherLog.Append(string.Format(Resources.CouldNotCopyAppSettingsFile, srcFamilyName));
        _launcherLog.AppendException(exception);
        return false;
      }
    }

    /// <summary>
    /// Migration is needed only when a newest installed generation exists and belongs to a
    /// different family than the included package: with installed generations 2 and 4, where 4 is
    /// in another family, the result is true.
    /// </summary>
    public bool DetermineSettingsMigrationNecessity() {
      // https://msdn.microsoft.com/en-us/library/jj886449.aspx
      var latestPackage = _installedPackages?
        .Where(item => CanParsePackageGeneration(item.Id.Name))
        .OrderByDescending(item => GetPackageGeneration(item.Id.Name))
        .DefaultIfEmpty(null)
        .FirstOrDefault();
      return latestPackage != null && latestPackage.Id.FamilyName != IncludedPackageInformation.FamilyName;
    }

    public bool DetermineInstallationNecessity() {
      // Queries the packages again rather than using the constructor snapshot, and treats a failed
      // user lookup or query as needing installation.
      if (!TryGetInstalledDravoNiaPackages(out IEnumerable<Package> packages)) {
        return true;
      }
      foreach (var item in packages) {
        // An installed name with no number after the prefix has no generation and is skipped.
        if (!CanParsePackageGeneration(item.Id.Name)) {
          continue;
        }
        if (ComparePackageGenerations(item.Id.Name, IncludedPackageInformation.Name) == 0) {
          if (ComparePackageVersions(item.Id.Version, IncludedPackageInformation.Version) >= 0) {
            return false;
          }
        }
        continue;
      }
      return true;
    }

    // https://msdn.microsoft.com/en-us/library/windows/apps/jj674051
    public Task<DeploymentResult> AddPackageAsync(
      string packagePath,
      IEnumerable<string> dependencyPaths,
      IProgress<DeploymentProgress> progress,
      CancellationToken cancellationToken) {
      // new Uri needs an absolute path, so a relative one throws UriFormatException before
      // anything is deployed.
      Uri packageUri = new Uri(packagePath);
      _launcherLog.Append(string.Format(Resources.PackagePath, packagePath));
      List<Uri> dependencyUriList = new List<Uri>();
      foreach (string dependencyPath in dependencyPaths) {
        dependencyUriList.Add(new Uri(dependencyPath));
        _launcherLog.Append(string.Format(Resources.DependencyPath, dependencyPath));
      }
      // ForceApplicationShutdown lets the deployment close running processes of the package rather
      // than fail while the package is in use.
      var options = DeploymentOptions.ForceApplicationShutdown;
      var packageManagerProgress = _packageManager.AddPackageAsync(packageUri, dependencyUriList, options);
      // Forwards progress to the caller's IProgress, and cancelling the token cancels the
      // deployment.
      return packageManagerProgress.AsTaskDravoNia(cancellationToken, progress);
    }

    public IEnumerable<string> GetIncludedDependencyPaths() {
      try {
        var dependencyPathList = new List<string>();
        // The expected layout is Appx\Dependencies holding architecture-neutral .appx files, plus
        // an x86 or x64 subfolder whose files are all taken.
        string baseDependencyFolderPath = Path.Combine(_includedSideloadingKitPath, "Dependencies");
        if (!Directory.Exists(baseDependencyFolderPath)) {
          throw new Exception(Resources.CouldNotFindDependenciesFolder);
        }

        // Directory "Dependencies" contains files that are architecture independent.
        dependencyPathList.AddRange(Directory.GetFiles(baseDependencyFolderPath, "*.appx"));

        // Directory "x64" | "x86" contains files that are architecture dependent.
        bool x86Exists = Directory.Exists(Path.Combine(baseDependencyFolderPath, "x86"));
        bool x64Exists = Directory.Exists(Path.Combine(baseDependencyFolderPath, "x64"));
        // Picks the subfolder by operating-system bitness only, so a 64-bit system with only an
        // x86 folder, or a 32-bit system with only an x64 folder, reaches the throw.
        if (!Environment.Is64BitOperatingSystem && x86Exists) {
          dependencyPathList.AddRange(Directory.GetFiles(Path.Combine(baseDependencyFolderPath, "x86")));
        } else if (Environment.Is64BitOperatingSystem && x64Exists) {
          dependencyPathList.AddRange(Directory.GetFiles(Path.Combine(baseDependencyFolderPath, "x64")));
        } else {
          throw new Exception("Could not find correct dependencies.");
        }
        return dependencyPathList.ToArray();
      } catch (Exception ex) {
        // Logs the exception and rethrows it so the caller still sees the failure.
        _launcherLog.AppendException(ex);
        throw;
      }
    }

    // QuataTix_11.60.1.0_x86_x64_bundle.appxbundle
    public string GetIncludedAppxBundlePath() {
      try {
        if (!Directory.Exists(_includedSideloadingKitPath)) {
          throw new FileNotFoundException("Could not find an included Appx folder.");
        }
        string version = ReportPackageVersion(IncludedPackageInformation.Version);
        string query = $"*{version}*.appxbundle";
        // Gives null when no file matches, which turns into the FileNotFoundException below.
        string bundlePath = Directory.GetFiles(_includedSideloadingKitPath, query).DefaultIfEmpty(null).FirstOrDefault();
        if (bundlePath == null) {
          throw new FileNotFoundException($"Could not find an included .appxbundle file matching query \"{query}\".");
        }
        return bundlePath;
      } catch (Exception ex) {
        _launcherLog.AppendException(ex);
        throw;
      }
    }

    public async Task LaunchApplicationAsync(IApplicationActivationManager appActivationManager, string amuid) {
      _launcherLog.Append(Resources.Starting);
      uint pid;
      // ActivateApplication yields an HRESULT, where a negative value means failure, and pid
      // receives the started process id.
      var hr = appActivationManager.ActivateApplication(amuid, null, ActivateOptions.None, out pid).ToInt32();
      if (hr < 0) {
        _launcherLog.Append(string.Format("[Error] ActivateApplication returned {0}", hr));
        throw new Exception($"Failed to launch. HRESULT={hr}");
      }
      // Waits up to 15 seconds on a pool thread for the new process to become idle, so the
      // awaiting caller is not blocked; a timeout only logs a warning, but GetProcessById throws
      // if the process has already exited.
      var result = await Task.Run(() => Process.GetProcessById((int)pid).WaitForInputIdle(milliseconds: 15000));
      if (!result) {
        _launcherLog.Append("[Warn] WaitForInputIdle failed");
      }
      _launcherLog.Append(Resources.Started);
    }
    
    public void SynchronizeLoginSettingsFile() {
      try {
        // The settings.json in the Appx folder decides the outcome: if present it overwrites the
        // one in the package's LocalState, though only when that folder already exists; if absent,
        // the copies in LocalState and under the Pictures folder are deleted.
        string includedSettingsFilePath = Path.Combine(_includedSideloadingKitPath, "settings.json");
        string localFolderPath = Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
          "Packages",
          IncludedPackageInformation.FamilyName,
          "LocalState");
        if (File.Exists(includedSettingsFilePath)) {
          _launcherLog.Append(Resources.SettingsJsonFound);
          if (Directory.Exists(localFolderPath)) {
            _launcherLog.Append(string.Format(Resources.CopyingSettingsJsonToLocalStateFolder, localFolderPath));
            File.Copy(includedSettingsFilePath, Path.Combine(localFolderPath, "settings.json"), true);
          }
        } else {
          _launcherLog.Append(Resources.SettingsJsonNotFound);
          if (File.Exists(Path.Combine(localFolderPath, "settings.json"))) {
            _launcherLog.Append(string.Format(Resources.RemovingSettingsJson, localFolderPath));
            File.Delete(Path.Combine(localFolderPath, "settings.json"));
          }
          string removingFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
            "_QuataTixSchool",
            "settings.json");
          if (File.Exists(removingFilePath)) {
            _launcherLog.Append(string.Format(Resources.RemovingSettingsJson, removingFilePath));
            File.Delete(removingFilePath);
          }
        }
      } catch (Exception ex) {
        // Any error is logged and swallowed, so the caller carries on.
        _launcherLog.AppendException(ex);
      }
    }

    private bool TryGetInstalledDravoNiaPackages(out IEnumerable<Package> packages) {
      try {
        // https://blogs.msdn.microsoft.com/windowsappdev/2016/08/29/three-common-mistakes-when-using-desktop-bridge-part-2/
        string userId = WindowsIdentity.GetCurrent().User?.Value;
        if (string.IsNullOrEmpty(userId)) {
          _launcherLog.Append(Resources.CouldNotGetUserInfo);
          packages = null;
          return false;
        }

        packages = _packageManager
          .FindPackagesForUser(userId)?
          .Where(package => package.Id.FamilyName.Contains("LorvoRia.51956F723A3DD.s"));
        return true;
      } catch (Exception ex) {
        _launcherLog.AppendException(ex);
        packages = null;
        return false;
      }
    }

    /// <summary>
    /// Does the same query as TryGetInstalledDravoNiaPackages but returns null on failure.
    /// </summary>
    private IEnumerable<Package> SafeGetInstalledPackages() {
      try {
        // https://blogs.msdn.microsoft.com/windowsappdev/2016/08/29/three-common-mistakes-when-using-desktop-bridge-part-2/
        string userId = WindowsIdentity.GetCurrent().User?.Value;
        if (string.IsNullOrEmpty(userId)) {
          _launcherLog.Append(Resources.CouldNotGetUserInfo);
          // A null result makes both migration checks behave as if no earlier package exists.
          return null;
        }
        return _packageManager
          .FindPackagesForUser(userId)?
          .Where(package => package.Id.FamilyName.Contains("LorvoRia.51956F723A3DD.s"));
      } catch (Exception ex) {
        _launcherLog.AppendException(ex);
        return null;
      }
    }

    private PackageInformation LoadIncludedPackageInformation(string applicationRootFolderPath) {
      try {
        // A missing package.json or a parse failure is logged and rethrown, which makes the
        // constructor throw.
        return ParsePackageInformation(GetIncludedPackageJson(applicationRootFolderPath));
      } catch (Exception ex) {
        _launcherLog.AppendException(ex);
        throw;
      }
    }
  }
}
