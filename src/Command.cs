/*
 * Runs a Windows program directly (no shell) and captures its standard output and error. Run gives
 * a ToolResult; Ps runs a PowerShell script and gives its standard output or throws its error text.
 */
using System; using System.Diagnostics; using System.Threading; using System.Threading.Tasks; namespace DriverForgeUltimate;
public static class Command{public static Task<ToolResult> Run(string file,string arguments,CancellationToken ct)=>Start(new ProcessStartInfo(file,arguments),ct);
public static async Task<string> Ps(string script,CancellationToken ct){var result=await Start(new ProcessStartInfo("powershell.exe",new[]{"-NoProfile","-ExecutionPolicy","Bypass","-Command",script}),ct);return result.Success?result.Output:throw new InvalidOperationException(result.Message);}
/// <summary>
/// Success is exit code 0. On failure Message is the standard error, or the standard output when the
/// program wrote its error there. Cancellation kills the process tree.
/// </summary>
static async Task<ToolResult> Start(ProcessStartInfo info,CancellationToken ct){info.UseShellExecute=false;info.CreateNoWindow=true;info.RedirectStandardOutput=true;info.RedirectStandardError=true;using var process=Process.Start(info)!;var output=process.StandardOutput.ReadToEndAsync(ct);var error=process.StandardError.ReadToEndAsync(ct);try{await process.WaitForExitAsync(ct);}catch(OperationCanceledException){process.Kill(true);throw;}var stdout=await output;var text=(await error).Trim();return process.ExitCode==0?new ToolResult(true,$"{info.FileName} completed.",stdout):new ToolResult(false,text.Length>0?text:stdout.Trim(),stdout);}}
