/*
 * Stores settings, action history and the latest scan snapshot as indented JSON files in one data
 * folder, and registers or removes a per-user startup entry.
 */
using System; using System.Collections.Generic; using System.IO; using System.Linq; using System.Text.Json; using Microsoft.Win32; namespace DriverForgeUltimate;
/// <summary>
/// The DRIVERFORGE_DATA environment variable, when set, replaces the default folder under local
/// application data.
/// </summary>
public static class SettingsStore{static readonly string Dir=Environment.GetEnvironmentVariable("DRIVERFORGE_DATA")??Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"VALDETIX Software","DriverForge Ultimate");
static readonly string Settings=Path.Combine(Dir,"settings.json");static readonly string History=Path.Combine(Dir,"history.json");static readonly string SnapshotFile=Path.Combine(Dir,"snapshot.json");
public static string DataDirectory=>Dir;
/// <summary>
/// A missing file, a JSON null or unreadable JSON all give default settings; Save has no such catch
/// and lets write errors propagate.
/// </summary>
public static ForgeSettings Load(){try{return File.Exists(Settings)?JsonSerializer.Deserialize<ForgeSettings>(File.ReadAllText(Settings)) ?? new ForgeSettings():new ForgeSettings();}catch{return new ForgeSettings();}}
public static void Save(ForgeSettings s){Directory.CreateDirectory(Dir);File.WriteAllText(Settings,JsonSerializer.Serialize(s,new JsonSerializerOptions{WriteIndented=true}));}
public static List<ActionRecord> LoadHistory(){try{return File.Exists(History)?JsonSerializer.Deserialize<List<ActionRecord>>(File.ReadAllText(History)) ?? new():new();}catch{return new();}}
/// <summary>
/// Newest entries are inserted first and the list is cut to 1000, so the oldest records drop off;
/// the whole file is rewritten on every call.
/// </summary>
public static void Add(ActionRecord a){var list=LoadHistory();list.Insert(0,a);if(list.Count>1000)list=list.Take(1000).ToList();Directory.CreateDirectory(Dir);File.WriteAllText(History,JsonSerializer.Serialize(list,new JsonSerializerOptions{WriteIndented=true}));}
public static void Snapshot(ScanSnapshot s){Directory.CreateDirectory(Dir);File.WriteAllText(SnapshotFile,JsonSerializer.Serialize(s,new JsonSerializerOptions{WriteIndented=true}));}
/// <summary>
/// The Run value holds the quoted executable path plus --startup. If the key cannot be opened
/// nothing happens, and removing a value that is absent does not throw.
/// </summary>
public static void SetStartup(bool on,string name){using var k=Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run",true);if(on)k?.SetValue(name,$"\"{Environment.ProcessPath}\" --startup");else k?.DeleteValue(name,false);}}
