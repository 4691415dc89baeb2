using System;
using DeviceId;
using App.SuspendableEvents;

namespace Vallavan.Basis;

/// Where the program runs: the target it was built for.
public enum PrismTargetEnvironment
{
  /// <summary>
  /// Tag casts these values, so renumbering changes every Tag.
  /// </summary>
  PipelineCompiler = 0,
  CommandLineTool = 1,
  Application = 2,
  ReleaseMilestone = 3,
  Debug = 4,
}

/// The union-style members that callers read from <see cref="PrismTargetEnvironment"/>.
public static class PrismTargetEnvironmentExtensions
{
  extension(PrismTargetEnvironment target)
  {
    public int Tag => (int)target;

    // Only these two targets count as production.
    public bool IsProduction => target is PrismTargetEnvironment.Application or PrismTargetEnvironment.ReleaseMilestone;
  }
}

/// The PRISM_AL_* environment variables, read with their defaults.
public static class EnvironmentVariables
{
  /// <summary>
  /// Any set value other than "1" or a true boolean turns this off, even when the default is on.
  /// </summary>
  public static bool ContinuousIntegration => IsSet(EnvironmentVar.PRISM_AL_CONTINUOUS_INTEGRATION);

  /// The variable's value as a flag ("1" or "true"), or its default when it is not set.
  public static bool IsSet(EnvironmentVar variable) =>
    Environment.GetEnvironmentVariable(variable.ToString()) is { } value
      ? value.Trim() == "1" || bool.TryParse(value, out var flag) && flag
      : variable.Default;
}

public abstract partial class PrismEnv
{
  internal static int initializationStage;

  // PrismEnv's F# file initialiser (target, trace, product version, CI setting) runs when PrismEnv is first used.
  static PrismEnv() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PrismEnvInitializer).TypeHandle);

  /// A fingerprint of this machine, from the Windows device id steps.
  public static string WindowsProductDeviceId
  {
    get
    {
      // A fresh builder on each read; all three steps feed the same builder before its string is
      // taken.
      var builder = new DeviceIdBuilder();
      var windows = new WindowsDeviceIdBuilder(builder);
      PrismEnvInitializer.AddWindowsDeviceIdStep.Invoke(windows);
      PrismEnvInitializer.AddMachineGuidStep.Invoke(windows);
      PrismEnvInitializer.AddRegistryProductIdStep.Invoke(windows);
      return builder.ToString();
    }
  }
}
