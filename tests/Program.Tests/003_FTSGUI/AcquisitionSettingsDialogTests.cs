/*
 * Saves the user settings under a unique description through the save dialog. It then finds that
 * description in the load dialog's list, checks the shown save time and the first node of the
 * details tree, and in the end removes every library entry with that description.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FTSGUI;
using RalleLin;
using RalleLin.Settings;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// Instrument ▸ Save Settings and Load Settings: a preset saved with its description becomes
    /// an entry of the settings library that the load dialog lists with its saved time.
    /// </summary>
    [Collection("RalleLin")]
    public class AcquisitionSettingsDialogTests
    {
        [Fact]
        public void SavedPresetIsListedWithItsDescriptionTimeAndDetails()
        {
            // A GUID makes the description unique, so Single finds exactly this run's entry and
            // the cleanup deletes nothing else.
            string description = "Preset " + Guid.NewGuid().ToString("N");
            AcquisitionSettingsLibrary library = GlobalData.AcquisitionSettingsLibrary();
            // One second of slack on each side keeps a shown time that drops fractions of a second
            // inside the range.
            DateTime before = DateTime.Now.AddSeconds(-1);
            try
            {
                // As Form1 hands it over: a copy of the user settings.
                var settings = new SoftwareSettings(GlobalData.UserSettings());
                using (var saveDialog = new SaveAcquisitionSettingsDialog())
                {
                    saveDialog.RegisterUserSettings(settings);
                    saveDialog.Show();
                    ((TextBox)saveDialog.Controls.Find("tbDescription", true).Single()).Text = description;
                    ((Button)saveDialog.Controls.Find("btnSave", true).Single()).PerformClick();
                    // OK is the save dialog's result once Save has accepted the description.
                    Assert.Equal(DialogResult.OK, saveDialog.DialogResult);
                }

                using (var loadDialog = new LoadAcquisitionSettingsDialog())
                {
                    // The library object here was fetched before saving; the new entry must be
                    // listed through it.
                    loadDialog.SetAcquisitionLibrary(library);
                    loadDialog.Show();
                    var list = (ListView)loadDialog.Controls.Find("propertiesList", true).Single();
                    ListViewItem row = list.Items.Cast<ListViewItem>().Single(item => item.Text == description);
                    // The second column shows the save time as text.
                    DateTime saved = DateTime.Parse(row.SubItems[1].Text);
                    Assert.InRange(saved, before, DateTime.Now.AddSeconds(1));

                    // Selecting the row fills the details tree.
                    row.Selected = true;
                    var details = (TreeView)loadDialog.Controls.Find("tvDetails", true).Single();
                    Assert.Equal("Spectrum Display Settings", details.Nodes[0].Text);
                }
            }
            finally
            {
                // Rereading from disk makes the in-memory list hold what the save wrote before
                // entries are searched.
                library.LoadFromDisk();
                // Counting down means a deletion never shifts an index still to be visited;
                // testing i-- > 0 on a uint stops after index 0 and skips the loop when the count
                // is 0.
                for (uint i = library.Count(); i-- > 0;)
                {
                    if (library.GetItem(i).Description() == description)
                        library.DeleteElement(i);
                }
            }
        }
    }
}
