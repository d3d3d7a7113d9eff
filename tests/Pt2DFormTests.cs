/*
 * Tests Pt2DForm and its PtRunControl through EngineHost. They cover start-up messages and
 * MeasureRdy results, each queued message kind raising ApplicationInfo, licence-dependent mode
 * changes, and item, comment and variable calls on the run control. List navigation is tested with
 * PtNameInstance. Each test owns its host, so Infos and Results hold only that test's events, and
 * several tests clear Infos first so start-up messages do not count.
 */
using System;
using System.Linq;
using Pt2DClasses;
using Pt2dClient;
using Xunit;

namespace Tests
{
    public class Pt2DFormTests
    {
        [Fact]
        public void StartLoadsTheInstructionSetAndAMeasurementRaisesMeasureRdy()
        {
            using (var host = new EngineHost())
            {
                // A fixed 200 wait lets late start-up messages arrive before Infos is checked.
                TestFolder.PumpUntil(() => false, 200);
                Assert.Equal(new[] { "PtRunControl stand-in 1.0" }, host.Inits);
                Assert.Contains(host.Infos, i => i.Typ == PtMsgTyp.PT_MSG_STATUS && i.Text == "PtRunControl stand-in 1.0");
                Assert.Contains(host.Infos, i => i.Typ == PtMsgTyp.PT_MSG_PP_CHANGED && i.Text == "Demo.ptd");

                ResultEventArgs r = host.Measure();
                Assert.Equal("Demo.ptd", r.PP_Name);
                Assert.Equal(0, r.Result);
                // The first measurement of a fresh host has log file number 1.
                Assert.Equal(1, r.LogFileNumber);
                Assert.Equal(new[] { "width", "height" }, r.ResultItems.Select(i => i.Name));
                Assert.Equal(new[] { "12.500", "7.250" }, r.ResultItems.Select(i => i.Text));
                Assert.Equal("mm", r.ResultItems[0].Comment);
                Assert.Equal(new[] { 2, 12 }, r.ResultItems.Select(i => i.GetParam(0)));
                Assert.Equal(14, r.ResultItems[0].GetParam(2));
                Assert.Equal(7.25, r.ResultItems[1].UserVal1);

                // After StoreNext the picture list holds one entry with a 64-pixel-wide thumbnail.
                host.View.RunControl.StoreNext();
                var pictures = host.View.GetPictureList();
                Assert.Single(pictures);
                Assert.Equal(64, pictures[0].miniBitmap.Width);

                host.View.Stop();
                // Assert.Throws needs exactly Exception, not a subtype, when RunControl is read
                // after Stop.
                Assert.Throws<Exception>(() => host.View.RunControl);
            }
        }

        [Fact]
        public void EachMessageKindRaisesItsEventOnceAndItsHandlesAreReleased()
        {
            using (var host = new EngineHost())
            {
                // A separate run control handle is created only to queue messages; the view must
                // raise one ApplicationInfo per kind, in queue order.
                IntPtr rc = StandIn._ICreateRunControl();
                var kinds = new[] { PtMsgTyp.PT_MSG_APPL_WIN_SIZE, PtMsgTyp.PT_MSG_APPL_SPLIT_SIZE, PtMsgTyp.PT_MSG_APPL_DATA_CHANGED,
                    PtMsgTyp.PT_MSG_APPL_SELECT_ITEM, PtMsgTyp.PT_MSG_APPL_SNAP, PtMsgTyp.PT_MSG_TIME_STAMP,
                    PtMsgTyp.PT_MSG_CLOSE_ALL_RES_WIN, PtMsgTyp.PT_MSG_PP_CHANGED, PtMsgTyp.PT_MSG_APPL_A_HWND, PtMsgTyp.PT_MSG_APPL_QUIT };
                host.Infos.Clear();
                // liveBefore keeps the count from the first QueueMessage call. After release and
                // delivery, a call with a zero handle must return that same count.
                int liveBefore = -1;
                foreach (var kind in kinds)
                {
                    int live = StandIn.PtStandIn_QueueMessage(rc, (int)kind, 0, "text of " + kind);
                    if (liveBefore < 0) liveBefore = live;
                }
                StandIn.ReleaseRunControl(rc);
                Assert.True(TestFolder.PumpUntil(() => host.Infos.Count == kinds.Length));
                // The extra 100 wait after all kinds arrived lets any duplicate events show up
                // before the order is compared.
                TestFolder.PumpUntil(() => false, 100);
                // Joining both sequences compares order and count at once. Infos[5] is the sixth
                // kind, PT_MSG_TIME_STAMP, and its text arrives unchanged.
                Assert.Equal(string.Join(",", kinds), string.Join(",", host.Infos.Select(i => i.Typ)));
                Assert.Equal("text of PT_MSG_TIME_STAMP", host.Infos[5].Text);
                Assert.Equal(liveBefore, StandIn.PtStandIn_QueueMessage(IntPtr.Zero, 0, 0, null));
            }
        }

        [Fact]
        public void TheLicenceTypeTeNeverChangesTheModeButMeasuresOnAMeasureRequest()
        {
            using (var host = new EngineHost())
            {
                // With licence TE, LIVE and SETUP raise no message at all, while MEASURE runs one
                // measurement.
                host.Infos.Clear();
                host.View.RunControl.SetMode(PtRunMode.PT_RUN_MODE_LIVE);
                host.View.RunControl.SetMode(PtRunMode.PT_RUN_MODE_SETUP);
                TestFolder.PumpUntil(() => false, 200);
                Assert.Empty(host.Infos);
                host.View.RunControl.SetMode(PtRunMode.PT_RUN_MODE_MEASURE);
                Assert.True(TestFolder.PumpUntil(() => host.Results.Count == 1));
            }
        }

        [Fact]
        public void AnotherLicenceTypeChangesTheModeAndOnlySetupAllowsSingleMeasurements()
        {
            using (var host = new EngineHost("FULL"))
            {
                host.View.RunControl.SetMode(PtRunMode.PT_RUN_MODE_LIVE);
                // PT_MSG_APPL_MODE reports parameter 2 after LIVE and 0 after SETUP.
                Assert.True(TestFolder.PumpUntil(() => host.Infos.Any(i => i.Typ == PtMsgTyp.PT_MSG_APPL_MODE && i.Parameter == 2)));
                // In live mode a single measurement gives no result; after setup, Measure gets one
                // with both items.
                host.View.RunControl.SingleMeasurement();
                TestFolder.PumpUntil(() => false, 200);
                Assert.Empty(host.Results);
                host.View.RunControl.SetMode(PtRunMode.PT_RUN_MODE_SETUP);
                Assert.True(TestFolder.PumpUntil(() => host.Infos.Any(i => i.Typ == PtMsgTyp.PT_MSG_APPL_MODE && i.Parameter == 0)));
                Assert.Equal(2, host.Measure().ResultItems.Count);
            }
        }

        [Fact]
        public void RunControlCallsGiveBackWhatTheEngineHolds()
        {
            using (var host = new EngineHost())
            {
                PtRunControl rc = host.View.RunControl;
                using (var items = new PtNameInstance())
                {
                    // GetListOf fills the list behind ListHandle: the item list has 8 entries, and
                    // Index by name moves to edges.
                    rc.GetListOf(PtListTyp.PT_LIST_TYP_ITEM, items.ListHandle);
                    Assert.Equal(8, items.MaxIndex);
                    Assert.True(items.Index("edges"));
                    Assert.Equal("PtTopInstructions", items.Text);
                    Assert.Equal((int)PtNodeTyp.PT_NODE_M_BOX, items.Attr);
                    Assert.Equal("edge", items.Comment);
                    // Last moves to the final entry, PtSubroutines.
                    Assert.True(items.Last());
                    Assert.Equal("PtSubroutines", items.Name);
                }
                Assert.Equal(PtNodeTyp.PT_NODE_RESULT, rc.GetTypOfItem("width"));
                Assert.Equal(PtNodeTyp.PT_NODE_NONE, rc.GetTypOfItem("depth"));
                // NewItem returns 1 on creation and 0 for a duplicate name or an unknown parent.
                Assert.Equal(1, rc.NewItem(PtNodeTyp.PT_NODE_COMMENT, "C_001", "PtTopInstructions"));
                Assert.Equal(0, rc.NewItem(PtNodeTyp.PT_NODE_COMMENT, "C_001", "PtTopInstructions"));
                Assert.Equal(0, rc.NewItem(PtNodeTyp.PT_NODE_COMMENT, "C_003", "nowhere"));
                // With C_001 created, the next free name is C_002, so C_000 already exists;
                // cutting C_000 frees that name, which GetNextCommentName then returns.
                Assert.Equal("C_002", rc.GetNextCommentName());
                Assert.Equal(1, rc.CutItem("C_000", false));
                Assert.Equal("C_000", rc.GetNextCommentName());

                double value = 0;
                string text = "";
                rc.SetVariable("gain", 2.5);
                rc.SetVariable("label", "part A");
                rc.GetVariable("gain", ref value);
                rc.GetVariable("label", ref text);
                Assert.Equal(2.5, value);
                Assert.Equal("part A", text);
                string info;
                // TermToInfo turns a term into text: gain gives 2.5, surrounding spaces are
                // ignored, and an incomplete term gives text starting with error.
                rc.TermToInfo("gain", 1, out info, 0, 0);
                Assert.Equal("2.5", info);
                rc.TermToInfo(" 4 ", 1, out info, 0, 0);
                Assert.Equal("4", info);
                rc.TermToInfo("gain +", 1, out info, 0, 0);
                Assert.StartsWith("error", info);
            }
        }

        [Fact]
        public void NameListsAreNavigatedThroughPtNameInstance()
        {
            using (var list = new PtNameInstance())
            {
                // Built as a, c, then b inserted before c, giving a, b, c. Text and SetParam act
                // on the current entry b, and SetParam takes the value before the index, as
                // GetParam(3) returns 7.
                list.Add("a");
                list.Add("c");
                list.Add("b", "c");
                list.Text = "text of b";
                list.SetParam(7, 3);
                Assert.Equal(3, list.MaxIndex);
                Assert.True(list.First());
                Assert.Equal("a", list.Name);
                Assert.True(list.Next());
                Assert.Equal("b", list.Name);
                Assert.Equal("text of b", list.Text);
                Assert.Equal(7, list.GetParam(3));
                // SetCurrent remembers b so Current can return to it after Last; Next at the end
                // and Previous at the start return false.
                list.SetCurrent();
                Assert.True(list.Last());
                Assert.False(list.Next());
                Assert.True(list.Current());
                Assert.Equal("b", list.Name);
                Assert.True(list.Previous());
                Assert.Equal("a", list.Name);
                Assert.False(list.Previous());
                // Subtracting b leaves a, c with c current. Index(1) is zero-based and finds c,
                // Index(2) is past the end, and a failed Index by name leaves Name empty.
                list.Subtract("b");
                Assert.Equal("c", list.Name);
                Assert.True(list.Index(1));
                Assert.Equal("c", list.Name);
                Assert.False(list.Index(2));
                Assert.False(list.Index("b"));
                Assert.Equal("", list.Name);
                // Destroy empties the list, after which First fails.
                list.Destroy();
                Assert.Equal(0, list.MaxIndex);
                Assert.False(list.First());
            }
        }
    }
}
