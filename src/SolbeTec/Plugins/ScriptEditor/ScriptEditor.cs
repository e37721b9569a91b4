using CorePlugins;
using CorePlugins.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.Operations;
using SolbeTec.Resources;
using SolbeTec.Utils.SearchReplace;

namespace SolbeTec.Plugins.ScriptEditor
{
    /// <summary>
    /// Registers the "open_yy_script_editor" command, which creates a ScriptEditorModule.
    /// </summary>
    public sealed class EntryPoint : IPlugin
    {
        public string Name => "ScriptEditor";
        public string FeatureFlag => "";

        public void Initialise(out List<PluginFunction> pluginCommands)
        {
            pluginCommands = new List<PluginFunction>();
            pluginCommands.Add(new PluginFunction("open_yy_script_editor", "open_script_editor", "Open the script editor", "create", typeof(ScriptEditorModule)));
        }

        public void Unload()
        {
        }
    }

    [Module("Script Editor", "Manages all scripts being edited")]
    public class ScriptEditorModule : IProvideIDE, IDisposable, KeyboardShortcuts.IShortcutContext
    {
        private ModulePackage m_ide;   // Access to any IDE facility an object might need.

        private bool disposed = false;

        public ModulePackage Package { get { return this.m_ide; } }

        public void Initialise(ModulePackage _ide)
        {
            // When IDE.IsCodeEditor2Enabled is set, this module opens nothing.
            if (IDE.IsCodeEditor2Enabled)
                return;

            m_ide = _ide;

            IReadOnlyList<ResourceBase> resourcesToOpen = null;

            if (m_ide.Params != null)
            {
                // Params layout: [0] is the resources to open, [1] is an optional Window or
                // Result, and [2] is an optional start TabItem. Index 0 is read without a length
                // check.
                resourcesToOpen = (IReadOnlyList<ResourceBase>)((object[])m_ide.Params)[0];

                // Index 1 is tested against both types, so at most one of ws and result is set
                // from it.
                GUIBase ws = ((object[])m_ide.Params).Length > 1 ? ((object[])m_ide.Params)[1] as Window : null;
                Result result = ((object[])m_ide.Params).Length > 1 ? ((object[])m_ide.Params)[1] as Result : null;
                GMScript resource = resourcesToOpen.Count > 0 ? resourcesToOpen[0] as GMScript : null;

                TabItem startTab = ((object[])m_ide.Params).Length > 2 ? ((object[])m_ide.Params)[2] as TabItem : null;
                if (startTab == null)
                    startTab = m_ide.WindowManager.CurrentWorkspace;

                DocumentWindow ownerWindow = null;
                DocumentTabItem tabToActivate = null;

                // A search result with a parent chain forces chaining from that chain.
                if (result != null && result.parentChain != null)
                    ws = result.parentChain;

                if (ws != null)
                {
                    // parameters force a chain behavior. Used amongst other things by the D&D editor for action code editing.
                    ownerWindow = this.OpenChainedEditor(resource, ws, ref tabToActivate);
                }
                else
                {
                    // Nothing forced chaining so look for an existing chain to add to, else create an independent window.
                    if (resourcesToOpen.Count > 1)
                    {
                        // opening multiple resources, they need to share the same window so placement isn't bonkers.
                        // they link in a chain or multiple source tree scenario.
                        ownerWindow = DocumentWindow.FindOrCreateEditorWindow(out bool bIsNew, startTab, false, false);
                        // A reused window opens only the scripts it does not already hold, matched
                        // by hosted file path. A new window opens all of them.
                        if (!bIsNew)
                        {
                            // only if you were opening scripts we didn't have open, otherwise leave the list empty
                            List<DocumentTabItem> docTabs = ownerWindow.GetTabList();
                            List<GMScript> docsToOpen = new List<GMScript>();
                            for (int i = 0; i < resourcesToOpen.Count; ++i)
                            {
                                // Non-GMScript entries are dropped here and skipped below.
                                if (resourcesToOpen[i] is GMScript resScript)
                                {
                                    string scriptFile = resScript.GetHostedFilePath();
                                    if (docTabs.Find((tab) => tab.Document.DocumentFile == scriptFile) == null)
                                    {
                                        docsToOpen.Add(resScript);
                                    }
                                }
                            }

                            resourcesToOpen = docsToOpen;
                        }

                        foreach (var res in resourcesToOpen)
                        {
                            if (res is GMScript script)
                            {
                                ownerWindow.AddScriptTab(script);
                            }
                        }
                    }
                    else if (resource != null)
                    {
                        // A single resource just opens with its own parentless window. From then on it is independent
                        tabToActivate = DocumentTabItem.FindDocumentTab(resource, eDocumentType.Script, false);
                        // An existing tab in any window is reused, and its window becomes the
                        // owner instead of opening a duplicate.
                        if (tabToActivate != null)
                        {
                            ownerWindow = tabToActivate.TabControlGadget.GetParentWindow() as DocumentWindow;
                        }
                        else
                        {
                            ownerWindow = DocumentWindow.FindOrCreateEditorWindow( out bool bIsNew, startTab );
                            tabToActivate = ownerWindow.AddScriptTab( resource );
                        }

                        tabToActivate.TabControlGadget.ActivateTab( tabToActivate );
                    }
                }

                if (ownerWindow != null)
                {
                    // The window gets focus and is panned to before any highlight, because the
                    // highlight position depends on its layout.
                    m_ide.WindowManager.SetFocus(ownerWindow, true, false, false);
                    m_ide.WindowManager.PanToGadget(ownerWindow); // trigger a resize / animation

                    // Focus isn't the issue. Rather, finding the file means a paint happens, perhaps? GOTO by line number seems to do likewise and
                    // is fine.
                    if (tabToActivate != null)
                    {
                        if (result != null)
                        {
                            // A non-empty DnDHash marks a visual-script hit and goes through the
                            // D&D highlight command. Otherwise the hit is a text position.
                            if (string.IsNullOrEmpty(result.DnDHash) == false)
                            {
                                // In fullscreen the highlight waits for the next post-layout pass,
                                // so the maximize layout does not move it afterwards.
                                if (ownerWindow.IsFullscreen())
                                {
                                    // With the command, find has time to cause maximize to ignore it and then fixup locations so it gets the right location
                                    WindowManager.OnPostLayout.DoOnce(new PostLayoutEvent(() => { Command.execute("highlight_dnd_search_result", result); }));
                                }
                                else
                                {
                                    // While the window is minimizing or has no parent, the
                                    // highlight waits until the window is restored and placed.
                                    if (ownerWindow.Minimizing != true && ownerWindow.parent != null)
                                    {
                                        // Only highlight right now if we didn't minimize it and we're not currently (un)dock-animating.
                                        Command.execute("highlight_dnd_search_result", result);
                                    }
                                    else
                                    {
                                        // Otherwise just do it when restored and placed.
                                        ownerWindow.OnRestoreWindow.DoOnce(() => { Command.execute("highlight_dnd_search_result", result); });
                                    }
                                }
                            }
                            else
                            {
                                if (tabToActivate is TextDocumentTabItem textTab)
                                {
                                    YYCodeEditor.DocumentView docview = textTab.GetDocument();

                                    // This fixes scroll positioning
                                    Action gotoLineAndHighlight = () => docview.GotoPositionInEditor(result.matched, result.lineNum, result.charNum);


                                    if (ownerWindow.IsFullscreen())
                                    {
                                        // With the command, find has time to cause maximize to ignore it and then fixup locations so it gets the right location
                                        WindowManager.OnPostLayout.DoOnce( new PostLayoutEvent( () => { gotoLineAndHighlight(); } ));
                                    }
                                    else
                                    {
                                        if( ownerWindow.Minimizing != true && ownerWindow.parent != null )
                                        {
                                            // Only highlight right now if we didn't minimize it and we're not currently (un)dock-animating.
                                            gotoLineAndHighlight();
                                        }
                                        else
                                        {
                                            // Otherwise just do it when restored and placed.
                                            ownerWindow.OnRestoreWindow.DoOnce( () => { gotoLineAndHighlight(); } );
                                        }
                                    }
                                }
                            }
                        }

                        // Focus moves last to the editor panel itself, after the window has focus.
                        TextEditorPanel textEditor = tabToActivate.TabPanel as TextEditorPanel;
                        m_ide.WindowManager.SetFocus(textEditor, true, false, false);
                    }
                }
            }

            // The module is one-shot. It deactivates itself once the open request is handled,
            // including when Params is null.
            PluginManager.ResourceEditorManager.DeactivateModule(this.GetType(), this);
        }

        private DocumentWindow OpenChainedEditor(GMScript _script, GUIBase _chainLinkFrom, ref DocumentTabItem _docTab)
        {
            // With no script, _docTab is left as it was and null is returned, so Initialise skips
            // focus and highlighting.
            if (_script == null)
            {
                return null;
            }

            DocumentWindow ownerWindow = null;

            // If our originating link is a text window, we can add our new editor to that if its not already open (to save space.)
            DocumentWindow win = _chainLinkFrom as DocumentWindow;
            if (win != null)
            {
                // If the originating window already holds the script, that tab is reused and no
                // chain link is added.
                DocumentTabItem sourceTab = win.FindDocumentTab(_script, eDocumentType.Script, -1);
                if (sourceTab != null)
                {
                    sourceTab.ActivateTab();
                    _docTab = sourceTab;
                    return win;
                }
            }

            // Go through all the chained links from the chain link passed in.
            List<GUIBase> chainList = m_ide.WindowManager.GetChainLinksFrom(_chainLinkFrom);
            foreach (GUIBase _link in chainList)
            {
                win = _link as DocumentWindow;
                if (win != null)
                {
                    // The first document window in the chain becomes the candidate to receive the
                    // new tab.
                    if (ownerWindow == null)
                    {
                        // If its a text editor, add the tab here, make it the owner.
                        ownerWindow = win;
                    }

                    // If this editor window has the script we need to show, activate it's tab.
                    DocumentTabItem tab = win.FindDocumentTab(_script, eDocumentType.Script, -1);
                    // Any chained window that already holds the script wins immediately and gets
                    // focus.
                    if (tab != null)
                    {
                        m_ide.WindowManager.SetFocus(win, true, false, false);
                        tab.ActivateTab();
                        _docTab = tab;
                        return win;
                    }
                }
            }

            // With TabChainedScripts on, the new tab goes into the first chained window and the
            // chain stays as it is.
            if (PreferencesManager.Get<bool>("cloud.Text Editors.TabChainedScripts") && ownerWindow != null)
            {
                win = ownerWindow;
            }
            else
            {
                // Could not find an editor (that wasn't minimized) to reuse, open a new one and link it into the chain at the workspace.
                TabItem ws = m_ide.WindowManager.FindContainingWorkspace(_chainLinkFrom);
                // The new window takes the workspace's content rect. It gets a null rect when
                // there is no containing workspace or panel.
                rect rect = ws != null && ws.TabPanel != null ? ws.TabPanel.AbsoluteContentRect : null;
                win = new DocumentWindow(eWindowFlags.Document | eWindowFlags.Sizable | eWindowFlags.Closable | eWindowFlags.Savable,
                    rect,
                    false);

                ownerWindow = null; // the one we chained was not using parentless mode.
            }

            DocumentTabItem docTab = win.AddScriptTab(_script);

            // Only a newly created window is linked into the chain from the originating link.
            if (ownerWindow == null)
            {
                m_ide.WindowManager.AddChainLink(_chainLinkFrom, win);
            }

            docTab.TabControlGadget.ActivateTab(docTab);

            _docTab = docTab;
            return win;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Dispose only sets the flag, so repeated calls do nothing.
            disposed = true;
        }
        /// <summary>
        /// The finalizer runs only when Dispose was never called, because Dispose suppresses
        /// finalization.
        /// </summary>
        ~ScriptEditorModule()
        {
            Dispose(false);
        }
    }
}
