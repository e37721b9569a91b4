// Stand-in of the IDE host, written only so this project's code can build and run.
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeTec.FileAPI;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.Resources;
using SolbeTec.Utils;

namespace SolbeTec.GUI
{
    public class rect
    {
    }

    [Flags]
    public enum eWindowFlags
    {
        Document = 1, Sizable = 2, Closable = 4, Savable = 8
    }

    public static class KeyboardShortcuts
    {
        public interface IShortcutContext
        {
        }
    }

    public class GUIBase
    {
        public GUIBase parent;
        public rect AbsoluteContentRect;
    }

    public class Window : GUIBase
    {
        public bool Minimizing;
        public bool Fullscreen;
        public readonly OnceEvent OnRestoreWindow = new OnceEvent();

        public bool IsFullscreen() => Fullscreen;
    }

    public class PostLayoutEvent
    {
        public readonly Action Action;

        public PostLayoutEvent(Action _action)
        {
            Action = _action;
        }
    }

    /// <summary>Actions that run once, the next time the host raises the event.</summary>
    public class OnceEvent
    {
        private readonly List<Action> m_actions = new List<Action>();

        public void DoOnce(Action _action) => m_actions.Add(_action);
        public void DoOnce(PostLayoutEvent _event) => m_actions.Add(_event.Action);

        public void Raise()
        {
            Action[] actions = m_actions.ToArray();
            m_actions.Clear();
            foreach (Action action in actions)
                action();
        }
    }

    public class WindowManager
    {
        public static WindowManager Instance = new WindowManager();    // the IDE's
        public static readonly OnceEvent OnPostLayout = new OnceEvent();

        public TabItem CurrentWorkspace = new TabItem();
        public readonly List<GUIBase> Focused = new List<GUIBase>();    // every gadget given focus, the last one has it
        private readonly Dictionary<GUIBase, GUIBase> m_chain = new Dictionary<GUIBase, GUIBase>();

        public void SetFocus(GUIBase _gadget, bool _a, bool _b, bool _c) => Focused.Add(_gadget);

        public void PanToGadget(GUIBase _gadget)
        {
        }

        /// <summary>Links _to after _from and places it in _from's workspace.</summary>
        public void AddChainLink(GUIBase _from, GUIBase _to)
        {
            if (m_chain.TryGetValue(_from, out GUIBase next))
                m_chain[_to] = next;
            m_chain[_from] = _to;
            _to.parent = FindContainingWorkspace(_from);
        }

        public List<GUIBase> GetChainLinksFrom(GUIBase _gadget)
        {
            var links = new List<GUIBase>();
            while (m_chain.TryGetValue(_gadget, out _gadget))
                links.Add(_gadget);
            return links;
        }

        public TabItem FindContainingWorkspace(GUIBase _gadget)
        {
            while (_gadget != null && !(_gadget is TabItem))
                _gadget = _gadget.parent;
            return (TabItem)_gadget;
        }
    }
}

namespace SolbeTec.GUI.Gadgets
{
    public class TabItem : GUIBase
    {
        public GUIBase TabPanel;
    }

    public class TabControlGadget
    {
        private readonly Window m_window;
        public readonly List<DocumentTabItem> Tabs = new List<DocumentTabItem>();
        public TabItem ActiveTab;

        public TabControlGadget(Window _window)
        {
            m_window = _window;
        }

        public void ActivateTab(TabItem _tab) => ActiveTab = _tab;
        public Window GetParentWindow() => m_window;
    }
}

namespace SolbeTec.GUI.Gadgets.Documents
{
    public enum eDocumentType
    {
        Script
    }

    public class DocumentTabItem : TabItem
    {
        public ResourceBase Resource;
        public YYCodeEditor.Document Document;
        public TabControlGadget TabControlGadget;

        public void ActivateTab() => TabControlGadget.ActivateTab(this);

        public static DocumentTabItem FindDocumentTab(ResourceBase _res, eDocumentType _type, bool _flag)
        {
            return DocumentWindow.Windows.Select(_w => _w.FindDocumentTab(_res, _type, -1)).FirstOrDefault(_tab => _tab != null);
        }
    }

    public class DocumentWindow : Window
    {
        public static readonly List<DocumentWindow> Windows = new List<DocumentWindow>();    // the open windows
        public readonly TabControlGadget TabControl;

        public DocumentWindow(eWindowFlags _flags, rect _rect, bool _flag)
        {
            TabControl = new TabControlGadget(this);
            Windows.Add(this);
        }

        /// <summary>The open editor window in the workspace, or a new one placed there.</summary>
        public static DocumentWindow FindOrCreateEditorWindow(out bool _isNew, TabItem _workspace, bool _a = false, bool _b = false)
        {
            DocumentWindow window = Windows.Find(_w => _w.parent == _workspace);
            _isNew = window == null;
            return window ?? new DocumentWindow(eWindowFlags.Document, _workspace.TabPanel?.AbsoluteContentRect, false) { parent = _workspace };
        }

        public List<DocumentTabItem> GetTabList() => TabControl.Tabs;

        public DocumentTabItem FindDocumentTab(ResourceBase _res, eDocumentType _type, int _index)
        {
            return TabControl.Tabs.Find(_tab => _tab.Resource == _res);
        }

        /// <summary>Adds a tab for the script, on the document held in memory for its file (read from the file when none is).</summary>
        public TextDocumentTabItem AddScriptTab(GMScript _script)
        {
            string file = _script.GetHostedFilePath();
            YYCodeEditor.Document document = SolbeTec.TextEditor.TextEditorManager.TheCodeEditor.GetDocument(file);
            if (document == null)
            {
                string text = String.Empty;
                FileSystem.ReadText(file, (_text, _data) => text = (string)_text, (_error, _message, _data) => { });
                document = DocumentHelper.Documents[file] = new YYCodeEditor.Document { DocumentFile = file, Text = text };
            }
            var tab = new TextDocumentTabItem { Resource = _script, Document = document, TabControlGadget = TabControl, TabPanel = new TextEditorPanel() };
            TabControl.Tabs.Add(tab);
            return tab;
        }
    }
}

namespace SolbeTec.GUI.Gadgets.TextEditor
{
    public class TextEditorPanel : GUIBase
    {
    }

    public class TextDocumentTabItem : DocumentTabItem
    {
        private readonly YYCodeEditor.DocumentView m_view = new YYCodeEditor.DocumentView();

        public YYCodeEditor.DocumentView GetDocument() => m_view;
    }
}

namespace SolbeTec.Utils.SearchReplace
{
    public class Result
    {
        public GUIBase parentChain;
        public string DnDHash;
        public string matched;
        public int lineNum;
        public int charNum;
    }
}

namespace SolbeTec.TextEditor
{
    public static class TextEditorManager
    {
        public static readonly YYCodeEditor.CodeEditor TheCodeEditor = new YYCodeEditor.CodeEditor();
    }
}

namespace YYCodeEditor
{
    public class Document
    {
        public string DocumentFile;
        internal string Text;

        public string GetText() => Text;
    }

    public class DocumentView
    {
        public (string Matched, int Line, int Char)? Position;    // where GotoPositionInEditor went

        public void GotoPositionInEditor(string _matched, int _line, int _char) => Position = (_matched, _line, _char);
    }

    public class CodeEditor
    {
        /// <summary>The document held in memory for the file, or null.</summary>
        public Document GetDocument(string _file)
        {
            return DocumentHelper.Documents.GetValueOrDefault(DocumentHelper.Key(_file));
        }
    }
}
