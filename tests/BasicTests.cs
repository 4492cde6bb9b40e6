/*
 * Checks three parts of the basic library: CStudyClassify matching a study name, body part and
 * price against the rows of a DataTable and keeping the matched row; CResult keeping each
 * message's display time and query; and FMessageBox stepping through a CResult's messages with its
 * last button.
 */
using System.Data;
using System.Windows.Forms;
using dorvevia.basic;
using dorvevia.basic.dicom;
using Xunit;

public class BasicTests
{
    [Fact]
    public void StudyIsClassifiedByIncludeExcludePriceAndBodypart()
    {
        var dt = new DataTable();
        foreach (var c in "stdid hspid seccd bdycd bdynm modcd innnm outnm prilt prigt".Split(' '))
            dt.Columns.Add(c);
        // By the assertions below, row 1 matches a name holding both innnm terms in any case or
        // punctuation and not the outnm word, at a price strictly between prigt 1000 and prilt
        // 5000: 3000 matches, while 5000 and 1000 do not.
        dt.Rows.Add(1, 9, "S", "CHEST", "Chest", "CT", "ct,chest", "ENHANCE", 5000, 1000);
        dt.Rows.Add(2, 9, "S", "LSPINE", "L-Spine", "MR", "MR", "", 0, 0);
        var classify = new CStudyClassify(dt);

        Assert.True(classify.IsCompare("ct-chest", " chest", 3000));
        Assert.Equal(1, classify.MatchItem.StudyId);
        Assert.False(classify.IsCompare("CT CHEST ENHANCE", "CHEST", 3000));
        Assert.False(classify.IsCompare("CT CHEST", "CHEST", 5000));
        Assert.False(classify.IsCompare("CT CHEST", "CHEST", 1000));
        Assert.False(classify.IsCompare("CT", "CHEST", 3000));
        // Row 2 has both price bounds at 0, and a price of 0 still matches it.
        Assert.True(classify.IsCompare("MR L/S", "L-Spine", 0));
        Assert.Equal(2, classify.MatchItem.StudyId);
        // When no row matches, MatchItem goes back to null instead of keeping row 2 from the
        // previous call.
        Assert.False(classify.IsCompare("CT CHEST", "ABDOMEN", 3000));
        Assert.Null(classify.MatchItem);
    }

    // Each message keeps the query and display time it was given, whichever Add call records it.
    [Fact]
    public void ResultKeepsEachMessagesQueryAndDisplayTime()
    {
        var ret = new CResult();
        ret.AddInformation("Saved", "", "", 3000);
        ret.AddWarning2(dorvevia.resource.CResources.enMesasge.NoResult, "here", "", "select 1", 2000);
        Assert.Equal(3000, ret.GetItem(0).LifeTime);
        Assert.Equal(2000, ret.GetItem(1).LifeTime);
        Assert.Equal("select 1", ret.GetItem(1).Query);
        // LastQuery follows the query of the latest message that was given one.
        Assert.Equal("select 1", ret.LastQuery);
    }

    [Fact]
    public void MessageBoxShowsEachMessageAndClosesOnItsLastButton()
    {
        var ret = new CResult();
        ret.AddWarning("Disk full", "", "0 bytes free");
        ret.AddQuestion("Retry?", CResult.enButtons.YesNo, "here");
        using (var box = new FMessageBox())
        {
            Assert.True(box.SetResult(ret));
            box.Show();
            var text = box.Controls.Find("tbMessage", true)[0];
            // btn5 is the last button, which the test clicks on every message.
            var last = (Button)box.Controls.Find("btn5", true)[0];
            // The subject and the detail text are shown with a blank line between them.
            Assert.StartsWith("Disk full\r\n\r\n0 bytes free", text.Text);

            // On the first message, the last button moves on to the next message rather than
            // closing the box.
            last.PerformClick();
            Assert.StartsWith("Retry?", text.Text);
            // With YesNo buttons, the last button reads "No", and clicking it on the last message
            // hides the box.
            Assert.Equal("No", last.Text);

            last.PerformClick();
            Assert.False(box.Visible);
        }
    }
}
