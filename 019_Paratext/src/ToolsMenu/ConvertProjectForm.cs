/*
 * Shows a dialog for copying a project into a new project with chosen changes, then runs the
 * conversion behind a progress display. The constructor fills an HTML template with styles,
 * localized labels and normalization options, opens it in a help window and hooks that window's
 * events. OnControlReady fills the fields once the page has loaded. OnHtmlButtonClick dispatches
 * on the clicked element's id: it adds or removes entries in the shared old-to-new registration
 * name map, or on Ok it validates the input, stores the choices in fields and hands them and the
 * map to the converter. Afterwards the new project is committed and the window closed.
 */
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.Repository;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;
using HelpSystem;
using Paratext.Repository;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Diagnostics;

namespace Paratext.ToolsMenu
{

  /// <summary>
  /// Wraps an IHtmlHelpWindow rather than being a form itself, so all display, events and modal
  /// behaviour go through that window, which Dispose also disposes.
  /// </summary>
  public class ConvertProjectForm : IModalWindow, IDisposable
  {
    /// <summary>
    /// The ids styled here match the elements in _html. The usermap box has a fixed 70px height and
    /// scrolls vertically, so a long map does not grow the dialog. The ##HELPCSS## marker is passed
    /// through unchanged by this class.
    /// </summary>
    private const string _css = @"
#bottomPanel
{
  position: fixed; bottom: 0px; left: 0px; width: 100%; height: 30px;
}

.textboxLabel
{
  display: inline-block;
  min-width: 220px;
}

#groupbox1
{
  border: 1px solid rgb(190,210,255);
  padding-top: 8px;
  padding-bottom: 8px;
  padding-left: 6px;
}

#groupbox2
{
  border: 1px solid rgb(190,210,255);
  padding-top: 8px;
  padding-bottom: 8px;
  padding-left: 6px;
}

#groupbox3
{
  border: 1px solid rgb(190,210,255);
  padding-top: 8px;
  padding-bottom: 8px;
  padding-left: 6px;
}

#usermap
{
  min-height: 70px;
  max-height: 70px;
  overflow-y: auto;
}

##HELPCSS##

";

    /// <summary>
    /// A composite format string: {0} takes the style sheet, {1}-{8} and {9} the localized labels,
    /// and {10} the option list for NormalizationForm. The CSS goes in through {0} as an argument,
    /// so its braces are never parsed as format items. The element ids are the ones the handlers
    /// read back.
    /// </summary>
    private const string _html = @"<html>
<style>
{0}
</style>
<body>
<div id='topPanel'>
 <div id='groupbox1'>
 <div>
  <span class='textboxLabel'>{1}</span><Input id='OldProjectName' type='text' readonly>
 </div>
 <div>
  <span class='textboxLabel'>{2}</span><Input id='NewProjectName' type='text'>
 </div>
</div>
<div id='groupbox2'>
 <div>
  <label id='chkRemoveDeletedFiles'><input id='RemoveDeletedFiles' type='checkbox' name='RemoveDeletedFiles' value='RemoveDeletedFiles'/>{3}</label>
 </div>
 <div>
  <label id='chkCleanupPTLiveCommits'><input id='SquashPTLiveCommits' type='checkbox' name='SquashPTLiveCommits' value='SquashPTLiveCommits'/>{4}</label>
 </div>
 <div>
  <label id='chkConvertEncoding'><input id='ConvertToUnicode' type='checkbox' name='ConvertToUnicode' value='ConvertToUnicode'/>{5}</label>
 </div>
 <div>
  <label id='cmbNormalization'><span class='textboxlabel'>{9}</span><select id='NormalizationForm'>{10}</select></label>
 </div>
</div>
 <div id='groupbox3'>
  <div>
   {6} <select id='OldUser' name='OldUser'></select> {7} <input id='NewUser' type='text' name ='NewUser'><button id='AddUserMap'>{8}</button>
  </div>
  <div id='usermap'><!--Place holder for listing users--></div>
 </div>
</div>
<!-- ##HELPPANEL## -->
</body>
</html>";

    // under no circumstances is the selection control to have the same background as the rest of the body
    private static readonly string htmlControlColor = Colors.ConvertToRgbString(SystemColors.Control);

    private readonly ScrText convertFromProject;
    /// <summary>
    /// Keys are old registration names and values new ones. The add handler rejects a key already
    /// present and a value already used, so the mapping stays one-to-one.
    /// </summary>
    private readonly Dictionary<string, string> userMap = new Dictionary<string, string>();
    /// <summary>
    /// Names offered in the OldUser drop-down, filled once in the constructor.
    /// </summary>
    private readonly List<string> uniqueCommitNames;
    /// <summary>
    /// These five fields are set only by the Ok handler, just before the conversion reads them.
    /// </summary>
    private string newProjectName;
    private bool removeDeletedFilesFromHistory;
    private bool cleanUpPTLiveCommits;
    private bool convertEncodingToUtf8;
    private ProjectNormalization normalization;
    private readonly IHtmlHelpWindow htmlHelpWindow;

    static readonly string oldProjectShortName = Localizer.Str("ConvertProjectForm_1", "Old Project short name:");
    static readonly string newProjectShortName = Localizer.Str("ConvertProjectForm_2", "New Project short name:");
    static readonly string removeDeletedFilesFromProjectHistory = Localizer.Str("ConvertProjectForm_3", "Remove deleted files from project history.");
    static readonly string cleanupPTLiveCommits = Localizer.Str("ConvertProjectForm_4", "Clean up Paratext Live history.");
    static readonly string convertToUnicode = Localizer.Str("ConvertProjectForm_5", "Convert encoding to 65001 - Unicode (UTF8).");
    static readonly string replaceOldUser = Localizer.Str("ConvertProjectForm_6", "Replace old Registration Name");
    static readonly string with = Localizer.Str("ConvertProjectForm_7", "With");
    static readonly string add = Localizer.Str("ConvertProjectForm_8", "Add");
    static readonly string normalizationPrompt = Localizer.Str("ConvertProjectForm_9", "Normalization:");
    static readonly string normalizationNotAllowed = Localizer.Str("ConvertProjectForm_10", "Not Allowed");
    static readonly string normalizationUnchanged = Localizer.Str("ConvertProjectForm_11", "Unchanged");
    static readonly string normalizationNfc = Localizer.Str("ConvertProjectForm_12", "Composed (NFC)");
    static readonly string normalizationNfd = Localizer.Str("ConvertProjectForm_13", "Decomposed (NFD)");
    static readonly string normalizationNone = Localizer.Str("ConvertProjectForm_14", "None (Not Recommended)");

    public ConvertProjectForm(ScrText convertFromProject)
    {
      // The body background rule is put ahead of _css, so the window's control colour sets the
      // page background. The options start with convertToUTF8 false because the Unicode checkbox
      // starts unchecked.
      htmlHelpWindow = HelpSystemAccess.ShowHtmlHelpWindow(string.Format(_html, "body { background-color: " + htmlControlColor + "; }" + _css, oldProjectShortName, newProjectShortName, removeDeletedFilesFromProjectHistory,
          cleanupPTLiveCommits, convertToUnicode, replaceOldUser, with, add, normalizationPrompt, NormalizationOptions(convertFromProject, false)), 30);

      htmlHelpWindow.Text = Localizer.Str("ConvertProjectForm_15", "Convert Project");
      htmlHelpWindow.Name = "ConvertProjectForm";
      htmlHelpWindow.MinimumSize = new Size(700, 400);
      htmlHelpWindow.HelpText = Localizer.Str("ConvertProjectForm_16", "This dialog allows converting your project into another project applying chosen transformations. This process can take a long time. You must enter the name of a registered Paratext user in the “With” box, spelling it exactly as it appears in the user’s official registration.");
      htmlHelpWindow.ControlReady += OnControlReady;
      htmlHelpWindow.HtmlButtonClick += OnHtmlButtonClick;
      htmlHelpWindow.HtmlCheckBoxClick += OnHtmlCheckBoxClick;
      htmlHelpWindow.Resize += OnResize;
      this.convertFromProject = convertFromProject;
      // Joins names from the repository's commit history with permitted users and comment authors.
      // Duplicates are dropped and names keep the order of first appearance.
      this.uniqueCommitNames = HgConvert.GetUniqueCommitNames(this.convertFromProject.Directory).Union(GetUsersOnProject(convertFromProject)).Distinct().ToList();
    }

    public void Dispose()
    {
      htmlHelpWindow.Dispose();
    }

    #region IModalWindow implementation
    public AlertResult ShowModalWindow(System.ComponentModel.IComponent owningControl = null) =>
      htmlHelpWindow.ShowModalWindow(owningControl);
    #endregion

    /// <summary>Run this once the HTML control is fully loaded. Good for initialization.</summary>
    private void OnControlReady()
    {
      htmlHelpWindow.SetHtmlTextBoxValue("OldProjectName", convertFromProject.Name);
      // A project already on code page 65001 cannot be converted to it again, so the checkbox is
      // disabled.
      if (this.convertFromProject.Settings.Encoder == 65001)
      {
        htmlHelpWindow.DisableHtmlControl("ConvertToUnicode");
      }
      // Every name from history, permissions and comments can be picked as the old user.
      foreach (string userName in this.uniqueCommitNames)
      {
        htmlHelpWindow.AddHtmlComboBoxValue("OldUser", userName);
      }
    }

    /// <summary>Handles clicking of buttons in the HTML</summary>
    private void OnHtmlButtonClick(string id)
    {
      if (id == "Cancel")
      {
        htmlHelpWindow.Close();
      }
      if (id == "Ok")
      {
        // The trimmed name is compared case-insensitively with the old one, so "ABC" against an
        // old "abc" is rejected.
        newProjectName = htmlHelpWindow.GetHtmlTextBoxValue("NewProjectName").Trim();

        if (string.IsNullOrEmpty(htmlHelpWindow.GetHtmlTextBoxValue("NewProjectName"))
            || string.Equals(newProjectName, convertFromProject.Name, StringComparison.CurrentCultureIgnoreCase))
        {
          Alert.Show(Localizer.Str("ConvertProjectForm_17", "You need to enter project short name. This name needs to be different from the old name."));
          return;
        }

        string errorMsg = ParatextUtils.ValidateShortName(newProjectName);
        if (errorMsg != null)
        {
          Alert.Show(string.Format(Localizer.Str("ConvertProjectForm_18", "Invalid project short name : {0}"), errorMsg));
          return;
        }

        // Every option is read before the conversion starts; the conversion code never reads the
        // HTML controls.
        this.removeDeletedFilesFromHistory = htmlHelpWindow.GetHtmlCheckBoxValue("RemoveDeletedFiles");
        this.cleanUpPTLiveCommits = htmlHelpWindow.GetHtmlCheckBoxValue("SquashPTLiveCommits");
        this.convertEncodingToUtf8 = htmlHelpWindow.GetHtmlCheckBoxValue("ConvertToUnicode");
        // The value is matched against the localized option texts. "Unchanged", "None" and "Not
        // Allowed" all fall to notSet.
        var normalizationSelection = htmlHelpWindow.GetHtmlComboBoxValue("NormalizationForm");
        if (normalizationSelection == normalizationNfc)
        {
          this.normalization = ProjectNormalization.nfc;
        }
        else if (normalizationSelection == normalizationNfd)
        {
          normalization = ProjectNormalization.nfd;
        }
        else
        {
          // No normalization. Either because encoding is already Unicode, or because user chose it.
          normalization = ProjectNormalization.notSet;
        }
        this.PerformConvertWithProgress();
      }
      if (id == "AddUserMap")
      {
        string addOldUser = htmlHelpWindow.GetHtmlComboBoxValue("OldUser");
        string addNewUser = htmlHelpWindow.GetHtmlTextBoxValue("NewUser");
        if (string.IsNullOrEmpty(addOldUser) || string.IsNullOrEmpty(addNewUser))
          return;

        // An old name can be mapped only once; to change it, remove the entry first.
        if (userMap.ContainsKey(addOldUser))
          return;

        // Returns the name to use, possibly the server's casing or its suggested name, or null
        // when the user backed out.
        addNewUser = ValidateUserName(addNewUser.Trim());
        if (addNewUser == null)
          return;

        // Example: mapping "Joe" to "joe" is refused, because the comparison ignores case.
        if (addOldUser.Equals(addNewUser, StringComparison.OrdinalIgnoreCase))
        {
          Alert.Show(Localizer.Str("ConvertProjectForm_19", "The new user name can not be the same as the old user name."), Localizer.Str("ConvertProjectForm_20", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
          return;
        }
        if (userMap.ContainsValue(addNewUser))
        {
          Alert.Show(Localizer.Str("ConvertProjectForm_21", "The new user name can not be the same as an existing new user name."), Localizer.Str("ConvertProjectForm_22", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
          return;
        }

        userMap[addOldUser] = addNewUser;
        RefreshUserMapDisplay();
      }
      // Remove buttons are built by RefreshUserMapDisplay with the id "Remove" plus the old name;
      // Substring(6) skips the six letters of "Remove", so "RemoveJoe" yields "Joe".
      if (id.StartsWith("Remove"))
      {
        string removeOldUser = id.Substring(6);
        userMap.Remove(removeOldUser);
        RefreshUserMapDisplay();
      }
    }

    /// <summary>Handles clicking checkboxes in HTML</summary>
    private void OnHtmlCheckBoxClick(string id)
    {
      if (id == "ConvertToUnicode")
      {
        // The click comes on mousedown, before the box toggles, so the state after the click is
        // the negated one. Checking the box offers NFC and NFD, and unchecking it offers only
        // "Not Allowed".
        htmlHelpWindow.SetHtmlElementsInnerHtml("NormalizationForm",
            NormalizationOptions(convertFromProject, !htmlHelpWindow.GetHtmlCheckBoxValue(id)));
      }
    }

    /// <summary>Handles resizing of the HTML window.</summary>
    private void OnResize(object sender, EventArgs e)
    {
      // Runs on every resize, so the user map is re-constrained against helpPanel each time the
      // window changes size.
      htmlHelpWindow.ConstrainSizeOfElement("usermap", "helpPanel", 15);
    }

    /// <summary>
    /// Lazily yields permitted users first, then comment authors; a name may appear twice, and the
    /// caller removes duplicates.
    /// </summary>
    private static IEnumerable<string> GetUsersOnProject(ScrText scrText)
    {
      foreach (var user in scrText.Permissions.Users)
        yield return user.UserName;
      foreach (var comment in CommentManager.UsersWithComments(scrText))
        yield return comment;
    }

    /// <summary>
    /// Builds the option list for the normalization drop-down. A non-UTF8 project offers NFC and
    /// NFD only when conversion is chosen, and otherwise only "Not Allowed". A UTF8 project without
    /// a set form offers NFC, NFD and None. A UTF8 project with a form offers "Unchanged" plus the
    /// other form, e.g. nfd gives Unchanged and NFC, and any other set form gives Unchanged and
    /// NFD.
    /// </summary>
    private static string NormalizationOptions(ScrText convertFromProject, bool convertToUTF8)
    {
      if (convertFromProject.Settings.Encoder != 65001)
      {
        if (convertToUTF8)
        {
          return $"<option>{normalizationNfc}</option><option>{normalizationNfd}</option>";
        }
        else
        {
          return $"<option>{normalizationNotAllowed}</option>";
        }
      }
      if (convertFromProject.Settings.NormalizationForm == ProjectNormalization.notSet)
      {
        return $"<option>{normalizationNfc}</option><option>{normalizationNfd}</option><option>{normalizationNone}</option>";
      }
      var options = (convertFromProject.Settings.NormalizationForm == ProjectNormalization.nfd) ?
          normalizationNfc :
          normalizationNfd;
      return $"<option>{normalizationUnchanged}</option><option>{options}</option>";
    }

    private void PerformConvert()
    {
      // Outstanding edits are committed first, so the converted history includes them.
      VersioningManager.Get(convertFromProject).Commit(
        Localizer.Str("ConvertProjectForm_23", "Committed outstanding changes before converting project."), false);

      ParatextProjectConvert converter;
      try
      {
        // A failure to construct the converter is traced and shown, then rethrown to the progress
        // runner, with nothing to roll back yet.
        converter = new ParatextProjectConvert(convertFromProject, this.newProjectName, userMap, this.removeDeletedFilesFromHistory,
              this.cleanUpPTLiveCommits, this.convertEncodingToUtf8, this.normalization);
      }
      catch (Exception ex)
      {
        Trace.TraceError(ex.ToString());
        Alert.Show(string.Format(Localizer.Str("ConvertProjectForm_24", "Failed to start conversion.\n{0}"), ex.Message));
        throw;
      }

      int lastRev = -1;
      IProgressSession progress = null;
      // Called by the converter with (current, total). The session is created when current is 0.
      // Cancellation is checked on every call and raised as ProgressCancelledException, which the
      // catch below turns into a rollback.
      converter.HgConvertObject.ConvertProgress += (current, total) =>
          {
            if (current == 0)
            {
              progress = Progress.Mgr.StartTask(current, total);
            }
            if (Progress.Mgr.Cancelled)
            {
              throw new ProgressCancelledException();
            }

            // Only a rising count advances the bar. Callbacks 0, 1, 1, 2 give three increments,
            // and the repeated 1 is skipped.
            if (lastRev < current)
            {
              lastRev = current;

              if (progress != null)
              {
                progress.Text = string.Format(Localizer.Str("ConvertProjectForm_25", "Convert Progress: {0} of {1}"), current, total);
                progress.Incr();
              }
            }
          };

      // Cancellation and failure both roll back. Only a clean return from Convert sets success,
      // and the progress session is disposed in every case.
      bool success = false;
      try
      {
        converter.Convert();
        success = true;
      }
      catch (ProgressCancelledException)
      {
        converter.Rollback();
      }
      catch (Exception ex)
      {
        Trace.TraceError(ex.ToString());
        Alert.Show(string.Format(Localizer.Str("ConvertProjectForm_26", "The conversion of the project failed.\n{0}"), ex.Message));
        converter.Rollback();
      }
      finally
      {
        progress?.Dispose();
      }

      if (success)
      {
        // If the current registered user was renamed in the map, the final commit is made under
        // the new name; otherwise commitUser stays null.
        userMap.TryGetValue(RegistrationInfo.DefaultUser.Name, out var commitUser);
        // refreshIfMissing is false, so the lookup covers only projects already in the
        // collection, which is where the conversion leaves the new project.
        var newScrText = ScrTextCollection.Get(this.newProjectName, refreshIfMissing: false);
        RegistrationInfo.PerformAsUser(commitUser, () =>
        {
          VersionedText versioned = VersioningManager.Get(newScrText);
          // forceCommit is passed so the closing commit is recorded with the old and new short
          // names.
          versioned.Commit(string.Format(Localizer.Str("ConvertProjectForm_27", "After Convert Project complete: {0} -> {1}"), convertFromProject.Name, this.newProjectName), forceCommit: true);
        });

        // A lock on the whole new project is taken and released at once. Nothing is written while
        // it is held, so the release-and-notify call is the point. If no lock is returned, this
        // step is skipped.
        var sessionLock = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(newScrText), "", null);
        if (sessionLock != null)
        {
          sessionLock.ReleaseAndNotify();
        }
      }
    }

    private void PerformConvertWithProgress()
    {
      // PerformConvert runs on the calling thread, and cancelling asks for confirmation first.
      ProgressUtils.ExecuteOnSameThread(Localizer.Str("ConvertProjectForm_28", "Converting"), CancelModes.CancelWithConfirm,
                                        this.PerformConvert);
      // The window closes after success, cancel or failure alike, once the progress display is gone (a window under a
      // modal one is disabled, and a disabled window does not close under Mono).
      htmlHelpWindow.Close();
    }

    /// <summary>
    /// The whole list is rebuilt on each change. Names are HTML-encoded both as text and inside the
    /// Remove button ids that the click handler parses.
    /// </summary>
    private void RefreshUserMapDisplay()
    {
      StringBuilder html = new StringBuilder();
      foreach (var user in this.userMap)
      {
        string encodedKey = WebUtility.HtmlEncode(user.Key);
        string encodedValue = WebUtility.HtmlEncode(user.Value);
        html.Append($"<div><em>{Localizer.Str("ConvertProjectForm_29", "Replacing")}</em> <strong>{encodedKey}</strong> <em>{Localizer.Str("ConvertProjectForm_30", "with")}</em> <strong>{encodedValue}</strong><button id='Remove{encodedKey}'>{Localizer.Str("ConvertProjectForm_31", "Remove")}</button></div>");
      }
      htmlHelpWindow.SetHtmlElementsInnerHtml("usermap", html.ToString());
    }

    /// <summary>
    /// Returns the name to store, or null if the user declined. A name missing on the server is
    /// still accepted after a notice, so a user can be mapped before registering.
    /// </summary>
    private static string ValidateUserName(string userName)
    {
      try
      {
        if (ValidateUserName(ref userName, Localizer.Str("ConvertProjectForm_32", "Replace Old Registration Name")))
        {
          return userName;
        }
      }
      catch (NonexistentUserException)
      {
        Alert.Show(String.Format(Localizer.Str("ConvertProjectForm_33", "Registration Name '{0}' was not found on the server.\n\nThis user will be unable to access this project until they register as '{0}'."), userName), Localizer.Str("ConvertProjectForm_34", "Convert Project"), AlertButtons.OK, AlertLevel.Information);
        return userName;
      }
      return null;
    }

    /// <summary>
    /// Uses the server's first match. An exact match returns true unchanged. A match differing only
    /// in case silently adopts the server's casing, e.g. "jon smith" becomes "Jon Smith". Any other
    /// match prompts: Yes substitutes the server's name, while No and Cancel return false.
    /// </summary>
    private static bool ValidateUserName(ref string userName, string alreadyLocalizedLabel)
    {
      string matchingUser = RegistryServer.Default.GetUsersMatching(userName).First();

      if (userName != matchingUser)
      {
        if (!userName.Equals(matchingUser, StringComparison.OrdinalIgnoreCase))
        {
          AlertResult promptResult = Alert.Show(String.Format(
              Localizer.Str("ConvertProjectForm_35", "Registration Name '{0}' was not found. This user will be unable to access this project until they register as '{0}'.\n\nWould you like to add '{1}' instead?"), userName, matchingUser),
              alreadyLocalizedLabel,
              AlertButtons.YesNoCancel, AlertLevel.Question);
          if (promptResult == AlertResult.No)
          {
            return false;
          }
          if (promptResult == AlertResult.Yes)
          {
            // Use the name the server suggested
            userName = matchingUser;
            return true;
          }
          // Cancel abandons the addition
          return false;
        }
        // Otherwise, use the correct casing but proceed with the mapping
        userName = matchingUser;
      }
      return true;
    }
  }
}
