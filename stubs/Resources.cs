// Stand-in of the IDE host, written only so this project's code can build and run.
using System;
using System.Collections.Generic;
using System.IO;
using SolbeTec.Core.Utils;
using SolbeTec.Resources;
using SolbeTec.Resources.ExecutableCommandFramework;
using SolbeTec.TextEditor;
using YYCodeEditor;

namespace SolbeTec.Resources
{
    public class ResourceBase
    {
        public string name;
    }

    public class GMProject
    {
    }

    public class GMScript : ResourceBase
    {
        public bool isDnD;
        public bool isModified;

        /// <summary>The open project's folder + scripts/N/N.gml, N being the given name or else this script's.</summary>
        public string GetFullScriptPath(string _name = null)
        {
            string scriptName = _name ?? name;
            return Path.Combine(ProjectInfo.ProjectDir, "scripts", scriptName, scriptName + ".gml");
        }

        public string GetDirectory() => Path.GetDirectoryName(GetFullScriptPath());
        public string GetScriptPath() => Path.GetFileName(GetFullScriptPath());
        public string GetHostedFilePath() => GetFullScriptPath();

        public void WhileNotWatchingFilesDo(Action _action)
        {
            _action();
        }
    }

    public abstract class IDEResourceAdapter
    {
        public ResourceBase Resource { get; }

        protected IDEResourceAdapter(ResourceBase _res)
        {
            Resource = _res;
        }

        public abstract IEnumerable<IExecutableCommand> GetSaveCommands();
        public virtual void Refresh() { }
        public abstract void Renamed(string _oldName);
        public abstract List<string> GetAssociatedScriptFiles();
        public abstract void AddedToProject(GMProject _project);
    }

    public interface IProvideResourceAdapters
    {
        IEnumerable<Tuple<Type, Type>> ProvidedResourceAdapters();
    }
}

namespace SolbeTec.Resources.ExecutableCommandFramework
{
    public interface IExecutableCommand
    {
        void Execute();
    }

    public class ExecutableCommand : IExecutableCommand
    {
        private readonly Action m_action;

        private ExecutableCommand(Action _action)
        {
            m_action = _action;
        }

        public static IExecutableCommand Of(string _name, Action _action) => new ExecutableCommand(_action);

        public void Execute() => m_action();
    }
}

namespace SolbeTec.DnD
{
    /// <summary>The D&D editor is not rebuilt: this only records what it was asked to do.</summary>
    public static class DnDManager
    {
        public static readonly List<string> Requests = new List<string>();

        public static void RenameFuncDecl(GMScript _script, string _oldName)
        {
            Requests.Add("rename " + _oldName + " to " + _script.name);
        }

        public static string GetBoilerPlate(string _name) => String.Empty;
    }
}

namespace CoreResources.AssetCompilers
{
    public static class SaveHelper
    {
        /// <summary>Writes the text of the document held for the path to the file.</summary>
        public static void SaveCodeFile(string _path, bool _flag, bool _modified)
        {
            Document document = TextEditorManager.TheCodeEditor.GetDocument(_path);
            if (document == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, document.GetText());
        }

        public static void SaveDnDFile(string _path, bool _flag)
        {
            SolbeTec.DnD.DnDManager.Requests.Add("save " + _path);
        }
    }
}

namespace SolbeTec.FileAPI
{
    public static class FileSystem
    {
        public static void ReadText(string _file, Action<object, object> _onRead, Action<Exception, string, object> _onError)
        {
            string text;
            try
            {
                text = File.ReadAllText(new MacroExpansion().expand(_file, false));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _onError(e, e.Message, null);
                return;
            }
            _onRead(text, null);
        }
    }
}

namespace SolbeTec.Utils
{
    /// <summary>The documents held in memory, by expanded file path.</summary>
    public static class DocumentHelper
    {
        public static readonly Dictionary<string, Document> Documents = new Dictionary<string, Document>();

        internal static string Key(string _file) => new MacroExpansion().expand(_file, false);

        public static bool IsDocumentInMemory(string _file) => Documents.ContainsKey(Key(_file));

        public static void UpdateDocument(string _file, string _text, bool _flag = false)
        {
            if (Documents.TryGetValue(Key(_file), out Document document))
                document.Text = _text;
        }

        public static void RenameDocument(string _oldFile, string _newFile)
        {
            if (Documents.Remove(Key(_oldFile), out Document document))
                Documents[document.DocumentFile = Key(_newFile)] = document;
        }
    }

    public class SourceControlAction
    {
        public SourceControlAction(string _name)
        {
        }

        public void AddNewTextFile(string _path, string _text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, _text);
        }

        public void End()
        {
        }
    }
}
