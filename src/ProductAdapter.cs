/*
 * Gathers driver and device evidence from Windows and runs the maintenance actions offered in the
 * fixed tool list. ScanAsync queries PowerShell CIM classes and pnputil and turns the results into
 * Findings. Each device-related finding carries an Encode'd "DEVICE::device::inf" Path. RunAsync
 * later Decodes that Path from the selected finding and dispatches by tool id to a static helper.
 * Most helpers reject a blank device or INF before calling pnputil, PowerShell or the shell. Any
 * exception in either entry point becomes a failed result or snapshot error instead of
 * propagating.
 */
using System; using System.Collections.Generic; using System.Diagnostics; using System.IO; using System.Linq; using System.Text.Json; using System.Threading; using System.Threading.Tasks; namespace DriverForgeUltimate; public sealed class ProductAdapter:IProductAdapter{public string Product=>"DriverForge Ultimate";public string Brand=>"DRIVERFORGE";public string Tagline=>"Signed-driver inventory, device faults, Driver Store evidence, backup and guarded PnP controls";public string InventoryTitle=>"DRIVER & DEVICE COMMAND CENTER";public IReadOnlyList<ToolSpec> Tools=>new[]{new ToolSpec("scan-devices","Rescan hardware","Requests the supported Windows Plug and Play device rescan.",false,true),new ToolSpec("device-details","Inspect selected device","Reports hardware IDs, compatible IDs, service, manufacturer, class and live Config Manager status.",false,false),new ToolSpec("compatible-drivers","List compatible drivers","Uses pnputil to enumerate matching and installed drivers for the selected device instance.",false,false),new ToolSpec("signature-evidence","Verify selected driver files","Reports Authenticode status and SHA-256 for driver files Windows associates with the selected device.",false,false),new ToolSpec("driver-store-report","Export Driver Store report","Writes pnputil's full third-party package and file inventory to a dated evidence file.",false,false),new ToolSpec("export-selected","Back up selected driver","Exports the selected published INF package from the Driver Store to DriverForge data.",false,true),new ToolSpec("export-all","Back up all third-party drivers","Exports all third-party Driver Store packages. This may require significant disk space.",true,true),new ToolSpec("disable-device","Disable selected device","Disables only the selected PnP device instance.",true,true),new ToolSpec("enable-device","Enable selected device","Enables only the selected PnP device instance.",true,true),new ToolSpec("restart-device","Restart selected device","Requests a Plug and Play restart for the selected device instance.",true,true),new ToolSpec("remove-driver","Remove selected driver package","Requests removal of the selected OEM INF with device uninstall. Windows can refuse packages still in use.",true,true),new ToolSpec("install-folder","Install drivers from configured folder","Adds INF files from Settings Root / scope and installs applicable matches.",true,true),new ToolSpec("create-restore-point","Create driver restore point","Requests a Windows System Restore checkpoint before wider driver maintenance.",true,true),new ToolSpec("open-hardware-settings","Open hardware settings","Opens the official Windows System Properties hardware page.",false,false),new ToolSpec("open-device-manager","Open Device Manager","Opens the official Windows Device Manager.",false,false)};
/// <summary>
/// The whole scan sits in one try, so an exception stops the later sections but keeps the findings
/// already added and records the message in snapshot.Error.
/// </summary>
public async Task<ScanSnapshot> ScanAsync(ForgeSettings settings,CancellationToken ct=default){var snapshot=new ScanSnapshot();try{
// ConvertTo-Json -Compress emits an array for several rows but a bare object for one row; Parse
// accepts both shapes. CIM gives DriverDate as a DateTime, so it is sent as yyyyMMdd text.
var driverCommand="Get-CimInstance Win32_PnPSignedDriver|Select-Object DeviceName,DeviceClass,Manufacturer,DriverProviderName,DriverVersion,@{n='DriverDate';e={'{0:yyyyMMdd}' -f $_.DriverDate}},InfName,IsSigned,Signer,DeviceID|ConvertTo-Json -Compress";
// Cancellation is checked per driver row here, but the later sections rely only on the token
// passed to each command.
foreach(var driver in Parse(await Command.Ps(driverCommand,ct))){ct.ThrowIfCancellationRequested();var device=S(driver,"DeviceName","Unnamed device");var signed=B(driver,"IsSigned");var inf=S(driver,"InfName","Unknown INF");var instance=S(driver,"DeviceID","");
// Provider falls back to Manufacturer and then to a fixed text, so a row missing both still gets a
// readable label.
var provider=S(driver,"DriverProviderName",S(driver,"Manufacturer","Unknown provider"));var version=S(driver,"DriverVersion","Unknown version");var date=DriverDate(S(driver,"DriverDate",""));var signer=S(driver,"Signer",signed?"Signed (signer unavailable)":"Not signed");
// Signed drivers get risk "Normal" and unsigned ones "Review"; the Path keeps both instance ID and
// INF so device tools and INF tools can use the same finding.
snapshot.Findings.Add(new Finding("Drivers",device,signed?"Signed":"Unsigned",$"{version} • {date}",$"{provider} • {signer} • {inf}",Encode(instance,inf),signed?"Normal":"Review"));}
var problemCommand="Get-CimInstance Win32_PnPEntity|Where-Object {$_.ConfigManagerErrorCode -ne 0}|Select-Object Name,PNPClass,DeviceID,ConfigManagerErrorCode,Status|ConvertTo-Json -Compress";
foreach(var device in Parse(await Command.Ps(problemCommand,ct))){var code=I(device,"ConfigManagerErrorCode");snapshot.Findings.Add(new Finding("Device problems",S(device,"Name","Unknown device"),"Problem",$"Code {code} • {S(device,"Status","Unknown")}","Windows Config Manager reported a non-zero device problem code. Use Device Manager for the official explanation and recovery options.",Encode(S(device,"DeviceID",""),""),code==22?"Warning":"Review"));}
// The package count is the number of output lines that begin with "Published Name" after leading
// spaces are trimmed, which is one line per package in pnputil's listing.
var store=await Command.Run("pnputil.exe","/enum-drivers",ct);var count=store.Output.Split('\n').Count(x=>x.TrimStart().StartsWith("Published Name",StringComparison.OrdinalIgnoreCase));
// The count is still shown when the command fails, and the detail switches to the command's own
// message.
snapshot.Findings.Add(new Finding("Driver Store","Third-party packages",store.Success?"Available":"Unavailable",count.ToString(),store.Success?"Count measured from pnputil /enum-drivers.":store.Message,"pnputil /enum-drivers",store.Success?"Info":"Warning"));
// Counts INF files in every subfolder of the backup folder, so each timestamped export folder made
// by Export is included.
snapshot.Findings.Add(new Finding("Recovery","Driver backup folder",Directory.Exists(Backups)?"Available":"Not created",Directory.Exists(Backups)?Directory.EnumerateFiles(Backups,"*.inf",SearchOption.AllDirectories).Count()+" INF files":"Run a backup tool","Driver packages exported by supported pnputil commands.",Backups,"Info"));
// Added only when Root is set; a set but missing folder is reported as "Missing" with risk
// "Warning" rather than skipped.
if(!string.IsNullOrWhiteSpace(settings.Root))snapshot.Findings.Add(new Finding("Install source","Configured driver folder",Directory.Exists(settings.Root)?"Ready":"Missing",settings.Root,"Only INF packages in this explicitly configured folder are considered by Install drivers.",settings.Root,Directory.Exists(settings.Root)?"Info":"Warning"));
}catch(Exception ex){snapshot.Error=ex.Message;}return snapshot;}
/// <summary>
/// Decode gives ("","") for a null target or any Path not in the encoded form, so device tools then
/// return their "select" message. An unknown id returns a failed result instead of throwing.
/// </summary>
public async Task<ToolResult> RunAsync(string toolId,Finding? target,ForgeSettings settings,CancellationToken ct=default){try{var (device,inf)=Decode(target?.Path);return toolId switch{"scan-devices"=>await Command.Run("pnputil.exe","/scan-devices",ct),"device-details"=>await DeviceDetails(device,ct),"compatible-drivers"=>await Device("/enum-devices /instanceid",device,ct,"/drivers"),"signature-evidence"=>await SignatureEvidence(device,ct),"driver-store-report"=>await DriverStoreReport(ct),"export-selected"=>await Export(inf,ct),"export-all"=>await Export("*",ct),"disable-device"=>await Device("/disable-device",device,ct),"enable-device"=>await Device("/enable-device",device,ct),"restart-device"=>await Device("/restart-device",device,ct),"remove-driver"=>await Remove(inf,ct),"install-folder"=>await Install(settings.Root,ct),"create-restore-point"=>await CreateRestorePoint(ct),"open-hardware-settings"=>Open("SystemPropertiesHardware.exe","Windows hardware settings opened."),"open-device-manager"=>OpenDeviceManager(),_=>new ToolResult(false,"Unknown tool.","")};}catch(Exception ex){return new ToolResult(false,ex.Message,"");}}
/// <summary>
/// Each export goes to a new folder named from the local time to the second, created before pnputil
/// runs; two exports within the same second share a folder. On success the folder path is put
/// before pnputil's output.
/// </summary>
static async Task<ToolResult> Export(string? inf,CancellationToken ct){if(string.IsNullOrWhiteSpace(inf))return new ToolResult(false,"Select a driver finding with a published INF first.","");var destination=Path.Combine(Backups,DateTime.Now.ToString("yyyyMMdd-HHmmss"));Directory.CreateDirectory(destination);var result=await Command.Run("pnputil.exe",$"/export-driver \"{inf}\" \"{destination}\"",ct);return result.Success?new ToolResult(true,"Driver package export completed.",destination+Environment.NewLine+result.Output):result;}
/// <summary>
/// The suffix is appended after the quoted instance ID, so "/enum-devices /instanceid" plus
/// "/drivers" builds one command. Trim drops the trailing space when the suffix is empty.
/// </summary>
static async Task<ToolResult> Device(string action,string? device,CancellationToken ct,string suffix=""){if(string.IsNullOrWhiteSpace(device))return new ToolResult(false,"Select a device finding first.","");return await Command.Run("pnputil.exe",$"{action} \"{device}\" {suffix}".Trim(),ct);}
/// <summary>
/// Single quotes are doubled because the ID is placed inside a single-quoted PowerShell literal,
/// where '' stands for one quote.
/// </summary>
static async Task<ToolResult> DeviceDetails(string? device,CancellationToken ct){if(string.IsNullOrWhiteSpace(device))return new ToolResult(false,"Select a device finding first.","");var id=device.Replace("'","''");var script="Get-CimInstance Win32_PnPEntity|Where-Object{$_.DeviceID -eq '"+id+"'}|Select-Object Name,Manufacturer,PNPClass,Service,Status,ConfigManagerErrorCode,HardwareID,CompatibleID,Present,PowerManagementSupported|Format-List";
// Empty output means no entity matched the ID and is reported as a failure, not as empty details.
var output=await Command.Ps(script,ct);return string.IsNullOrWhiteSpace(output)?new ToolResult(false,"Windows returned no matching device details.",""):new ToolResult(true,"Device details collected.",output.Trim());}
static async Task<ToolResult> SignatureEvidence(string? device,CancellationToken ct){if(string.IsNullOrWhiteSpace(device))return new ToolResult(false,"Select a device finding first.","");var id=device.Replace("'","''");
// The script returns nothing when no signed-driver row matches. It keeps DriverName and DriverPath
// only when they are non-empty and Test-Path finds them, removes duplicates, and then emits path,
// SHA-256, signature status and signer subject for each file.
var script="$d=Get-CimInstance Win32_PnPSignedDriver|Where-Object{$_.DeviceID -eq '"+id+"'};if(!$d){return};$files=@($d.DriverName,$d.DriverPath)|Where-Object{$_ -and (Test-Path $_)}|Select-Object -Unique;$(foreach($f in $files){$h=Get-FileHash -Algorithm SHA256 -LiteralPath $f;$s=Get-AuthenticodeSignature -LiteralPath $f;[pscustomobject]@{Path=$f;SHA256=$h.Hash;Signature=$s.Status;Signer=$s.SignerCertificate.Subject}})|Format-List";
// Empty output covers both no matching device and no existing file, and both give the same failure
// message.
var output=await Command.Ps(script,ct);return string.IsNullOrWhiteSpace(output)?new ToolResult(false,"Windows exposed no directly hashable driver file for this device.",""):new ToolResult(true,"Driver-file signature evidence collected.",output.Trim());}
/// <summary>
/// The full /enum-drivers /files output is written to a new timestamped text file under Evidence;
/// on failure the pnputil result is returned unchanged and no file is written.
/// </summary>
static async Task<ToolResult> DriverStoreReport(CancellationToken ct){var result=await Command.Run("pnputil.exe","/enum-drivers /files",ct);if(!result.Success)return result;var folder=Path.Combine(SettingsStore.DataDirectory,"Evidence");Directory.CreateDirectory(folder);var file=Path.Combine(folder,$"driver-store-{DateTime.Now:yyyyMMdd-HHmmss}.txt");File.WriteAllText(file,result.Output);return new ToolResult(true,"Driver Store report exported.",file);}
/// <summary>
/// -ErrorAction Stop makes a failed Checkpoint-Computer surface as a failure. The failed result
/// then carries a fixed explanation and keeps the command output as detail.
/// </summary>
static async Task<ToolResult> CreateRestorePoint(CancellationToken ct){var result=await Command.Run("powershell.exe","-NoProfile -ExecutionPolicy Bypass -Command \"Checkpoint-Computer -Description 'DriverForge Ultimate' -RestorePointType DEVICE_DRIVER_INSTALL -ErrorAction Stop\"",ct);return result.Success?new ToolResult(true,"Driver restore point requested successfully.",result.Output):new ToolResult(false,"Windows could not create the restore point. System Protection may be disabled or the checkpoint interval may apply.",result.Output);}
/// <summary>
/// Only INF names starting with "oem" (any case) are passed on; /uninstall also removes the driver
/// from devices that use it.
/// </summary>
static async Task<ToolResult> Remove(string? inf,CancellationToken ct){if(string.IsNullOrWhiteSpace(inf)||!inf.StartsWith("oem",StringComparison.OrdinalIgnoreCase))return new ToolResult(false,"Select a third-party OEM INF driver first.","");return await Command.Run("pnputil.exe","/delete-driver \""+inf+"\" /uninstall",ct);}
/// <summary>
/// Requires the folder to exist and to hold at least one INF somewhere below it. The wildcard is
/// built from the full path so /subdirs searches from the configured root.
/// </summary>
static async Task<ToolResult> Install(string? folder,CancellationToken ct){if(string.IsNullOrWhiteSpace(folder)||!Directory.Exists(folder))return new ToolResult(false,"Configure an existing driver folder in Settings Root / scope first.","");if(!Directory.EnumerateFiles(folder,"*.inf",SearchOption.AllDirectories).Any())return new ToolResult(false,"The configured folder contains no INF files.","");return await Command.Run("pnputil.exe","/add-driver \""+Path.Combine(Path.GetFullPath(folder),"*.inf")+"\" /subdirs /install",ct);}
/// <summary>
/// No local try: a start failure falls through to RunAsync's catch and becomes a failed result
/// there.
/// </summary>
static ToolResult OpenDeviceManager(){Process.Start(new ProcessStartInfo("devmgmt.msc"){UseShellExecute=true});return new ToolResult(true,"Device Manager opened.","");}
static ToolResult Open(string file,string message){try{Process.Start(new ProcessStartInfo(file){UseShellExecute=true});return new ToolResult(true,message,"");}catch(Exception ex){return new ToolResult(false,ex.Message,"");}}
/// <summary>
/// S treats missing and JSON null alike as the fallback. B accepts JSON true or a string that
/// parses as true. DriverDate reads the first eight characters as yyyyMMdd, so "20230115…" gives
/// "2023-01-15". Encode escapes both parts, so "PCI\X" and "oem3.inf" become
/// "DEVICE::PCI%5CX::oem3.inf" and a "::" inside a value cannot break Decode's three-way split.
/// </summary>
static string S(JsonElement e,string p,string fallback)=>e.TryGetProperty(p,out var v)&&v.ValueKind!=JsonValueKind.Null?v.ToString():fallback;static bool B(JsonElement e,string p)=>e.TryGetProperty(p,out var v)&&(v.ValueKind==JsonValueKind.True||bool.TryParse(v.ToString(),out var b)&&b);static int I(JsonElement e,string p)=>e.TryGetProperty(p,out var v)&&int.TryParse(v.ToString(),out var n)?n:-1;static string DriverDate(string value)=>value.Length>=8&&DateTime.TryParseExact(value[..8],"yyyyMMdd",null,System.Globalization.DateTimeStyles.None,out var d)?d.ToString("yyyy-MM-dd"):"Date unavailable";static string Encode(string device,string inf)=>"DEVICE::"+Uri.EscapeDataString(device)+"::"+Uri.EscapeDataString(inf);static (string,string) Decode(string? value){var p=(value??"").Split("::",3);return p.Length==3&&p[0]=="DEVICE"?(Uri.UnescapeDataString(p[1]),Uri.UnescapeDataString(p[2])):("","");}static string Backups=>Path.Combine(SettingsStore.DataDirectory,"DriverBackups");
/// <summary>
/// Elements are cloned because the JsonDocument is disposed when enumeration ends; a root that is
/// neither array nor object yields nothing.
/// </summary>
static IEnumerable<JsonElement> Parse(string json){if(string.IsNullOrWhiteSpace(json))yield break;using var d=JsonDocument.Parse(json);if(d.RootElement.ValueKind==JsonValueKind.Array)foreach(var e in d.RootElement.EnumerateArray())yield return e.Clone();else if(d.RootElement.ValueKind==JsonValueKind.Object)yield return d.RootElement.Clone();}}
