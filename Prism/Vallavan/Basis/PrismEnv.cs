/*
 * Static description of where the product runs and where its files live. The target field selects
 * the environment, and many path properties branch on it. The installed Application resolves paths
 * relative to the executable's directory and exposes optional install, publisher and packaged-data
 * paths, while pipeline and command-line builds fall back to the source tree and fixed developer
 * locations. Optional results are FSharpOption values, where null stands for None. Per-user and
 * machine-wide folders are built from standard special folders plus the company and short product
 * names.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.FSharp.Core;
using static Vallavan.Basis.PrismTargetEnvironment;

namespace Vallavan.Basis;

#nullable enable


[AbstractClass]
[Sealed]
public abstract partial class PrismEnv
{   
  /// <summary>
  /// Defaults to PipelineCompiler, so every environment-dependent property below resolves developer
  /// locations until this is set to another environment.
  /// </summary>
  internal static PrismTargetEnvironment target = PrismTargetEnvironment.PipelineCompiler;
  internal static Trace<PrismEnv> trace = Tracers.trace<PrismEnv>();
  internal static Version productVersion = Assembly.GetExecutingAssembly().GetName().Version!;
  internal static bool isContinuousIntegration;
  internal static bool isPotentialEndUserEnvironment;
  /// <summary>
  /// Counter rather than flag: dialogs stay suppressed while any holder keeps it above zero, which
  /// lets suppressions nest.
  /// </summary>
  internal static int suppressExceptionDialogs;
  public static bool SuppressExceptionDialogs => suppressExceptionDialogs > 0;
  public static string ProductVersion => productVersion.ToString(3);
  public static Version FullProductVersion => productVersion;

  public static Version FeatureVersion(Version version) => 
    new Version(version.Major, version.Minor);
  public static string CompanyName => "Vallavan";
  public static string ProductName => "Prism for AL";
  public static PrismTargetEnvironment TargetEnvironment => target;
  public static bool IsContinuousIntegrationEnvironment => isContinuousIntegration;
  public static bool IsPotentialEndUserEnvironment => isPotentialEndUserEnvironment;
  public static int FirstLicenseWarningDays => 32;
  public static int SecondLicenseWarningDays => 16;
  public static string DevSolutionRoot
  {
    get
    {
      // Starts four levels above the base directory and walks up to the nearest folder named
      // "src", ignoring case. If the drive root is passed without a match, GetDirectoryName yields
      // null and the four-level ancestor is returned instead.
      var start = PathOperators.AncestorPath(4, AppContext.BaseDirectory);
      var current = start;
      while (!string.Equals("src", Path.GetFileName(current), StringComparison.OrdinalIgnoreCase) && current is not null)
        current = Path.GetDirectoryName(current);
      return current ?? start;
    }
  }

  public static string ProjectPath => PathOperators.AncestorPath(3, AppContext.BaseDirectory);
  /// <summary>
  /// Only the installed Application has an installation folder, which is the parent of the
  /// executable's directory.
  /// </summary>
  public static FSharpOption<string> InstallationPath => TargetEnvironment switch {
    PrismTargetEnvironment.Application => FSharpOption<string>.Some(PathOperators.AncestorPath(1, AppContext.BaseDirectory)),
    _ => null
  };
  public static FSharpOption<string> InstallationProgramName => 
    InstallationPath is var path && path is not null && Path.GetFileName(path.Value) is var programName
      ? FSharpOption<string>.Some(programName)
      : null; 
  /// <summary>
  /// Takes the text after the last underscore of the installation folder name, so "A_B_C" gives
  /// "C". A name with no underscore, a leading underscore only, or a trailing underscore gives
  /// None.
  /// </summary>
  public static FSharpOption<string> PublisherHash =>
    InstallationProgramName is var programName && programName is not null && programName.Value.LastIndexOf('_') is var indexOf && 
    indexOf is > 0 && programName.Value.Length > indexOf + 1 && programName.Value[(indexOf + 1)..] is var publisherHash
      ? FSharpOption<string>.Some(publisherHash) 
      : null;
  public static FSharpOption<string> PrismWindowsAppsPath =>
    TargetEnvironment switch {
      PrismTargetEnvironment.Application => FSharpOption<string>.Some(PathOperators.AncestorPath(2, AppContext.BaseDirectory)),
      _ => null
    };
  public static string ProductShortName => "PrismAL";
  public static FSharpOption<string> PrismWindowsAppsName =>
    PrismWindowsAppsPath is var path && path is not null && Path.GetFileName(path.Value) is var appsName
      ? FSharpOption<string>.Some(appsName)
      : null;
  public static string CommonApplicationDataPath =>
    Path.Join(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName), ProductShortName);

  public static string LocalApplicationDataPath =>
    Path.Join(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyName), ProductShortName);

  /// <summary>
  /// None whenever PublisherHash is None, which includes every non-Application environment.
  /// Otherwise the path is built under the user's Packages folder from the hash.
  /// </summary>
  public static FSharpOption<string> VirtualizedLocalApplicationDataPath =>
    PublisherHash is var hash && hash is not null && Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) is var root && 
    Path.Join(root, "Packages", "PrismForAL_" + hash.Value, "LocalCache","Local","Vallavan","PrismAL") is var path
      ? FSharpOption<string>.Some(path)
      : null;

  public static string DefaultVsCodeCmdPath => 
    Environment.ExpandEnvironmentVariables("%LocalAppData%\\Programs\\Microsoft VS Code\\bin\\Code.cmd");

  public static string MyDocumentsPath =>
    Path.Join(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), CompanyName), ProductShortName);
  public static string LocalApplicationDataMirrorPath =>
    Path.Join(MyDocumentsPath, "LocalApplicationDataMirror");

  public static string? JavaHome =>
    Environment.GetEnvironmentVariable("JAVA_HOME");

  public static string JavaDevHome => "C:\\Program Files\\jdk-25";
  /// <summary>
  /// InstallationPath.Value is read only in the Application case, where it is always Some. Other
  /// environments use the fixed developer JDK.
  /// </summary>
  public static string JavaExe => 
    TargetEnvironment switch {
      Application => Path.Join(InstallationPath.Value, "jdk", "bin", "java.exe"),
      _ => Path.Join(JavaDevHome, "bin", "java.exe")
    };
  
  public static string JavaDebugArgs => "-agentlib:jdwp=transport=dt_socket,server=y,suspend=n,address=5005";
  public static bool EnableJavaDebugging => false;
  public static string DefaultCodeUserPath => 
    Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Code", "User");

  public static string DefaultUserSettingsPath => Path.Join(DefaultCodeUserPath, "settings.json");

  /// <summary>
  /// Pipeline and command-line runs read legal files from the source tree. All other environments
  /// read them from the machine-wide data folder.
  /// </summary>
  public static string LegalPath => 
    TargetEnvironment switch {
      PipelineCompiler or CommandLineTool => Path.Join(DevSolutionRoot, "Prism.Msix", "Legal"),
      _ => Path.Join(CommonApplicationDataPath, "Legal")
    };

  public static string OpenJdkLegalPath => 
    TargetEnvironment switch {
      Application => Path.Join(InstallationPath.Value, "jdk", "legal"),
      _ => Path.Join("C:\\Program Files\\jdk-25", "legal")
    };
  
  /// <summary>
  /// True for any Windows build below 10.0.22000. It is also true on non-Windows systems, where the
  /// version check returns false.
  /// </summary>
  public static bool IsWindows10 => !OperatingSystem.IsWindowsVersionAtLeast(10,0,22000); 
  public static bool ForceFlushTelemetry => false;
  public static bool DisposeTelemetryProviders => false;
  /// <summary>
  /// Joins the user's domain name, the user name and WindowsProductDeviceId with underscores.
  /// </summary>
  public static string CustomMachineCode => 
    $"{Environment.UserDomainName}_{Environment.UserName}_{WindowsProductDeviceId}";
  
  public static FSharpOption<string> GetInformationalVersion(Assembly asm) => 
    asm.GetCustomAttribute<AssemblyInformationalVersionAttribute>() is { } v
      ? FSharpOption<string>.Some(v.InformationalVersion)
      : null;

  /// <summary>
  /// Returns everything after the first '+' of the informational version, so "1.2.3+abc" gives
  /// "abc". It gives None when the attribute is missing or contains no '+'.
  /// </summary>
  public static FSharpOption<string> GetAssemblySha(Assembly asm) => 
    GetInformationalVersion(asm) is {} version && version.Value is var text && text.Contains('+')
      ? FSharpOption<string>.Some(text.Remove(0, text.IndexOf('+') + 1))
      : null;
}
