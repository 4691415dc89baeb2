// Stand-in for the DeviceId.Windows package, which NuGet does not serve here: the Windows builder
// steps that PrismEnv's device fingerprint calls. On Windows they read the registry values the steps
// name; elsewhere the machine GUID is read from /etc/machine-id and the registry-only values add nothing.
using DeviceId.Components;
using Microsoft.Win32;

namespace DeviceId;

public sealed class WindowsDeviceIdBuilder
{
  public WindowsDeviceIdBuilder(DeviceIdBuilder baseBuilder) => BaseBuilder = baseBuilder;

  public DeviceIdBuilder BaseBuilder { get; }

  internal WindowsDeviceIdBuilder AddComponent(string name, string value)
  {
    if (!string.IsNullOrWhiteSpace(value))
      BaseBuilder.AddComponent(name, new DeviceIdComponent(value.Trim()));
    return this;
  }
}

public static class WindowsDeviceIdBuilderExtensions
{
  public static WindowsDeviceIdBuilder AddWindowsDeviceId(this WindowsDeviceIdBuilder builder) =>
    builder.AddComponent("WindowsDeviceId",
      ReadRegistry(@"SOFTWARE\Microsoft\SQMClient", RegistryView.Registry64, RegistryHive.LocalMachine, "MachineId"));

  public static WindowsDeviceIdBuilder AddMachineGuid(this WindowsDeviceIdBuilder builder) =>
    builder.AddComponent("MachineGuid", OperatingSystem.IsWindows()
      ? ReadRegistry(@"SOFTWARE\Microsoft\Cryptography", RegistryView.Registry64, RegistryHive.LocalMachine, "MachineGuid")
      : File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id") : null);

  public static WindowsDeviceIdBuilder AddRegistryValue(this WindowsDeviceIdBuilder builder, string keyName,
    RegistryView registryView, RegistryHive registryHive, string valueName) =>
    builder.AddComponent(valueName, ReadRegistry(keyName, registryView, registryHive, valueName));

  static string ReadRegistry(string keyName, RegistryView view, RegistryHive hive, string valueName)
  {
    if (!OperatingSystem.IsWindows())
      return null;
    using var root = RegistryKey.OpenBaseKey(hive, view);
    using var key = root.OpenSubKey(keyName);
    return key?.GetValue(valueName)?.ToString();
  }
}
