// Stand-in of the IDE host, written only so this project's code can build and run.
using System;
using System.Collections.Generic;
using SolbeTec.Core.Utils;
using SolbeTec.GUI;

namespace CorePlugins
{
    public interface IPlugin
    {
        string Name { get; }
        string FeatureFlag { get; }
        void Initialise(out List<PluginFunction> _pluginCommands);
        void Unload();
    }

    public class PluginFunction
    {
        public readonly string CommandName, Id, Description, Kind;
        public readonly Type Type;

        public PluginFunction(string _commandName, string _id, string _description, string _kind, Type _type)
        {
            CommandName = _commandName; Id = _id; Description = _description; Kind = _kind; Type = _type;
        }
    }
}

namespace CorePlugins.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAttribute : Attribute
    {
        public ModuleAttribute(string _name, string _description)
        {
        }
    }
}

namespace SolbeTec
{
    public static class ProjectInfo
    {
        public static bool Importing;
        public static string ProjectDir;    // the open project's folder, set by the host
    }
}

namespace SolbeTec.Operations
{
    public static class IDE
    {
        public static bool IsCodeEditor2Enabled;
    }
}

namespace SolbeTec.Plugins
{
    public interface IProvideIDE
    {
        void Initialise(ModulePackage _ide);
    }

    public class ModulePackage
    {
        public object Params;
        public WindowManager WindowManager;
    }

    public static class PluginManager
    {
        /// <summary>
        /// Calls the plug-in's Initialise and registers its functions as commands. A "create"
        /// command makes an instance of the function's type and hands it the command's argument.
        /// </summary>
        public static void Load(CorePlugins.IPlugin _plugin)
        {
            _plugin.Initialise(out List<CorePlugins.PluginFunction> functions);
            foreach (var function in functions)
            {
                if (function.Kind == "create")
                    Command.Register(function.CommandName, _arg => ((IProvideIDE)Activator.CreateInstance(function.Type)).Initialise(
                        new ModulePackage { Params = _arg, WindowManager = WindowManager.Instance }));
            }
        }

        public static class ResourceEditorManager
        {
            public static readonly List<object> Deactivated = new List<object>();

            public static void DeactivateModule(Type _type, object _module)
            {
                Deactivated.Add(_module);
                (_module as IDisposable)?.Dispose();
            }
        }
    }
}
