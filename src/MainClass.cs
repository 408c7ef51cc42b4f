/*
 * Starts a Produire script host whose library assemblies are embedded as byte resources instead of
 * shipped as files. The static constructor registers an assembly-resolve handler and loads every
 * embedded library into the shared list. Main then calls RunCode, which passes the list to
 * PluginManager, registers each library as a standard plugin, and runs the script sources embedded
 * in the entry assembly.
 */
using System;
using System.Reflection;
using System.Resources;

using Produire;
using Produire.TypeModel;
using Produire.Parser;

class MainClass {
    /// <summary>
    /// Kept in a static field so the engine stays referenced while Run executes.
    /// </summary>
    static ScriptEngine se;
    /// <summary>
    /// Keyed by assembly display name; the static constructor and Resolve fill it, and RunCode
    /// later replaces it with what PluginManager returns.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, Assembly> list = new System.Collections.Generic.Dictionary<string, Assembly>();
    /// <summary>
    /// Each resource entry holds an assembly's raw bytes, stored under that assembly's full display
    /// name.
    /// </summary>
    static ResourceManager rm = new ResourceManager("NVDALogViewerEX.PApplication", typeof(MainClass).Assembly);
    /// <summary>
    /// Called by the runtime when it cannot locate an assembly; it loads the bytes stored under the
    /// requested name.
    /// </summary>
    static Assembly Resolve(object sender,ResolveEventArgs args)
    {
        string a_name = args.Name; Assembly a_dll;
        if (!list.ContainsKey(a_name))
        {
            // A missing resource makes GetObject return null and Assembly.Load throw; the
            // exception is swallowed, so the method returns null and the load fails as usual.
            try {
                a_dll = Assembly.Load((byte[])rm.GetObject(a_name));
                list[a_dll.FullName] = a_dll;
            }
            catch { }
        }
        Assembly found;
        list.TryGetValue(a_name, out found);
        return found;
    }

    /// <summary>
    /// The handler is registered before any embedded library is loaded, so their references to each
    /// other resolve from the resources.
    /// </summary>
    static MainClass()
    {
        AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        string[] embedded = new string[] {
            "utopiat.Host, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.Core, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.CoreLibrary, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.SystemInfo, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.WinControl, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "utopiat.Control, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.Crypto, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.File, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11",
            "Produire.Data.Base, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"
        };
        // A missing entry throws here, so the type fails to initialise and the program cannot
        // start.
        foreach (string name in embedded)
        {
            Assembly loaded = Assembly.Load((byte[])rm.GetObject(name));
            list[name] = loaded;
        }
    }

    internal void RunCode(string[] to_run)
    {
        list = PluginManager.GetResourceAssemblies(list);
        // The handler is removed only after the list has been handed to PluginManager.
        AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
        PluginManager.LoadBaseLibrary();

        PluginManager plugin = new PluginManager();
        // Each key must match an embedded name exactly, otherwise the lookup throws
        // KeyNotFoundException.
        plugin.LoadAsStandard(list["utopiat.Host, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "utopiat.Host.dll");
        plugin.LoadAsStandard(list["Produire.Core, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.Core.dll");
        plugin.LoadAsStandard(list["Produire.CoreLibrary, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.CoreLibrary.dll");
        plugin.LoadAsStandard(list["Produire.SystemInfo, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.SystemInfo.dll");
        plugin.LoadAsStandard(list["Produire.WinControl, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.WinControl.dll");
        plugin.LoadAsStandard(list["utopiat.Control, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "utopiat.Control.dll");
        plugin.LoadAsStandard(list["Produire.Crypto, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.Crypto.dll");
        plugin.LoadAsStandard(list["Produire.File, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.File.dll");
        plugin.LoadAsStandard(list["Produire.Data.Base, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"], "Produire.Data.Base.dll");
        
        Assembly entry = Assembly.GetEntryAssembly();
        se = new ScriptEngine();
        se.ApplicationArguments = to_run;
        se.SetDreamer();
        // Four named script sources are read from the entry assembly's resources.
        SourceUnit unit = SourceUnit.Load(entry,"NVDALogViewerEX",new string[]{"NVDALogViewerEX.rdrx","NVDALogViewerEX1.rdrx","NVDALogViewerEX2.rdrx","NVDALogViewerEX3.rdrx"});
        se.Run(unit, plugin);
    }
    
    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        MainClass program = new MainClass();
        program.RunCode(args);
    }
}
