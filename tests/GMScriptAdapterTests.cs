/*
 * Checks the script resource adapter that the plug-in provides: the file it writes when a script
 * is added, saving, reloading from disk, renaming and the files it reports. Each helper call makes
 * a fresh adapter through Host.Adapter, so the adapter under test is always a new instance working
 * on the same script.
 */
using System;
using System.IO;
using System.Linq;
using SolbeTec;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.DnD;
using SolbeTec.Resources;
using SolbeTec.Utils;
using Xunit;

public class GMScriptAdapterTests : Host
{
    private static void Save(GMScript _script)
    {
        foreach (var command in Adapter(_script).GetSaveCommands())
            command.Execute();
    }

    /// <summary>
    /// The new name is set before Renamed is given the old one, in the same order as the example's
    /// rename command.
    /// </summary>
    private static void Rename(GMScript _script, string _newName)
    {
        string oldName = _script.name;
        _script.name = _newName;
        Adapter(_script).Renamed(oldName);
    }

    [Fact]
    public void AddedToProjectWritesTheBoilerplateAfterTheDefaultComment()
    {
        // With no preferences set, the file holds only the boilerplate, with \n line ends.
        Assert.Equal("function a(){\n\n}", File.ReadAllText(NewScript("a").GetFullScriptPath()));

        PreferencesManager.Values["machine.Script Editor.showdefaultcomment"] = true;
        PreferencesManager.Values["machine.Script Editor.defaultcomment"] = "// by me";
        // The default comment is joined with Environment.NewLine rather than \n.
        Assert.Equal("// by me" + Environment.NewLine + "function b(){\n\n}", File.ReadAllText(NewScript("b").GetFullScriptPath()));
    }

    [Fact]
    public void AddedToProjectWritesNothingForADnDScriptNorWhileImporting()
    {
        Assert.False(File.Exists(NewScript("d", true).GetFullScriptPath()));
        // Host's constructor resets Importing, so this setting does not leak into other tests.
        ProjectInfo.Importing = true;
        Assert.False(File.Exists(NewScript("a").GetFullScriptPath()));
    }

    [Fact]
    public void SavingWritesTheOpenTextOrGoesToTheDnDSave()
    {
        GMScript a = NewScript("a");
        Open(a);
        DocumentHelper.UpdateDocument(a.GetHostedFilePath(), "x = 1;");
        Save(a);
        Assert.Equal("x = 1;", File.ReadAllText(a.GetFullScriptPath()));

        GMScript d = NewScript("d", true);
        Save(d);
        // A D&D script is saved only by the recorded D&D save request for its path.
        Assert.Equal(new[] { "save " + d.GetFullScriptPath() }, DnDManager.Requests);
    }

    [Fact]
    public void RefreshReloadsTheOpenDocumentUnlessTheReadFails()
    {
        GMScript a = NewScript("a");
        Open(a);
        File.WriteAllText(a.GetFullScriptPath(), "changed");
        Adapter(a).Refresh();
        Assert.Equal("changed", Text(a));
        // The refresh command gets the path with the project folder collapsed to ${project_dir}.
        Assert.Equal(("ce_refresh_document", (object)"${project_dir}/scripts/a/a.gml"), Command.Calls.Last());

        File.Delete(a.GetFullScriptPath());
        Adapter(a).Refresh();
        // After the file is deleted, the read fails and the text is kept, yet a second refresh
        // command is still issued.
        Assert.Equal("changed", Text(a));
        Assert.Equal(2, Command.Calls.Count(_call => _call.Name == "ce_refresh_document"));
    }

    [Fact]
    public void RenameMovesTheDocumentAndRenamesOnlyAnUneditedBoilerplate()
    {
        GMScript a = NewScript("a"), b = NewScript("b"), d = NewScript("d", true);
        Open(a, b);
        string oldPath = a.GetHostedFilePath();
        // This boilerplate has CRLF line ends and an extra blank line, yet it is still treated as
        // unedited. Script b gains a parameter, so its text counts as edited and is kept.
        DocumentHelper.UpdateDocument(oldPath, "function a(){\r\n\r\n\r\n}");
        DocumentHelper.UpdateDocument(b.GetHostedFilePath(), "function b(x){\n\n}");

        Rename(a, "a2");
        Rename(b, "b2");
        Rename(d, "d2");

        Assert.False(DocumentHelper.IsDocumentInMemory(oldPath));
        Assert.Equal("function a2(){\n\n}", Text(a));
        Assert.Equal("function b(x){\n\n}", Text(b));
        // Only the D&D script leads to a rename request.
        Assert.Equal(new[] { "rename d to d2" }, DnDManager.Requests);
    }

    [Fact]
    public void TheAssociatedScriptFileIsTheScriptsOwn()
    {
        GMScript a = NewScript("a");
        Assert.Equal(new[] { a.GetFullScriptPath() }, Adapter(a).GetAssociatedScriptFiles());
    }
}
