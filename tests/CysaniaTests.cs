/*
 * Checks the Cysania library: DBClass writing and reading through a local MariaDB server,
 * ObjectIdParameters turning into JSON, CResult after an information message, and the drawing
 * controls. The H2Lattice and H2ProgressBar checks drive the controls through a subclass that
 * raises mouse events and then read pixels from DrawToBitmap. The database test needs a running
 * MariaDB server reachable with the connection string below.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DORVEVIA.Cysania;
using DORVEVIA.Cysania.Controls;
using DORVEVIA.Cysania.Data;
using DORVEVIA.Cysania.Net;
using Newtonsoft.Json.Linq;
using Xunit;

public class CysaniaTests
{
    /// <summary>
    /// The database test needs a MariaDB server on the loopback address with this database and
    /// user.
    /// </summary>
    internal const string MariaDb = "Server=127.0.0.1;Database=sydevo;Uid=sydevo;Pwd=sydevo;SslMode=None";

    [Fact]
    public void DBClassWritesAndReadsBackOnMariaDb()
    {
        // A TEMPORARY table lives only in its own MySQL session, so the later calls find it only
        // if DBClass keeps that connection between them.
        CResult set = DBClass.SetData(DBClass.enDataBase.MySql, true, MariaDb, "CREATE TEMPORARY TABLE t_dbclass (id INT, name VARCHAR(20))");
        Assert.True(set.IsSucceed);
        set = DBClass.SetData(DBClass.enDataBase.MySql, true, MariaDb, "INSERT INTO t_dbclass VALUES (1,'a'),(2,'b')");
        // For a write, Data holds the affected row count: two rows were inserted, so it is 2.
        Assert.Equal(2, (int)set.Data);
        CResult get = DBClass.GetData(DBClass.enDataBase.MySql, false, MariaDb, "SELECT name FROM t_dbclass ORDER BY id DESC");
        Assert.Equal(CResult.enDataStyle.DataTable, get.DataStyle);
        var dt = (DataTable)get.Data;
        Assert.Equal("b", dt.Rows[0]["name"]);

        // A failing query and the None database kind both come back as a failed CResult; neither
        // throws.
        CResult bad = DBClass.GetData(DBClass.enDataBase.MySql, false, MariaDb, "SELECT * FROM no_such_table");
        Assert.True(bad.IsFailed);
        Assert.True(DBClass.GetData(DBClass.enDataBase.None, false, MariaDb, "SELECT 1").IsFailed);
    }

    [Fact]
    public void ObjectIdListBecomesOneNamedJsonArray()
    {
        var ids = new ObjectIdParameters();
        // With no items the result is an empty string, not an empty JSON array.
        Assert.Equal("", ids.GetJsonString(ObjectIdParameter.enKind.CaseId));
        ids.Items.Add(new ObjectIdParameter("c1"));
        ids.Items.Add(new ObjectIdParameter("c2"));
        JObject json = JObject.Parse(ids.GetJsonString(ObjectIdParameter.enKind.CaseId));
        // The array and each item's field are both named caseId; index 1 is the second id added.
        Assert.Equal("c2", (string)json["caseId"][1]["caseId"]);
    }

    /// <summary>
    /// Makes the protected mouse handlers callable, so the tests can hover, click and leave without
    /// real input.
    /// </summary>
    class ClickableLattice : H2Lattice
    {
        public void ClickAt(int x, int y) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
        public void PointerOut() { OnMouseLeave(System.EventArgs.Empty); }
    }

    [Fact]
    public void InformationKeepsASucceededResult()
    {
        var cr = new CResult();
        cr.AddInformation("saved", "");
        Assert.True(cr.IsSucceed);
    }

    [Fact]
    public void LatticeStartingRightLightsHoveredBoxesAndRepaintsWhenThePointerLeaves()
    {
        using (var form = new Form { Size = new Size(400, 400) })
        {
            // With StartPosition Right, the assertions expect a hover at (100,200) to paint the
            // box at (40,40) black and to leave the box at (230,40) white.
            var lattice = new ClickableLattice { BackColor = Color.White, StartPosition = H2Lattice.enStartPosition.Right };
            form.Controls.Add(lattice);
            form.Show();
            lattice.MoveTo(100, 200);
            using (var bmp = new Bitmap(lattice.Width, lattice.Height))
            {
                lattice.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(40, 40).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(230, 40).ToArgb());
            }
            bool repainted = false;
            // The handler is attached only after drawing, so only the invalidation caused by the
            // pointer leaving sets the flag.
            lattice.Invalidated += (s, e) => repainted = true;
            lattice.PointerOut();
            Assert.True(repainted);
        }
    }

    [Fact]
    public void ControlsDrawOnAFormAndLatticeReportsTheClickedSize()
    {
        using (var form = new Form { Size = new Size(400, 400) })
        {
            var lattice = new ClickableLattice { BackColor = Color.White, Location = new Point(0, 0) };
            var bar = new H2ProgressBar { Value = 50, BorderWidth = 0, BackColor = Color.White, Location = new Point(0, 300) };
            var grid = new DataGridViewControl { Location = new Point(200, 300) };
            form.Controls.AddRange(new Control[] { lattice, bar, grid });
            form.Show();
            int rows = 0, cols = 0;
            // The handler gets rows first, then columns; a click at (100,200) should report 3 rows
            // by 2 columns.
            lattice.OnXbyX += (y, x) => { rows = y; cols = x; };
            lattice.ClickAt(100, 200);
            Assert.Equal(3, rows);
            Assert.Equal(2, cols);

            using (var bmp = new Bitmap(lattice.Width, lattice.Height))
            {
                lattice.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                // Pixel (1,1) holds the lattice's dark border, while (40,40) stays at the back
                // colour because nothing is hovered.
                Assert.Equal(Color.FromArgb(16, 16, 16).ToArgb(), bmp.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(40, 40).ToArgb());
            }
            using (var bmp = new Bitmap(bar.Width, bar.Height))
            {
                bar.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                // At Value 50 with no border, a pixel near the left is expected to be filled and
                // the pixel at x 90 to stay at the back colour.
                Assert.NotEqual(Color.White.ToArgb(), bmp.GetPixel(10, 12).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(90, 12).ToArgb());
            }
        }
    }
}
