/*
 * Hosts a Pt2DForm on a shown WinForms form over a copy of the example project and records its
 * ApplicationInfo, MeasureRdy and AfterInitRuntime events in lists. It sets the licence type
 * through StandIn native entry points just before Start. The constructor returns only after the
 * first init event, Measure triggers one measurement and waits for a new result, and Dispose stops
 * the view, disposes the form, resets the licence type to "TE" and disposes the folder, in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pt2DClasses;
using Xunit;

namespace Tests
{
    /// <summary>The test-only entry points of the engine stand-in.</summary>
    public static class StandIn
    {
        [DllImport("PtRunControl.dll")]
        public static extern void PtStandIn_SetLicenceType(string type);
        /// <summary>
        /// The int that PtStandIn_QueueMessage returns is compared by the message tests before and
        /// after ReleaseRunControl.
        /// </summary>
        [DllImport("PtRunControl.dll")]
        public static extern int PtStandIn_QueueMessage(IntPtr runControl, int typ, int param, string text);
        [DllImport("PtRunControl.dll")]
        public static extern IntPtr _ICreateRunControl();
        [DllImport("PtRunControl.dll")]
        public static extern void ReleaseRunControl(IntPtr runControl);
    }

    /// <summary>A shown form with a started Pt2DForm on a copy of the example project, recording its events.</summary>
    public sealed class EngineHost : IDisposable
    {
        public readonly TestFolder Folder = new TestFolder("Pt2DClasses/example");
        public readonly Form Form = new Form();
        public readonly Pt2DForm View = new Pt2DForm();
        public readonly List<ApplicationInfoEventArgs> Infos = new List<ApplicationInfoEventArgs>();
        public readonly List<ResultEventArgs> Results = new List<ResultEventArgs>();
        public readonly List<string> Inits = new List<string>();

        /// <summary>
        /// setUp runs after the handlers are attached but before the view is added to the form and
        /// started, so settings such as the server ones are in place when Start runs.
        /// </summary>
        public EngineHost(string licenceType = "TE", Action<Pt2DForm> setUp = null)
        {
            View.WorkPath = Folder.Path;
            View.ProjectName = "Demo";
            View.InitialInstructionSetFile = "Demo.ptd";
            View.ApplicationInfo += (s, e) => Infos.Add(e);
            View.MeasureRdy += (s, e) => Results.Add(e);
            View.AfterInitRuntime += (s, e) => Inits.Add(e.Version);
            if (setUp != null) setUp(View);
            Form.Controls.Add(View);
            Form.Show();
            // Dispose puts the licence type back to "TE", the constructor's default, for the hosts
            // that follow.
            StandIn.PtStandIn_SetLicenceType(licenceType);
            View.Start();
            // The host waits for AfterInitRuntime and fails the test if PumpUntil reports that it
            // gave up.
            Assert.True(TestFolder.PumpUntil(() => Inits.Count > 0));
        }

        /// <summary>Measures once and waits for the results.</summary>
        public ResultEventArgs Measure()
        {
            // Counting results before the request lets the wait spot the new MeasureRdy even when
            // earlier results are already recorded.
            int n = Results.Count;
            View.RunControl.SingleMeasurement();
            Assert.True(TestFolder.PumpUntil(() => Results.Count > n));
            return Results[Results.Count - 1];
        }

        public void Dispose()
        {
            // The view is stopped before its form is disposed, and the licence reset precedes the
            // folder disposal.
            View.Stop();
            Form.Dispose();
            StandIn.PtStandIn_SetLicenceType("TE");
            Folder.Dispose();
        }
    }
}
