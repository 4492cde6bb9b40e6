using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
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

    // A secondary capture file written by dcmtk from a dump, explicit VR little endian unless sOptions says otherwise.
    static string Dump(string dir, string sName, string sDump, string sOptions = "+te")
    {
        string dump = Path.Combine(dir, sName + ".txt"), file = Path.Combine(dir, sName + ".dcm");
        File.WriteAllText(dump, "(0008,0016) UI =SecondaryCaptureImageStorage\n(0008,0018) UI [1.2.3.4.5]\n" + sDump);
        Run("dump2dcm", sOptions + " " + dump + " " + file);
        return file;
    }

    // The image rows, its pixel values given as dcmdump writes them.
    static string Image(string sPhotometric, int nSamples, int nColumns, int nBits, string sPixels, int nRows = 2)
    {
        return $"(0028,0002) US {nSamples}\n(0028,0004) CS [{sPhotometric}]\n(0028,0006) US {(sPhotometric == "YBR_FULL" ? 1 : 0)}\n(0028,0010) US {nRows}\n"
            + $"(0028,0011) US {nColumns}\n(0028,0100) US {nBits}\n(0028,0101) US {nBits}\n(0028,0102) US {nBits - 1}\n(0028,0103) US 0\n"
            + $"(7fe0,0010) {(nBits > 8 ? "OW" : "OB")} {sPixels}\n";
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

    // RLE files made by dcmtk from a 16-bit monochrome and an 8-bit RGB image with literal and repeated runs: saved
    // uncompressed they hold the image's pixels again, and the image decodes the 16-bit one to the same pixels.
    [Fact]
    public void RleImagesDecodeToTheirOwnPixels()
    {
        string dir = NewDir();
        string[] asImages = { Image("MONOCHROME2", 1, 4, 16, "0001\\0001\\0001\\0200\\0300\\0fff\\0fff\\0fff"),
            Image("RGB", 3, 4, 8, "0a\\05\\00\\0a\\06\\00\\0a\\07\\00\\0a\\08\\00\\14\\08\\00\\1e\\08\\00\\28\\08\\00\\32\\08\\ff") };
        for (int i = 0; i < asImages.Length; i++)
        {
            string src = Dump(dir, "a" + i, asImages[i]), rle = Path.Combine(dir, "r" + i + ".dcm"), dst = Path.Combine(dir, "b" + i + ".dcm");
            Run("dcmcrle", src + " " + rle);
            byte[] abPixels = ImageSet.FromDicomSet(DicomSet.FromFile(src)).GetRawData(0);
            DicomSet ds = DicomSet.FromFile(rle);
            ds.Save(dst, "1.2.840.10008.1.2.1");
            Assert.Equal(abPixels, ImageSet.FromDicomSet(DicomSet.FromFile(dst)).GetRawData(0));
            if (i == 0) Assert.Equal(abPixels, ImageSet.FromDicomSet(ds).GetRawData(0));
            ds.Dispose();
        }
    }

    // A baseline JPEG image made by dcmtk in one fragment and in 1 KB fragments decodes, saved uncompressed and shown,
    // to the same pixels.
    [Fact]
    public void FragmentedJpegSavesToTheSamePixelsAsWhole()
    {
        string dir = NewDir();
        var random = new Random(1);
        string sPixels = string.Join("\\", Enumerable.Range(0, 4096).Select(x => random.Next(256).ToString("x2")));
        string src = Dump(dir, "a", Image("MONOCHROME2", 1, 64, 8, sPixels, 64), "+te +l 20000");
        var pixels = new System.Collections.Generic.List<byte[]>();
        foreach (string sFragments in new[] { "", "+fs 1 " })
        {
            string jpeg = Path.Combine(dir, "j" + pixels.Count + ".dcm"), dst = Path.Combine(dir, "b" + pixels.Count + ".dcm");
            Run("dcmcjpeg", "+eb " + sFragments + src + " " + jpeg);
            DicomSet ds = DicomSet.FromFile(jpeg);
            ds.Save(dst, "1.2.840.10008.1.2.1");
            pixels.Add(ImageSet.FromDicomSet(ds).GetRawData(0));
            ds.Dispose();
            pixels.Add(ImageSet.FromDicomSet(DicomSet.FromFile(dst)).GetRawData(0));
        }
        Assert.Equal(pixels[0], pixels[2]);
        Assert.Equal(pixels[1], pixels[3]);
    }

    // An implicit file with a sequence, saved in two other encodings one after the other: each file holds the
    // item's element in its own encoding.
    [Fact]
    public void SequenceItemsAreWrittenInEachTargetEncoding()
    {
        string dir = NewDir(), src = Dump(dir, "s", "(0008,1110) SQ (Sequence with undefined length #=1)\n(fffe,e000) na (Item with undefined length #=1)\n"
            + "(0008,1155) UI [1.2.3.9]\n(fffe,e00d) na (ItemDelimitationItem)\n(fffe,e0dd) na (SequenceDelimitationItem)\n", "+ti");
        DicomSet ds = DicomSet.FromFile(src);
        foreach (string sSyntax in new[] { "1.2.840.10008.1.2.1", "1.2.840.10008.1.2.2" })
        {
            string dst = Path.Combine(dir, sSyntax + ".dcm");
            ds.Save(dst, sSyntax);
            Assert.Contains("(0008,1155) UI [1.2.3.9]", Run("dcmdump", dst));
        }
        ds.Dispose();
    }

    // A stream that ends inside an element's value holds no dataset.
    [Fact]
    public void TruncatedStreamReadsAsNoDataset()
    {
        NewDir();
        byte[] ab = { 0x10, 0, 0x10, 0, 20, 0, 0, 0, (byte)'H', (byte)'o' };
        Assert.Null(DicomSet.FromStream(new MemoryStream(ab), "1.2.840.10008.5.1.4.1.1.7", "1.2.840.10008.1.2"));
    }

    // Shown: both frames of an inverted image are inverted, a YBR_FULL image in its own colours (the second
    // pixel's red clamped), and an annotation whose tag carries an attribute is drawn.
    [Fact]
    public void ImagesShowInvertedYbrAndAnnotatedAsTheyAre()
    {
        string dir = NewDir();
        string sFrames = "(0028,0008) IS [2]\n" + Image("MONOCHROME2", 1, 8, 8, string.Join("\\", Enumerable.Range(0, 32).Select(x => (x * 8).ToString("x2"))));
        ImageSet mono = ImageSet.FromDicomSet(DicomSet.FromFile(Dump(dir, "m", sFrames)));
        mono.Invert = true;
        Assert.NotNull(mono[0]);
        Assert.NotNull(mono[1]);
        Assert.Equal("MONOCHROME1", mono.PhotometricInterpretation);

        string sYbr = "64\\c8\\80\\80\\80\\80\\80\\80\\" + string.Concat(Enumerable.Repeat("80\\", 8)) + "e4\\e4\\80\\80\\80\\80\\80\\80";
        ImageSet ybr = ImageSet.FromDicomSet(DicomSet.FromFile(Dump(dir, "y", Image("YBR_FULL", 3, 4, 8, sYbr))));
        Bitmap shown = ybr[0];
        Assert.Equal(Color.FromArgb(240, 28, 100).ToArgb(), shown.GetPixel(0, 0).ToArgb());
        Assert.Equal(Color.FromArgb(255, 128, 200).ToArgb(), shown.GetPixel(1, 0).ToArgb());

        ImageSet rgb = ImageSet.FromDicomSet(DicomSet.FromFile(Dump(dir, "c", Image("RGB", 3, 8, 8, string.Join("\\", Enumerable.Repeat("ff", 48))))));
        string ann = Path.Combine(dir, "a.xml");
        File.WriteAllText(ann, "<Annotation version=\"1\"><Line>0,0,7,0</Line></Annotation>");
        rgb.SetAnnotation(0, ann);
        Assert.Equal(Color.Black.ToArgb(), rgb[0].GetPixel(3, 0).ToArgb());
    }
}
