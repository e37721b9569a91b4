/*
 * Gives each test class the IDE's side of things. The static constructor loads the plug-in once,
 * and each test instance gets a new temporary project folder with all shared static state cleared.
 * Test parallelization is turned off because that state lives in statics shared by every test. The
 * helpers make scripts through their adapter and open them through the same command the IDE would
 * use.
 */
using System;
using System.IO;
using System.Linq;
using SolbeTec;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.DnD;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.Operations;
using SolbeTec.Plugins;
using SolbeTec.Plugins.ScriptEditor;
using SolbeTec.Resources;
using SolbeTec.TextEditor;
using SolbeTec.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part in the tests: the plug-in loaded once, as the IDE loads it, and a new project
/// folder with an empty IDE state for each test.
/// </summary>
public abstract class Host
{
    /// <summary>
    /// Commands stay registered in the static Command table, so one load serves all tests.
    /// </summary>
    static Host()
    {
        PluginManager.Load(new EntryPoint());
    }

    protected Host()
    {
        ProjectInfo.ProjectDir = Directory.CreateTempSubdirectory().FullName;
        ProjectInfo.Importing = false;
        IDE.IsCodeEditor2Enabled = false;
        PreferencesManager.Values.Clear();
        Command.Calls.Clear();
        DnDManager.Requests.Clear();
        DocumentHelper.Documents.Clear();
        DocumentWindow.Windows.Clear();
        PluginManager.ResourceEditorManager.Deactivated.Clear();
        // A new WindowManager starts each test with empty focus and chain lists and no windows
        // linked.
        WindowManager.Instance = new WindowManager();
    }

    /// <summary>The script's adapter, of the type that ResourceAdapterProvider pairs with GMScript.</summary>
    protected static IDEResourceAdapter Adapter(GMScript _script)
    {
        Type adapterType = new ResourceAdapterProvider().ProvidedResourceAdapters().Single(_pair => _pair.Item1 == typeof(GMScript)).Item2;
        return (IDEResourceAdapter)Activator.CreateInstance(adapterType, _script);
    }

    protected static GMScript NewScript(string _name, bool _dnd = false)
    {
        var script = new GMScript { name = _name, isDnD = _dnd };
        Adapter(script).AddedToProject(new GMProject());
        return script;
    }

    /// <summary>
    /// The scripts array is wrapped so the command gets one array whose first element is the
    /// resources. OpenFrom adds the origin as its second element.
    /// </summary>
    protected static void Open(params ResourceBase[] _scripts) => Command.execute("open_yy_script_editor", new object[] { _scripts });

    protected static void OpenFrom(object _from, params ResourceBase[] _scripts) => Command.execute("open_yy_script_editor", new object[] { _scripts, _from });

    /// <summary>
    /// This gives null when no document for the script's file is held in memory.
    /// </summary>
    protected static string Text(GMScript _script) => TextEditorManager.TheCodeEditor.GetDocument(_script.GetHostedFilePath())?.GetText();
}
