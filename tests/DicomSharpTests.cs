using System;
using System.Diagnostics;
using System.IO;
using DicomSharp;
using Xunit;

public class DicomSharpTests
{
    // DicomSharp reads DICOM.tag from the working directory; the build copies it to the test output.
    static string NewDir()
    {
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        string dir = Path.Combine(Path.GetTempPath(), "ds" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    static string Run(string exe, string args)
    {
        var p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, exe + ": " + output);
        return output;
    }

    // An implicit VR little endian file written by dcmtk from a dump.
    static string MakeFile(string dir)
    {
        string dump = Path.Combine(dir, "a.txt"), file = Path.Combine(dir, "a.dcm");
        File.WriteAllText(dump, "(0008,0016) UI =SecondaryCaptureImageStorage\n(0008,0018) UI [1.2.3.4.5]\n(0008,0080) LO [General Hospital]\n"
            + "(0010,0010) PN [Hong^Gildong]\n(0010,0020) LO [P001]\n(0028,0004) CS [MONOCHROME2]\n(0028,0010) US 2\n(0028,0011) US 2\n"
            + "(0028,0100) US 16\n(7fe0,0010) OW 0001\\0200\\0300\\0fff\n");
        Run("dump2dcm", "+ti " + dump + " " + file);
        return file;
    }

    [Fact]
    public void ImplicitFileIsReadAndWrittenBackAsExplicitWithTheDictionaryVRs()
    {
        string dir = NewDir(), src = MakeFile(dir), dst = Path.Combine(dir, "b.dcm");
        DicomSet ds = DicomSet.FromFile(src);
        Assert.Equal("Hong^Gildong", ds.GetString(0x00100010));
        Assert.Equal(new byte[] { 1, 0, 0, 2, 0, 3, 0xff, 0x0f }, ImageSet.FromDicomSet(ds).GetRawData(0));
        ds.Save(dst, "1.2.840.10008.1.2.1");
        ds.Dispose();

        string dump = Run("dcmdump", dst);
        Assert.Contains("(0010,0010) PN [Hong^Gildong]", dump);
        Assert.Contains("(0028,0011) US 2", dump);
        Assert.Contains("(7fe0,0010) OW 0001\\0200\\0300\\0fff", dump);
        DicomSet back = DicomSet.FromFile(dst);
        Assert.Equal("1.2.840.10008.1.2.1", back.TransferSyntaxUID);
        Assert.Equal("1.2.3.4.5", back.SOPInstanceUID);
        Assert.Equal(2, back.GetUInt16(0x00280010));
        back.Dispose();
    }

    [Fact]
    public void AnonymousBlanksIdentifyingTagsIntoACopyAndDeletesTheSource()
    {
        string src = MakeFile(NewDir());
        Assert.Equal("", DicomProc.Anonymous(src));
        Assert.False(File.Exists(src));
        string dump = Run("dcmdump", src + ".dcm");
        Assert.Contains("(0010,0010) PN [-]", dump);
        Assert.Contains("(0008,0080) LO [-]", dump);
        Assert.Contains("(0010,0020) LO [P001]", dump);
    }
}
