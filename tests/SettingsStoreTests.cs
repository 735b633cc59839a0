/*
 * SettingsStore: settings saved and loaded back or defaulted, the history kept newest first and cut
 * to 1000, and the snapshot written.
 */
using System; using System.IO; using System.Linq; using System.Text.Json; using Xunit; namespace DriverForgeUltimate.Tests;
public class SettingsStoreTests{
/// <summary>
/// Saves all three settings and loads them back, checking that each survives the round trip
/// together.
/// </summary>
[Fact]public void SettingsRoundTripAndFallBackToDefaults(){SettingsStore.Save(new ForgeSettings{Root=@"D:\Drivers",Character="Nova",StartWithWindows=true});var loaded=SettingsStore.Load();Assert.Equal((@"D:\Drivers","Nova",true),(loaded.Root,loaded.Character,loaded.StartWithWindows));
// A malformed settings.json must still load with the default Character "Robot", and with the file
// deleted Root must come back null.
var file=Path.Combine(Scratch.Data,"settings.json");File.WriteAllText(file,"{ not json");Assert.Equal("Robot",SettingsStore.Load().Character);File.Delete(file);Assert.Null(SettingsStore.Load().Root);}
/// <summary>
/// Seeds a full history of 1000 records, record i dated i minutes before midnight today, so "old 0"
/// is the newest and "old 999" the oldest.
/// </summary>
[Fact]public void HistoryKeepsNewestFirstAndCutsTo1000(){Directory.CreateDirectory(Scratch.Data);var old=Enumerable.Range(0,1000).Select(i=>new ActionRecord(DateTime.Today.AddMinutes(-i),"scan-devices",$"old {i}",true,"ok")).ToList();File.WriteAllText(Path.Combine(Scratch.Data,"history.json"),JsonSerializer.Serialize(old));
// Adding one more makes 1001: the new record must sit first and the oldest, "old 999", must be
// dropped, leaving "old 998" last.
SettingsStore.Add(new ActionRecord(DateTime.Now,"disable-device","Camera",false,"refused"));var history=SettingsStore.LoadHistory();Assert.Equal(1000,history.Count);Assert.Equal(("Camera",false,"refused"),(history[0].Target,history[0].Success,history[0].Message));Assert.Equal("old 998",history[^1].Target);}
[Fact]public void SnapshotIsWritten(){var snapshot=new ScanSnapshot{Error="Provider load failure"};snapshot.Findings.Add(new Finding("Drivers","Camera","Unsigned","1.0","detail","DEVICE::C::oem4.inf","Review"));SettingsStore.Snapshot(snapshot);
// The JSON keeps the C# property names Error, Findings and Risk as written.
var json=JsonDocument.Parse(File.ReadAllText(Path.Combine(Scratch.Data,"snapshot.json"))).RootElement;Assert.Equal("Provider load failure",json.GetProperty("Error").GetString());Assert.Equal("Review",json.GetProperty("Findings")[0].GetProperty("Risk").GetString());}}
