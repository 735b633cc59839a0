/*
 * Starts the program: loads the settings, creates the product adapter, the main window and the
 * floating pet, and runs until the main window closes. --startup, the argument that
 * SettingsStore.SetStartup registers, starts the main window minimized.
 */
using System; using System.Linq; using System.Windows; namespace DriverForgeUltimate;
public sealed class App:Application{[STAThread]public static void Main(string[] args){var app=new App{ShutdownMode=ShutdownMode.OnMainWindowClose};var settings=SettingsStore.Load();IProductAdapter adapter=new ProductAdapter();var pet=new ResourcePetWindow();pet.SetCharacter(settings.Character);var main=new MainWindow(adapter,settings,pet);if(args.Contains("--startup"))main.WindowState=WindowState.Minimized;app.MainWindow=main;pet.Show();app.Run(main);}}
