/*
 * Checks the open-script command the plug-in registers. The tests cover reusing a workspace's
 * window, adding tabs only for scripts not yet open, chaining a new window from an origin, sending
 * a search hit to its position and holding it back while the window is fullscreen or minimizing,
 * and turning the module off. Each test opens through Host's Open or OpenFrom and then reads the
 * windows, focus list and recorded command calls.
 */
using System.Linq;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.GUI.Gadgets.TextEditor;
using SolbeTec.Operations;
using SolbeTec.Plugins;
using SolbeTec.Plugins.ScriptEditor;
using SolbeTec.Resources;
using SolbeTec.Utils.SearchReplace;
using Xunit;

public class ScriptEditorTests : Host
{
    /// <summary>
    /// Host replaces WindowManager.Instance for every test, so this reads it anew each time rather
    /// than caching it.
    /// </summary>
    private static WindowManager Windows => WindowManager.Instance;

    private static string[] TabNames(DocumentWindow _window) => _window.GetTabList().Select(_tab => _tab.Resource.name).ToArray();

    [Fact]
    public void OneScriptOpensInANewWindowAndIsReusedAfter()
    {
        GMScript a = NewScript("a");
        Open(a);
        DocumentWindow window = Assert.Single(DocumentWindow.Windows);
        DocumentTabItem tab = Assert.Single(window.GetTabList());
        Assert.Same(Windows.CurrentWorkspace, window.parent);
        Assert.Same(tab, window.TabControl.ActiveTab);
        Assert.Equal("function a(){\n\n}", tab.Document.GetText());
        Assert.IsType<TextEditorPanel>(tab.TabPanel);
        // The window gets focus first and then its editor panel, so the panel ends up holding
        // focus.
        Assert.Equal(new GUIBase[] { window, tab.TabPanel }, Windows.Focused);

        Open(a);
        Assert.Single(DocumentWindow.Windows);
        Assert.Single(window.GetTabList());
    }

    [Fact]
    public void SeveralScriptsShareOneWindowThatThenGetsOnlyTheMissingScripts()
    {
        GMScript a = NewScript("a"), b = NewScript("b"), c = NewScript("c");
        Open(a, b);
        DocumentWindow window = Assert.Single(DocumentWindow.Windows);
        Assert.Equal(new[] { "a", "b" }, TabNames(window));

        // Neither a separate GMScript object named "b" nor a plain resource gains a tab; only c is
        // added.
        Open(new GMScript { name = "b" }, new ResourceBase { name = "x" }, c);
        Assert.Single(DocumentWindow.Windows);
        Assert.Equal(new[] { "a", "b", "c" }, TabNames(window));
    }

    [Fact]
    public void ChainedOpenLinksANewWindowThenReusesTabsAlongTheChain()
    {
        GMScript a = NewScript("a"), b = NewScript("b");
        Open(a);
        DocumentWindow origin = DocumentWindow.Windows[0];

        OpenFrom(origin, b);
        DocumentWindow chained = DocumentWindow.Windows[1];
        Assert.Equal(new[] { "b" }, TabNames(chained));
        // The chained window is linked after the origin and placed in the origin's workspace.
        Assert.Equal(new GUIBase[] { chained }, Windows.GetChainLinksFrom(origin));
        Assert.Same(origin.parent, chained.parent);

        OpenFrom(origin, a);
        // A search Result with parentChain counts as an origin, just like the window itself.
        OpenFrom(new Result { parentChain = origin }, b);
        Assert.Equal(2, DocumentWindow.Windows.Count);
        Assert.Equal(new[] { "a" }, TabNames(origin));
        Assert.Equal(new[] { "b" }, TabNames(chained));
        // Reopening an existing tab still moves focus to its panel.
        Assert.Same(chained.GetTabList()[0].TabPanel, Windows.Focused.Last());
        Assert.Equal(new GUIBase[] { chained }, Windows.GetChainLinksFrom(origin));
    }

    [Fact]
    public void WithTabChainedScriptsTheTabGoesIntoTheFirstChainedWindow()
    {
        GMScript a = NewScript("a"), b = NewScript("b"), c = NewScript("c");
        Open(a);
        DocumentWindow origin = DocumentWindow.Windows[0];
        OpenFrom(origin, b);
        DocumentWindow chained = DocumentWindow.Windows[1];

        // With this preference on, a chained open adds a tab to the first chained window instead
        // of linking a new one.
        PreferencesManager.Values["cloud.Text Editors.TabChainedScripts"] = true;
        OpenFrom(origin, c);
        Assert.Equal(new[] { "b", "c" }, TabNames(chained));
        Assert.Same(chained.GetTabList()[1], chained.TabControl.ActiveTab);
        Assert.Equal(new GUIBase[] { chained }, Windows.GetChainLinksFrom(origin));

        int focused = Windows.Focused.Count;
        // Opening from an origin with no scripts creates no window and changes no focus.
        OpenFrom(origin);
        Assert.Equal(2, DocumentWindow.Windows.Count);
        Assert.Equal(focused, Windows.Focused.Count);
    }

    [Fact]
    public void ASearchHitGoesToItsPositionOrHighlightsTheDnDHit()
    {
        GMScript a = NewScript("a");
        OpenFrom(new Result { matched = "x", lineNum = 3, charNum = 5 }, a);
        var tab = (TextDocumentTabItem)DocumentWindow.Windows[0].GetTabList()[0];
        // The hit's matched text, line and character reach the tab's view.
        Assert.Equal(("x", 3, 5), tab.GetDocument().Position);

        var dndHit = new Result { DnDHash = "h" };
        OpenFrom(dndHit, a);
        // A hit with a DnDHash is passed on, as a whole, to a highlight command.
        Assert.Equal(("highlight_dnd_search_result", (object)dndHit), Command.Calls.Last());
    }

    [Fact]
    public void AHitWaitsForLayoutWhenFullscreenAndForRestoreWhenMinimizing()
    {
        GMScript a = NewScript("a");
        Open(a);
        DocumentWindow window = DocumentWindow.Windows[0];
        var view = ((TextDocumentTabItem)window.GetTabList()[0]).GetDocument();

        window.Fullscreen = true;
        // In a fullscreen window, positioning waits for OnPostLayout, so the position is still
        // null until that event is raised.
        OpenFrom(new Result { lineNum = 7 }, a);
        Assert.Null(view.Position);
        WindowManager.OnPostLayout.Raise();
        Assert.Equal(7, view.Position?.Line);

        window.Fullscreen = false;
        window.Minimizing = true;
        var dndHit = new Result { DnDHash = "h" };
        // In a minimizing window, the highlight waits for OnRestoreWindow.
        OpenFrom(dndHit, a);
        Assert.DoesNotContain(Command.Calls, _call => _call.Name == "highlight_dnd_search_result");
        window.OnRestoreWindow.Raise();
        Assert.Equal(("highlight_dnd_search_result", (object)dndHit), Command.Calls.Last());
    }

    [Fact]
    public void TheModuleIsDeactivatedWhenHandledAndOpensNothingWithCodeEditor2()
    {
        // The module is created for this call and is deactivated once the call has been handled,
        // even when the argument is null.
        Command.execute("open_yy_script_editor", null);
        Assert.IsType<ScriptEditorModule>(Assert.Single(PluginManager.ResourceEditorManager.Deactivated));

        IDE.IsCodeEditor2Enabled = true;
        Open(NewScript("a"));
        // With the second code editor turned on, the command opens no window.
        Assert.Empty(DocumentWindow.Windows);
    }
}
