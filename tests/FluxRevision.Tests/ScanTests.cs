/*
 * Runs folder scans from MainForm against folders built for one case each: an empty folder, one
 * with no valid measure, and measures whose chambers differ. The steps answer each dialog in turn.
 * The asserts check the messages shown, that Cancel disposes the form, and the values applied to
 * every measure.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace FluxRevision.Tests
{
    /// <summary>
    /// The folder scan's error paths and the questions it asks about chamber, temperature and
    /// pressure.
    /// </summary>
    [Collection("program")]
    public class ScanTests
    {
        [Fact]
        public void EmptyOrInvalidFolder_AsksForAnotherAndCancelCloses()
        {
            string folder = Data.Empty();
            // BuildXML writes the settings with the empty folder as path before MainForm is
            // created.
            XmlHandler.path = folder;
            XmlHandler.BuildXML();
            MainForm main = new MainForm();
            bool empty = false, invalid = false;
            Ui.Run(main.Show,
                () => Ui.Click("OK"),
                () => (empty = Ui.Message("Empty folder")) && Ui.Click("OK"),
                delegate
                {
                    // A text file that is not a measure turns the next answer into the No valid
                    // files found message.
                    File.WriteAllText(Path.Combine(folder, "notes.txt"), "no measure");
                    return Ui.Click("OK");
                },
                () => (invalid = Ui.Message("No valid files found")) && Ui.Click("OK"),
                () => Ui.Click("Cancel"));
            Assert.True(empty);
            Assert.True(invalid);
            // Cancel on the last folder question must leave the main form disposed.
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void MixedChambers_CanBeReplacedAndTheValuesAppliedToAll()
        {
            string folder = Data.Copy("flux");
            string file = Path.Combine(folder, "m02.txt");
            // m02's chamber becomes B while the rest keep A, so the AckForm marks the chamber
            // label with (*).
            File.WriteAllText(file, File.ReadAllText(file).Replace("ACCUMULATION CHAMBER:\tA", "ACCUMULATION CHAMBER:\tB"));
            string chamberLabel = null;
            Measure[] measures = null;
            Ui.Session(folder, MODE.flux, delegate
            {
                AckForm ack = Ui.Open<AckForm>();
                if (ack == null)
                    return false;
                chamberLabel = Ui.Get<Label>(ack, "label4").Text;
                Ui.Get<RadioButton>(ack, "rb_replace").Checked = true;
                // With rb_applyall checked, index 3 of cb_acktype must come out as AC_TYPE.C on
                // all nine measures, together with pressure 900 and temperature 10.
                ack.cb_acktype.SelectedIndex = 3;
                Ui.Get<RadioButton>(ack, "rb_applyall").Checked = true;
                Ui.Get<TextBox>(ack, "tb_pres").Text = "900";
                Ui.Get<TextBox>(ack, "tb_temp").Text = "10";
                return Ui.Click("OK");
            }, delegate
            {
                if (!Ui.Listed())
                    return false;
                measures = Ui.List.measureList;
                return true;
            });
            Assert.EndsWith("(*)", chamberLabel);
            Assert.Equal(9, measures.Length);
            foreach (Measure m in measures)
            {
                Assert.Equal(AC_TYPE.C, m.accumulationChamber);
                Assert.Equal(900, m.pressure);
                Assert.Equal(10, m.temperature);
            }
        }
    }
}
