/*
 * Builds two DICOM files with dcmtk's dump2dcm, loads them with DicomFiles next to a path that
 * does not exist, checks the per-tag value counts, saves the loaded files again and reads one back
 * with dcmdump. Dcmtk runs a tool from the PATH and returns only its standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using dorvevia.basic;
using Xunit;

// 004 DicomFiles: files dcmtk wrote are loaded, their tag values counted, and saved again for dcmdump.
public class DicomFilesTests
{
    private static string Dcmtk(string tool, string args)
    {
        using (var p = Process.Start(new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void SetFilesCountsTagValuesAndSavesFilesDcmdumpReads()
    {
        // A fresh folder for each run keeps files left by other runs out of the count.
        string dir = Path.Combine(Path.GetTempPath(), "DicomFilesTests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The third path is never written, so SetFiles reports a failure but still loads the other
        // two.
        string[] files = { Path.Combine(dir, "0.dcm"), Path.Combine(dir, "1.dcm"), Path.Combine(dir, "missing.dcm") };
        for (int i = 0; i < 2; i++)
        {
            File.WriteAllText(files[i] + ".txt", "(0008,0016) UI =SecondaryCaptureImageStorage\n(0008,0018) UI [1.2.3." + i + "]\n" +
                "(0010,0010) PN [DOE^JOHN]\n(0010,0020) LO [P" + i + "]\n(0040,a043) SQ (Sequence with undefined length)\n" +
                "(fffe,e000) na (Item with undefined length)\n(0008,0104) LO [Findings]\n(fffe,e00d) na\n(fffe,e0dd) na\n");
            // One file in implicit VR, one in explicit VR little endian.
            Dcmtk("dump2dcm", (i == 0 ? "+ti " : "") + files[i] + ".txt " + files[i]);
        }

        DicomFiles dicomFiles = new DicomFiles() { IsCheckValueCount = true };
        CResult ret = dicomFiles.SetFiles(files);

        Assert.False(ret.IsSucceed);
        Assert.Equal(2, dicomFiles.Count);
        // Both files share the name DOE^JOHN, so it counts 2, while the IDs P0 and P1 give two
        // distinct values.
        Assert.Equal(2, dicomFiles.GetValueCount("(0010,0010)").Values["DOE^JOHN"]);
        Assert.Equal(2, dicomFiles.GetValueCount("(0010,0020)").Count);
        Assert.True(dicomFiles.SaveAsDicomFile(dir, "out").IsSucceed);
        // The saved file's name is the given prefix followed by a five-digit index, here 00000 for
        // the first file.
        string dump = Dcmtk("dcmdump", Path.Combine(dir, "out_00000.dcm"));
        Assert.Contains("(0010,0020) LO [P0]", dump);
        Assert.Contains("(0008,0104) LO [Findings]", dump);
        Directory.Delete(dir, true);
    }
}
