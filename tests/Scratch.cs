/*
 * The scratch folders the tests run in: DRIVERFORGE_DATA for SettingsStore, set before it is first
 * used, and the stand-in Windows machine (DRIVERFORGE_MACHINE) with stubs/ first on PATH.
 */
using System; using System.IO; using System.Runtime.CompilerServices; namespace DriverForgeUltimate.Tests;
static class Scratch{static readonly string Root=Path.Combine(Path.GetTempPath(),"driverforge-"+Guid.NewGuid().ToString("N"));public static readonly string Data=Path.Combine(Root,"data"),Machine=Path.Combine(Root,"machine");
[ModuleInitializer]internal static void Init(){var top=new DirectoryInfo(AppContext.BaseDirectory);while(!Directory.Exists(Path.Combine(top.FullName,"stubs")))top=top.Parent!;Environment.SetEnvironmentVariable("DRIVERFORGE_DATA",Data);Environment.SetEnvironmentVariable("DRIVERFORGE_MACHINE",Machine);Environment.SetEnvironmentVariable("PATH",Path.Combine(top.FullName,"stubs")+Path.PathSeparator+Environment.GetEnvironmentVariable("PATH"));}}
