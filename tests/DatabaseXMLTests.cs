/*
 * Tests for DatabaseXML, which addresses a table by a path with row and field names appended after
 * dots, as in table.row.field. Each test makes its own TestFolder and DatabaseXML and builds the
 * limits table path with Limits. The tests check the typed getters and setters, the text each
 * failure leaves in GetLastError, and how records are added, inserted, deleted and listed in that
 * table.
 */
using System.IO;
using DatabaseRW;
using Xunit;

namespace Tests
{
    public class DatabaseXMLTests
    {
        /// <summary>
        /// The path has no extension; the missing-file test shows DatabaseXML appends ".xml" to the
        /// table part, so t + "x" looks for limitsx.xml.
        /// </summary>
        static string Limits(TestFolder folder) { return Path.Combine(folder.Path, "Projects/Demo/Database/limits"); }

        [Fact]
        public void TypedValuesAreReadAndWrittenBackWithTheSchema()
        {
            using (var folder = new TestFolder("PtDatatablePatcher/example"))
            {
                var db = new DatabaseXML();
                string t = Limits(folder);
                Assert.Equal(DataType.DataDouble, db.GetType(t + ".width.Min"));
                Assert.Equal(DataType.DataInteger, db.GetType(t + ".width.Count"));
                Assert.Equal(DataType.DataString, db.GetType(t + ".width.Text"));
                Assert.True(db.SetDouble(t + ".width.Min", 0.25));
                Assert.True(db.SetInteger(t + ".width.Count", 12));
                Assert.True(db.SetString(t + ".width.Text", "um"));
                // a string into a double column is converted
                Assert.True(db.SetString(t + ".height.Min", "3.5"));
                // The values are read back through ref parameters; the starting values only
                // satisfy definite assignment.
                double d = 0; int i = 0; string s = "";
                Assert.True(db.GetDouble(t + ".width.Min", ref d));
                Assert.Equal(0.25, d);
                Assert.True(db.GetInteger(t + ".width.Count", ref i));
                Assert.Equal(12, i);
                Assert.True(db.GetString(t + ".width.Text", ref s));
                Assert.Equal("um", s);
                // d is reused here. Reading 3.5 from height.Min shows the "3.5" string was parsed
                // into the Double field rather than refused.
                Assert.True(db.GetDouble(t + ".height.Min", ref d));
                Assert.Equal(3.5, d);
                // a getter of the wrong type refuses and names the stored type
                Assert.False(db.GetString(t + ".width.Min", ref s));
                // The message names only the field, not its row or table, together with the type
                // the field actually holds.
                Assert.Equal("type of : \"Min\" is : Double", db.GetLastError());
                // Text that does not parse into the Double field is refused, and the error
                // reported is the same missing-field text as for an absent field.
                Assert.False(db.SetString(t + ".width.Min", "abc"));
                Assert.Equal("missing field : \"Min\"", db.GetLastError());
            }
        }

        [Fact]
        public void MissingFileRowAndFieldAreReported()
        {
            using (var folder = new TestFolder("PtDatatablePatcher/example"))
            {
                var db = new DatabaseXML();
                string t = Limits(folder);
                double d = 0;
                // Each failure overwrites the last error, so every GetLastError check directly
                // follows the call it belongs to.
                Assert.False(db.GetDouble(t + "x.width.Min", ref d));
                Assert.Equal("missing file : \"" + t + "x.xml\"", db.GetLastError());
                Assert.False(db.GetDouble(t + ".depth.Min", ref d));
                Assert.Equal("missing row : \"depth\"", db.GetLastError());
                Assert.False(db.SetDouble(t + ".width.Max", 1));
                Assert.Equal("missing field : \"Max\"", db.GetLastError());
                // An absent field yields DataNone from GetType, without a false return.
                Assert.Equal(DataType.DataNone, db.GetType(t + ".width.Max"));
                // A missing table gives an empty field list rather than null or an exception.
                Assert.Empty(db.GetFieldNames(t + "x"));
            }
        }

        [Fact]
        public void RecordsAreAddedInsertedAndDeletedByName()
        {
            using (var folder = new TestFolder("PtDatatablePatcher/example"))
            {
                var db = new DatabaseXML();
                string t = Limits(folder);
                Assert.Equal(new[] { "Name", "Min", "Count", "Text" }, db.GetFieldNames(t));
                // InsertRecord places the new row depth ahead of the existing row height. With the
                // unknown anchor row nowhere it refuses, and the error names the row it could not
                // create.
                Assert.True(db.InsertRecord(t + ".depth", "height"));
                Assert.False(db.InsertRecord(t + ".other", "nowhere"));
                Assert.Equal("can't create row : \"other\"", db.GetLastError());
                // AddRecord fails for a row name that already exists.
                Assert.False(db.AddRecord(t + ".width"));
                Assert.True(db.DeleteRecord(t + ".width"));
                // A second delete of the same row fails with the missing-row error.
                Assert.False(db.DeleteRecord(t + ".width"));
                Assert.Equal("missing row : \"width\"", db.GetLastError());
                // Traced: width, height, then depth inserted before height gives width, depth,
                // height, and deleting width leaves depth, height.
                Assert.Equal(new[] { "depth", "height" }, db.GetRecordNames(t));
            }
        }
    }
}
