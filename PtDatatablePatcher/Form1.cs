using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PtDatatablePatcher
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
        string databaseFolder = "";

        DatabaseRW.DatabaseXML databaseHandler = new DatabaseRW.DatabaseXML();

        private void Form1_Load(object sender, EventArgs e)
        {
            // Paths come back relative to the working directory, so the tool only finds projects
            // when started from the folder that holds "Projects"; without it the list stays empty.
            if (!System.IO.Directory.Exists("Projects"))
                return;
            string[] directories = System.IO.Directory.GetDirectories("Projects");
            char[] splitters = { '\\', System.IO.Path.DirectorySeparatorChar };
            for (int i = 0; i < directories.Count(); i++)
            {
                // Splitting on the folder separator gives "Projects" then the project folder name;
                // a path with no separator yields one part and is skipped.
                string[] namesplit = directories[i].Split(splitters);
                if( namesplit.Count()>1)
                    comboBox1.Items.Add(namesplit[1]);
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stays empty until a project is picked; execute does nothing until then.
            databaseFolder = System.IO.Path.Combine("Projects", comboBox1.Text, "Database");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            char[] splitters = { ';' };

           
            List<string> tables = new List<string>();
            if (databaseFolder.Length == 0)
                return;
            string[] allfiles = System.IO.Directory.GetFiles(databaseFolder, "*.xml");
            // Patterns are plain substrings separated by ';'; empty entries are dropped so a
            // trailing ';' does not exclude every file.
            string[] excludePatterns = textBox1.Text.Split(splitters,StringSplitOptions.RemoveEmptyEntries);
            tables.Clear();

            //filter files using exclude pattern list
            for (int i = 0; i < allfiles.Count(); i++)
            {

                bool Alow = true;
                for (int j = 0; j < excludePatterns.Count(); j++)
                {
                    // The match is case-sensitive and runs against the whole path, so a pattern
                    // can also hit a folder name such as "Database".
                    if (allfiles[i].Contains(excludePatterns[j]))
                        Alow = false;
                }
                if(Alow)
                {
                    // Only the ".xml" extension is cut off, giving the table path; dots in folder
                    // or table names stay.
                    tables.Add(System.IO.Path.ChangeExtension(allfiles[i], null));
                }
            }

            //aplly patches to all of them
            for (int k = 0; k < tables.Count; k++ )
            {
                string[] lines = richTextBox1.Lines;
                char[] splittersW = { ' ' };
                char[] splittersE = { '=' };

                for (int i = 0; i < lines.Count(); i++)
                {
                    // Words are split on single spaces only, so a value in "field=value" cannot
                    // contain a space.
                    string[] words = lines[i].Split(splittersW, StringSplitOptions.RemoveEmptyEntries);

                    // Lines with fewer than two words, including the empty and help lines, are
                    // ignored.
                    if (words.Count() > 1)
                    {
                        string tag = words[0];

                        switch (tag)
                        {
                            case "ADD":
                                if (words.Count() > 2)
                                {
                                    string[] datapair = words[2].Split(splittersE, StringSplitOptions.RemoveEmptyEntries);

                                    // Only "before=row" is understood as a third word; any other
                                    // key, or "before=" without a row, makes ADD do nothing at all.
                                    if (datapair.Length > 1 && datapair[0].CompareTo("before") == 0)
                                    {
                                        // A row name with a '.' would be split again inside the
                                        // handler and address the wrong row.
                                        databaseHandler.InsertRecord(tables[k] + "." + words[1],datapair[1]);
                                    }
                                }
                                else
                                {
                                    databaseHandler.AddRecord(tables[k] + "." + words[1]);
                                }

                                break;

                            case "DELETE":
                                databaseHandler.DeleteRecord(tables[k] + "." + words[1]);
                                break;

                            case "SET":
                                for (int j = 2; j < words.Count(); j++)
                                {
                                    string[] datapair = words[j].Split(splittersE);

                                    // A pair like "field=" sets an empty value and a word without
                                    // '=' is skipped; SetString writes every value as a string
                                    // whatever the column type.
                                    if (datapair.Length > 1)
                                        databaseHandler.SetString(tables[k] + "." + words[1] + "." + datapair[0], datapair[1]);
                                }

                                break;
                        }
                    }
                }
            }
        }
    }
}
