/*
 * Holds, in readonly fields set once by the constructor, the installed packages that were found
 * and whether an install is needed.
 */
using System.Collections.Generic;
using Windows.ApplicationModel;

namespace QuataTix.Launcher {
  public class DeploymentSituationInformation {
    public readonly IEnumerable<Package> InstalledPackages;

    public readonly bool NeedsInstall;

    public DeploymentSituationInformation(IEnumerable<Package> installedPackages, bool needsInstall) {
      InstalledPackages = installedPackages;
      NeedsInstall = needsInstall;
    }
  }
}
