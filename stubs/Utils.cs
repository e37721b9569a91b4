// Stand-in of the IDE host, written only so this project's code can build and run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolbeTec.Core.Utils
{
    public class MacroExpansion
    {
        private readonly Dictionary<string, string> m_macros = new Dictionary<string, string>();

        private static Dictionary<string, string> HostMacros()
        {
            return new Dictionary<string, string> { { "project_dir", ProjectInfo.ProjectDir } };
        }

        public void add(string _name, string _value)
        {
            m_macros[_name] = _value;
        }

        /// <summary>Puts each macro's value in place of ${name}: this expansion's own macros first, then the host's.</summary>
        public string expand(string _text, bool _flag)
        {
            foreach (var macro in m_macros.Concat(HostMacros()))
                _text = _text.Replace("${" + macro.Key + "}", macro.Value);
            return _text;
        }

        /// <summary>Puts ${macro} in place of that macro's value at the start of the path.</summary>
        public static string Collapse(string _macro, string _path)
        {
            string value = HostMacros()[_macro];
            return _path.StartsWith(value) ? "${" + _macro + "}" + _path.Substring(value.Length) : _path;
        }
    }

    public static class Command
    {
        private static readonly Dictionary<string, Action<object>> s_commands = new Dictionary<string, Action<object>>();

        /// <summary>Every call to execute, in order, for the host to read.</summary>
        public static readonly List<(string Name, object Arg)> Calls = new List<(string Name, object Arg)>();

        public static void Register(string _name, Action<object> _command)
        {
            s_commands[_name] = _command;
        }

        public static void execute(string _name, object _arg)
        {
            Calls.Add((_name, _arg));
            if (s_commands.TryGetValue(_name, out Action<object> command))
                command(_arg);
        }
    }
}

namespace SolbeTec.Core.Utils.Preferences
{
    public static class PreferencesManager
    {
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static T Get<T>(string _key)
        {
            return Values.TryGetValue(_key, out object value) && value is T typed ? typed : default(T);
        }
    }
}
