/*
 * Drives the command through its dialog on the example drawing: a WinForms Idle handler waits for
 * the modal ExportForm to appear and lets each test act on its controls by name while ShowDialog
 * blocks. A second class checks that no dialog opens without an active drawing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Consulting.C3D.ExportForConstruction;
using ExportForConstruction.Example;
using Xunit;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ExportForConstruction.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a fresh active drawing in its
        /// own temporary folder.
        /// </summary>
        private readonly Document doc = TestDrawing.Open();

        // Runs the command and, once its dialog is shown, acts on the dialog's controls, found by name.
        private static void RunCommand(Action<Func<string, dynamic>> user)
        {
            EventHandler onIdle = null;
            // The handler removes itself once the form is found, so the user actions run once;
            // Single throws unless exactly one control has the name, and dynamic lets
            // SetItemChecked or PerformClick bind to whichever control is found.
            onIdle = (sender, e) =>
            {
                Form frm = Application.OpenForms.OfType<ExportForm>().FirstOrDefault();
                if (frm != null)
                {
                    Application.Idle -= onIdle;
                    user(name => frm.Controls.Find(name, true).Single());
                }
            };
            Application.Idle += onIdle;
            Commands.ExportForConstruction();
        }

        [Fact]
        public void ExportCreatesTheTickedPolylinesAndTheDialogShowsThemTickedNextTime()
        {
            RunCommand(control =>
            {
                // Corridor item 1 is ETW, after Crown, and site item 0 is Pad.
                control("lstCorridorFeatureLines").SetItemChecked(1, true);
                control("lstSiteFeatureLines").SetItemChecked(0, true);
                control("btnExport").PerformClick();
            });
            // ETW has two lines on each of two baselines, giving four C-EDGE polylines, followed
            // by the pad.
            Assert.Equal(new[] { "C-EDGE", "C-EDGE", "C-EDGE", "C-EDGE", "S-PAD" }, Program.ModelSpacePolylines(doc).Select(pl3d => pl3d.Split(':')[0]));
            DrawingExport dwg = Commands.ReadDrawingExport();
            Assert.Equal("ETW", Assert.Single(Assert.Single(dwg.Corridors).FeatureLine));
            Assert.Equal("Pad", Assert.Single(Assert.Single(dwg.Sites).FeatureLine));

            string ticked = "";
            RunCommand(control =>
            {
                foreach (string lst in new[] { "lstCorridorFeatureLines", "lstSiteFeatureLines" })
                {
                    foreach (string name in control(lst).CheckedItems)
                    {
                        ticked += name + " ";
                    }
                }
                control("btnCancel").PerformClick();
            });
            Assert.Equal("ETW Pad ", ticked);
            // Cancel exports nothing, so the count stays at the five from the first run.
            Assert.Equal(5, Program.ModelSpacePolylines(doc).Count());
        }
    }

    public class NoDrawingTests
    {
        [Fact]
        public void WithNoActiveDrawingTheCommandDoesNothing()
        {
            Acad.DocumentManager.MdiActiveDocument = null;
            Commands.ExportForConstruction();
            Assert.Empty(Application.OpenForms.OfType<ExportForm>());
        }
    }
}
