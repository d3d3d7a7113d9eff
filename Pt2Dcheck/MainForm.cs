/*
 * Hosts the engine's measuring view beside an instruction-set editor, under a row of command
 * buttons built in code. Loading starts the engine, and its AfterInitRuntime event creates the one
 * parameter control that the apply, parameter and step buttons share. Results go to one reused
 * result window. The step buttons reload the stored change from the project folder, move it, store
 * it and write it into the item's parameter.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ParamAccess;
using ParameterClientForm;
using Pt2DClasses;
using Pt2dClient;

namespace Pt2Dcheck
{
    /// <summary>
    /// The main window: the measuring view of one project, its instruction set in the editor,
    /// and buttons to apply the editor's text, to measure once, to open the parameter dialog of an
    /// item and to step the stored variable-change value. The project's instruction set is
    /// "&lt;project&gt;.ptd" in the project folder.
    /// </summary>
    public class MainForm : Form
    {
        private PtLanguageCode lCode = PtLanguageCode.LCODE_DE;
        private string projectPath;
        private I18N i18n = new I18N();
        private Pt2DForm pt2DForm1 = new Pt2DForm();
        private EditorForm editorForm1 = new EditorForm();
        private PtRcParamControl paramControl;
        private PtParameterForm parameterForm = new PtParameterForm();
        private ChangeParameterInRuntime changeParameter = new ChangeParameterInRuntime();
        private ResultWin resultWin;
        private FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
        private TextBox itemBox = new TextBox();

        public MainForm(string workPath, string project, string httpPrefix)
        {
            // The trailing separator lets result persistence and the step buttons use the folder
            // directly. For example, work path w and project P give w\Projects\P\ on Windows.
            projectPath = Path.Combine(workPath, "Projects", project) + Path.DirectorySeparatorChar;
            Text = "pt2Dcheck - " + project;
            ClientSize = new System.Drawing.Size(1240, 560);

            pt2DForm1.WorkPath = workPath;
            pt2DForm1.ProjectName = project;
            pt2DForm1.InitialInstructionSetFile = project + ".ptd";
            pt2DForm1.MultiInstance = false;
            // The HTTP server is off for an empty prefix, which is what a missing third argument
            // gives.
            pt2DForm1.EnableServer = httpPrefix.Length > 0;
            pt2DForm1.ServerPort = httpPrefix;
            pt2DForm1.Dock = DockStyle.Left;
            pt2DForm1.Width = 660;
            pt2DForm1.AfterInitRuntime += new AfterInitEventHandler(pt2DForm1_AfterInitRuntime);
            pt2DForm1.MeasureRdy += new MeasureRdyEventHandler(pt2DForm1_MeasureRdy);
            pt2DForm1.ApplicationInfo += new ApplicationInfoEventHandler(pt2DForm1_ApplicationInfo);
            editorForm1.Dock = DockStyle.Fill;

            // Buttons flow left to right in the order they are added, so the item name box sits
            // between the measure and Parameter buttons.
            AddButton(i18n.GetI18Text("titleReScan", lCode), buttonApply_Click);
            AddButton(i18n.GetI18Text("vce_radioButton3", lCode), buttonMeasure_Click);
            buttonPanel.Controls.Add(itemBox);
            AddButton("Parameter", buttonParameter_Click);
            AddButton("+", buttonStepUp_Click);
            AddButton("-", buttonStepDown_Click);
            buttonPanel.Dock = DockStyle.Top;
            buttonPanel.Height = 32;

            // Docked controls lay out in reverse add order. The button row takes the top first,
            // the measuring view takes the left 660 pixels below it, and the editor fills the
            // rest.
            Controls.Add(editorForm1);
            Controls.Add(pt2DForm1);
            Controls.Add(buttonPanel);
            Load += new EventHandler(MainForm_Load);
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
        }

        private void AddButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            buttonPanel.Controls.Add(button);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The engine comes up from here, and AfterInitRuntime then creates paramControl, which
            // stays null until then.
            pt2DForm1.Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // paramControl is still null if the engine never reported AfterInitRuntime.
            pt2DForm1.Stop();
            if (paramControl != null)
                paramControl.Dispose();
        }

        private void pt2DForm1_AfterInitRuntime(object sender, AfterInitEventArgs e)
        {
            paramControl = new PtRcParamControl();
            // The editor gets the instruction language, the UI language and this assembly's folder
            // before it is filled from the run control.
            editorForm1.SetLanguage(pt2DForm1.RunControl.IntructionLanguage(), lCode, Path.GetDirectoryName(typeof(MainForm).Assembly.Location));
            editorForm1.FillEditorWin(pt2DForm1.RunControl, paramControl, lCode);
        }

        private void pt2DForm1_MeasureRdy(object sender, ResultEventArgs e)
        {
            // Once the user or PT_MSG_CLOSE_ALL_RES_WIN closes the window, it is disposed. The
            // next result then opens a new window, taking the name from that result.
            if (resultWin == null || resultWin.IsDisposed)
            {
                resultWin = new ResultWin();
                resultWin.PP_Name = e.PP_Name;
                resultWin.PathToPersistence = projectPath;
                resultWin.Show();
            }
            resultWin.DisplayResult(e);
        }

        private void pt2DForm1_ApplicationInfo(object sender, ApplicationInfoEventArgs e)
        {
            if (e.Typ == PtMsgTyp.PT_MSG_CLOSE_ALL_RES_WIN && resultWin != null)
                resultWin.Close();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            editorForm1.ScanEditorText(pt2DForm1.RunControl, paramControl, lCode);
        }

        private void buttonMeasure_Click(object sender, EventArgs e)
        {
            pt2DForm1.RunControl.SingleMeasurement();
        }

        private void buttonParameter_Click(object sender, EventArgs e)
        {
            parameterForm.OpenParameterForm(paramControl, itemBox.Text);
        }

        private void buttonStepUp_Click(object sender, EventArgs e)
        {
            // Each click reads the stored state fresh. Nothing is stored or sent when Increment
            // refuses the step.
            PersistVarChangeEventInfo vceInfo = new PersistVarChangeEventInfo(projectPath);
            if (vceInfo.Increment())
                ChangeVariable(vceInfo);
        }

        private void buttonStepDown_Click(object sender, EventArgs e)
        {
            PersistVarChangeEventInfo vceInfo = new PersistVarChangeEventInfo(projectPath);
            if (vceInfo.Decrement())
                ChangeVariable(vceInfo);
        }

        /// <summary>Stores the stepped value and sets the parameter it belongs to.</summary>
        private void ChangeVariable(PersistVarChangeEventInfo vceInfo)
        {
            // Storing first means the file holds the new value even if setting the parameter
            // throws.
            vceInfo.Store();
            changeParameter.ChangeParameter(paramControl, vceInfo.vceInfo.itemName, vceInfo.vceInfo.paramName, vceInfo.ValueString(), true);
        }
    }
}
