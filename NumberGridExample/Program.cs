using System;
using System.Windows.Forms;
using FenreRel;

namespace NumberGridExample
{
    /// <summary>
    /// Example host of the on-screen keypad: the button shows the grid, and every key pressed on
    /// it goes into the text box (BACK removes the last character, ENTER hides the grid).
    /// </summary>
    public class ExampleForm : Form
    {
        private TextBox textBox1 = new TextBox();
        private Button button1 = new Button();
        private NumberGrid numberGrid1 = new NumberGrid();

        public ExampleForm()
        {
            Text = "NumberGrid example";
            ClientSize = new System.Drawing.Size(230, 280);
            textBox1.SetBounds(10, 10, 140, 24);
            button1.SetBounds(160, 10, 60, 24);
            button1.Text = "keys";
            button1.Click += new EventHandler(button1_Click);
            numberGrid1.Location = new System.Drawing.Point(10, 50);
            Controls.Add(textBox1);
            Controls.Add(button1);
            Controls.Add(numberGrid1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            numberGrid1.RunNumberGrid(new NumberGrid.NumberGridKeyPressEventHandler(numberGrid1_KeyPress));
        }

        private void numberGrid1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\b')
            {
                if (textBox1.Text.Length > 0)
                    textBox1.Text = textBox1.Text.Substring(0, textBox1.Text.Length - 1);
            }
            else if (e.KeyChar != '\r')
            {
                textBox1.Text += e.KeyChar;
            }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
