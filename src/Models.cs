/*
 * The values that ProductAdapter, SettingsStore and the windows pass between them: tools, scan
 * findings and snapshots, settings, tool results and the action history.
 */
using System; using System.Collections.Generic; using System.Threading; using System.Threading.Tasks; namespace DriverForgeUltimate;
public interface IProductAdapter{string Product{get;}string Brand{get;}string Tagline{get;}string InventoryTitle{get;}IReadOnlyList<ToolSpec> Tools{get;}Task<ScanSnapshot> ScanAsync(ForgeSettings settings,CancellationToken ct=default);Task<ToolResult> RunAsync(string toolId,Finding? target,ForgeSettings settings,CancellationToken ct=default);}
/// <summary>
/// RequiresConfirmation marks tools the user confirms before they run; RequiresAdmin those that
/// need administrator rights.
/// </summary>
public sealed record ToolSpec(string Id,string Title,string Description,bool RequiresConfirmation,bool RequiresAdmin);
public sealed record Finding(string Area,string Name,string Status,string Value,string Detail,string Path,string Risk);
public sealed class ScanSnapshot{public List<Finding> Findings{get;}=new();public string? Error{get;set;}}
public sealed class ForgeSettings{public string? Root{get;set;}public string Character{get;set;}="Robot";public bool StartWithWindows{get;set;}}
public sealed record ToolResult(bool Success,string Message,string Output);
public sealed record ActionRecord(DateTime When,string Tool,string Target,bool Success,string Message);
