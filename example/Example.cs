// Plays the IDE's part: opens a project folder, loads the plug-in and the resource adapters, then
// takes one command a line from standard input and prints what came of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolbeTec;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.DnD;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.Plugins;
using SolbeTec.Plugins.ScriptEditor;
using SolbeTec.Resources;
using SolbeTec.Utils;
using SolbeTec.Utils.SearchReplace;

if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- FOLDER");
    return 1;
}
// CreateDirectory makes the folder if it is missing and returns it, so a new folder can be given.
// The full path goes into ProjectInfo.ProjectDir, which every script path is built from, so this
// must happen before any script is added.
ProjectInfo.ProjectDir = Directory.CreateDirectory(args[0]).FullName;
// Loading the plug-in registers its commands, so Open's calls through Command.execute reach it
// only after this line.
PluginManager.Load(new EntryPoint());
// Single throws unless the provider pairs exactly one adapter type with GMScript.
Type adapterType = new ResourceAdapterProvider().ProvidedResourceAdapters().Single(_pair => _pair.Item1 == typeof(GMScript)).Item2;
// Scripts are looked up by their current name, while adapters are keyed by the script object, so a
// rename only has to move the name entry.
var scripts = new Dictionary<string, GMScript>();
var adapters = new Dictionary<GMScript, IDEResourceAdapter>();
WindowManager windows = WindowManager.Instance;

// An unknown name throws ArgumentException, which the loop prints before skipping to the next
// line.
GMScript Find(string _name) => scripts.TryGetValue(_name, out GMScript script) ? script : throw new ArgumentException("no script " + _name);
// The command's argument is the params array itself, for example [list] for open or [list, window]
// for chain.
void Open(params object[] _args) => Command.execute("open_yy_script_editor", _args);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // Splitting into at most _words + 1 pieces leaves the rest of the line whole in the last
    // piece. For example, "find a 3 5 x = 1" with Rest(4) gives "x = 1". It counts single spaces,
    // so the leading words must be one space apart.
    string Rest(int _words) => line.Split(' ', _words + 1)[_words];    // the line after its first words
    // These counts are taken before the command runs, so only the calls and requests it adds are
    // printed after it.
    int calls = Command.Calls.Count, requests = DnDManager.Requests.Count;
    try
    {
        switch (words[0])
        {
            case "new":
            case "dnd":
                // "dnd" makes a drag-and-drop script and "new" a text one; otherwise they are
                // alike.
                var script = new GMScript { name = words[1], isDnD = words[0] == "dnd" };
                scripts[script.name] = script;
                // The adapter gets the script as its constructor argument. The same instance is
                // then used for save, refresh, files and rename.
                adapters[script] = (IDEResourceAdapter)Activator.CreateInstance(adapterType, script);
                adapters[script].AddedToProject(new GMProject());
                break;
            case "open":
                // Every name is resolved before anything opens, so one unknown name opens none of
                // them.
                Open(words.Skip(1).Select(Find).ToList<ResourceBase>());
                break;
            case "chain":
                // The last focused gadget that is a Window becomes the chain origin, or null when
                // none has been focused.
                Open(new List<ResourceBase> { Find(words[1]) }, windows.Focused.OfType<Window>().LastOrDefault());
                break;
            case "find":
                // Words 2 and 3 give the line and character, and the rest of the line is the
                // matched text.
                Open(new List<ResourceBase> { Find(words[1]) }, new Result { lineNum = int.Parse(words[2]), charNum = int.Parse(words[3]), matched = Rest(4) });
                break;
            case "type":
                string file = Find(words[1]).GetHostedFilePath();
                if (!DocumentHelper.IsDocumentInMemory(file))
                    throw new ArgumentException(words[1] + " is not open");
                // A typed line cannot hold a newline, so a literal backslash-n in the input stands
                // for one.
                DocumentHelper.UpdateDocument(file, Rest(2).Replace("\\n", "\n"));
                break;
            case "save":
                foreach (var command in adapters[Find(words[1])].GetSaveCommands())
                    command.Execute();
                break;
            case "refresh":
                adapters[Find(words[1])].Refresh();
                break;
            case "files":
                adapters[Find(words[1])].GetAssociatedScriptFiles().ForEach(_file => Console.WriteLine("file: " + _file));
                break;
            case "rename":
                GMScript renamed = Find(words[1]);
                // The name changes before Renamed runs, so the adapter sees the new name on the
                // script and the old one as its argument.
                scripts.Remove(renamed.name);
                scripts[renamed.name = words[2]] = renamed;
                adapters[renamed].Renamed(words[1]);
                break;
            case "pref":
                // A key is scope.Section Name.key: it ends at the first space after its second dot.
                int keyEnd = line.IndexOf(' ', line.IndexOf('.', line.IndexOf('.') + 1));
                string value = line.Substring(keyEnd + 1);
                // Only "true" and "false" become booleans; any other value is kept as a string.
                PreferencesManager.Values[line.Substring(5, keyEnd - 5)] = value == "true" || value == "false" ? bool.Parse(value) : value;
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }
    catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
    {
        Console.WriteLine(e.Message);
        continue;
    }

    // Windows are listed in creation order, and the active tab is marked with *.
    foreach (DocumentWindow window in DocumentWindow.Windows)
        Console.WriteLine(Name(window) + ": " + string.Join(' ', window.GetTabList().Select(_tab => _tab.Resource.name + (_tab == window.TabControl.ActiveTab ? "*" : ""))));
    Console.WriteLine("focus: " + Name(windows.Focused.LastOrDefault()));
    foreach (var tab in DocumentWindow.Windows.SelectMany(_window => _window.GetTabList()).OfType<TextDocumentTabItem>().Where(_tab => _tab.GetDocument().Position != null))
        Console.WriteLine("caret: " + tab.Resource.name + " " + tab.GetDocument().Position);
    // Calls to the opening command are left out, since this program issues them itself.
    foreach (var call in Command.Calls.Skip(calls).Where(_call => _call.Name != "open_yy_script_editor"))
        Console.WriteLine("command: " + call.Name + " " + call.Arg);
    foreach (string request in DnDManager.Requests.Skip(requests))
        Console.WriteLine("dnd: " + request);
}
return 0;

// Windows are numbered from 1 by their place in DocumentWindow.Windows. An editor panel is named
// after the tab that holds it. Null and any other gadget give "none".
string Name(GUIBase _gadget) => _gadget switch
{
    DocumentWindow window => "window " + (DocumentWindow.Windows.IndexOf(window) + 1),
    TextEditorPanel => "editor of " + DocumentWindow.Windows.SelectMany(_window => _window.GetTabList()).First(_tab => _tab.TabPanel == _gadget).Resource.name,
    _ => "none",
};
