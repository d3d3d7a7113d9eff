/*
 * Checks NumberGrid: RunNumberGrid makes the grid visible and passes each key to the handler as a
 * KeyChar, and the buttons are pressed by their index in Controls. The traced sequence gives "1",
 * the shifted page-one "a", backspace and carriage return, after which ENTER hides the grid.
 */
using System.Text;
using System.Windows.Forms;
using FenreRel;
using Xunit;

namespace Tests
{
    public class NumberGridTests
    {
        [Fact]
        public void KeysPressedReachTheHandlerAndEnterHidesTheGrid()
        {
            using (var form = new Form())
            {
                var grid = new NumberGrid();
                form.Controls.Add(grid);
                form.Show();
                var keys = new StringBuilder();
                grid.RunNumberGrid((s, e) => keys.Append(e.KeyChar));
                Assert.True(grid.Visible);
                ((Button)grid.Controls[0]).PerformClick();   // "1"
                ((Button)grid.Controls[7]).PerformClick();   // SHIFT
                ((Button)grid.Controls[11]).PerformClick();  // PAGE
                ((Button)grid.Controls[0]).PerformClick();   // page 1, shifted: "a"
                ((Button)grid.Controls[3]).PerformClick();   // BACK
                ((Button)grid.Controls[15]).PerformClick();  // ENTER
                // SHIFT and PAGE add no char of their own; BACK and ENTER give \b and \r.
                Assert.Equal("1a\b\r", keys.ToString());
                Assert.False(grid.Visible);
            }
        }
    }
}
