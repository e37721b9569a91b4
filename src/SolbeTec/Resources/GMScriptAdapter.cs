using System;
using System.Collections.Generic;
using System.IO;
using CoreResources.AssetCompilers;
using SolbeTec.DnD;
using SolbeTec.Core.Utils;
using SolbeTec.Core.Utils.Preferences;
using SolbeTec.FileAPI;
using SolbeTec.Plugins;
using SolbeTec.Resources.ExecutableCommandFramework;
using SolbeTec.TextEditor;
using SolbeTec.Utils;
using YYCodeEditor;

namespace SolbeTec.Resources
{
    /// <summary>
    /// Manages the ways in which an instance of GMScript interacts with the IDE as an entity.
    /// </summary>
    public class GMScriptAdapter : IDEResourceAdapter
    {
        /// <summary>
        /// A GMScript DOES NOT HAVE an object, DnD or code, a script is a script.
        /// </summary>
        public object DnDModule { get; private set; }

        public GMScriptAdapter(ResourceBase _res) : base(_res)
        {
        }

        //
        //___Resource Save Handling____________________________________________________________________________
        //

        /// <summary>
        /// Returns a list of save commands to be executed when this Resource gets saved
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<IExecutableCommand> GetSaveCommands()
        {
            // This is an iterator, so the cast and the command creation run only when the caller
            // enumerates the save commands.
            GMScript self = this.Resource as GMScript;
            yield return ExecutableCommand.Of("GMScriptAdapter -- save " + self.name, () =>
            {
                string scriptPath = self.GetFullScriptPath();

                // The write runs with file watching paused, so the save itself is not picked up as
                // an outside change to the script file.
                self.WhileNotWatchingFilesDo(() =>
                {
                    if (self.isDnD == false)
                    {
                        // Code scripts and D&D scripts go through different save helpers but use
                        // the same script path.
                        SaveHelper.SaveCodeFile(scriptPath, false, self.isModified);
                    }
                    else
                    {
                        SaveHelper.SaveDnDFile(scriptPath, false);
                    }
                });
            });
        }

        public override void Refresh()
        {
            base.Refresh();

            GMScript script = this.Resource as GMScript;

            // The path is collapsed to its project_dir macro form, and that same form is passed to
            // DocumentHelper and to the refresh command.
            string scriptFile = MacroExpansion.Collapse("project_dir", script.GetFullScriptPath(null)); // Refreshes the open script as well
            if (Utils.DocumentHelper.IsDocumentInMemory(scriptFile))
            {
                // The read is asynchronous. A document in memory is replaced with the disk text
                // only on success, and a failed read leaves it unchanged.
                FileSystem.ReadText(scriptFile,
                    (_text, _userdata) =>
                    {
                        DocumentHelper.UpdateDocument(scriptFile, (string)_text);
                    },
                    (_error, _message, _data) =>
                    {
                    }
                );
            }

            // This runs whether or not the document was in memory.
            Command.execute("ce_refresh_document", scriptFile);
        }

        /// <summary>
        /// Splits both texts on any line-ending style and drops empty entries. Blank lines and
        /// CRLF/LF differences are therefore ignored, so "a\r\n\r\nb" equals "a\nb", but trailing
        /// spaces still count.
        /// </summary>
        private bool CompareScriptContents( string _srcFile, string _otherFile )
        {
            bool same = false;

            String[] NewlineStrings = { "\r\n", "\n\r", "\r", "\n" };
            String[] srclines = _srcFile.Split(NewlineStrings, StringSplitOptions.RemoveEmptyEntries);
            String[] otherlines = _otherFile.Split(NewlineStrings, StringSplitOptions.RemoveEmptyEntries);

            if (srclines.Length == otherlines.Length)
            {
                same = true;
                // Lines are compared from the last one backwards, and the loop stops at the first
                // mismatch.
                for (int i = srclines.Length - 1; same && i >= 0; i--)
                {
                    same = srclines[i] == otherlines[i];
                }
            }

            return same;
        }

        /// <summary>
        /// Occurs when the resource has been renamed. We can update the boilerplate comment if its never been edited, as well as update the document if its loaded.
        /// </summary>
        /// <param name="_oldName">The old name of the resource, in order to look up any files that may be using the old name.</param>
        public override void Renamed(string _oldName)
        {
            GMScript self = this.Resource as GMScript;
            string oldFileName = self.GetFullScriptPath(_oldName);
            string newFileName = self.GetFullScriptPath(null);

            // The document is renamed before the handlers run, so they see it under the new path.
            DocumentHelper.RenameDocument(oldFileName, newFileName);

            if (self.isDnD == true)
            {
                HandleDnDRename(_oldName);
            }
            else
            {
                HandleCodeRename(_oldName);
            }
        }

        /// <summary>
        /// Handles D&Ds when renamed. Updates all states
        /// </summary>
        /// <param name="oldName"></param>
        private void HandleDnDRename(String oldName)
        {
            DnDManager.RenameFuncDecl(this.Resource as GMScript, oldName);
        }

        /// <summary>
        /// Handles code-only scripts when renamed, updates boilerplate if one exists.
        /// </summary>
        /// <param name="oldName"></param>
        private void HandleCodeRename(String oldName)
        {
            // By now Renamed has already moved the document, so the current (new) path is the one
            // to look up.
            string oldFileName = (this.Resource as GMScript).GetFullScriptPath(null);
            string newName = this.Resource.name;
            YYCodeEditor.Document document = (YYCodeEditor.Document)TextEditorManager.TheCodeEditor.GetDocument(oldFileName);
            if (document != null)
            {
                string documentText = document.GetText();
                string oldBoilerPlate = GetBoilerPlate(oldName);
                // The starter code is replaced only if the text still equals the old name's
                // starter code. Any user edit keeps the text as it is.
                if (CompareScriptContents(documentText, oldBoilerPlate))
                {
                    // Matched the boilerplate before the rename, we can just rename the boilerplate and save the new boilerplate to the document
                    string boilerPlateToUse = GetBoilerPlate(newName);
                    DocumentHelper.UpdateDocument(oldFileName, boilerPlateToUse, true);
                }
            }
        }

        /// <summary>
        /// Returns the file path for the saved script. In this case we return the 
        /// file path to the Script..gml file.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetAssociatedScriptFiles()
        {
            GMScript self = this.Resource as GMScript;
            // Relative script path joined to the resource directory, giving a single entry.
            string path = Path.Combine(self.GetDirectory(), self.GetScriptPath());

            // We should only have a single one of these.
            return new List<string>() { path };
        }

        private const string kFunctionDecl = "function ${funcName}(){\n\n}";

        /// <summary>
        /// Returns the boilerplate text for the resource, prefixed with the default comment
        /// from the preferences when that is enabled.
        /// </summary>
        /// <param name="_resName"></param>
        /// <returns></returns>
        public string GetBoilerPlate(string _resName)
        {

            MacroExpansion me = new MacroExpansion();
            me.add("funcName", _resName);

            // With the comment preference off or null, the result is just the declaration. For
            // "foo" that is "function foo(){\n\n}".
            string defaultComment = String.Empty;
            // Add the default comment
            if (PreferencesManager.Get<bool>("machine.Script Editor.showdefaultcomment"))
            {
                string authorComment = PreferencesManager.Get<string>("machine.Script Editor.defaultcomment");
                if (authorComment != null)
                    defaultComment = authorComment;
            }
            //don't add an empty line if we don't need to
            if (!String.IsNullOrEmpty(defaultComment))
                defaultComment += Environment.NewLine;

            defaultComment += me.expand(kFunctionDecl, false);

            return defaultComment;

        }

        /// <summary>
        /// Returns the D&D boilerplate. Not used!
        /// </summary>
        /// <param name="_resName"></param>
        /// <returns></returns>
        private string GetDnDBoilerPlate(string _resName)
        {
            return DnDManager.GetBoilerPlate(_resName);
        }

        /// <summary>
        /// When a code script is added to the project, its file is created with the boilerplate text.
        /// </summary>
        /// <param name="_project"></param>
        public override void AddedToProject(GMProject _project)
        {
            // No script file is written while importing.
            if (ProjectInfo.Importing == true)
            {
                return;
            }

            // Nothing to create if this is a DnD
            GMScript self = this.Resource as GMScript;
            if (self.isDnD == false)
            {
                string scriptPath = self.GetFullScriptPath(null);
                string boilerPlate = this.GetBoilerPlate(self.name);

                // Creating the file through a source-control action records the new file. End
                // closes the action.
                SourceControlAction aae = new SourceControlAction("Script Create");
                aae.AddNewTextFile(scriptPath, boilerPlate);
                aae.End();
            }
        }
    }
}
