/*
 * Exercises UserTextsXml end to end: texts are loaded from XML grouped by culture, looked up by
 * code under a selected culture and branch, extended with AddText and Merge, then written with
 * SaveToXml and read back by a fresh instance. The round trip checks that added, merged and
 * multi-line texts all survive. A second test expects LoadFromXml to throw
 * ExternalUserTextsException when one file mixes culture-keyed and id-keyed language elements, or
 * when an item has no text attribute.
 */
using System;
using System.Globalization;
using System.IO;
using FenteVo.ExternalUserTexts;
using Xunit;

namespace FenteVo.Tests
{
    public class ExternalUserTextsTests
    {
        [Fact]
        public void TextsLoadSelectAddMergeAndSaveAgain()
        {
            // A GUID-named directory keeps concurrent runs apart; it is removed with every file in
            // it at the end.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var first = Path.Combine(dir, "texts.xml");
            var second = Path.Combine(dir, "more.xml");
            // The de-DE co3 text holds a backslash followed by n in the attribute, which the test
            // expects back as a real newline character; en-US co2 is tied to branch 3.
            File.WriteAllText(first,
                "<languages><language culture=\"en-US\"><item code=\"co1\" text=\"Speed\"/><item code=\"co2\" text=\"Oil\" br=\"3\"/></language>" +
                "<language culture=\"de-DE\"><item code=\"co1\" text=\"Drehzahl\"/><item code=\"co3\" text=\"Zeile1\\nZeile2\"/></language></languages>");
            File.WriteAllText(second, "<languages><language culture=\"de-DE\"><item code=\"co4\" text=\"Druck\"/></language></languages>");

            var texts = new UserTextsXml();
            texts.LoadFromXml(first);
            Assert.Equal("Speed", texts.GetText("co1"));
            // With no branch selected, the branch-3 item co2 is not found, so GetText returns the
            // code wrapped in a marker and reports translated as false.
            Assert.Equal("???? \"co2\" ????", texts.GetText("co2", out var translated));
            Assert.False(translated);
            // Selecting branch 3 makes the branch-tagged item visible; setting -1 below clears the
            // branch again before the culture is switched.
            texts.SelectedBranch = 3;
            Assert.Equal("Oil", texts.GetText("co2"));

            texts.SelectedBranch = -1;
            texts.SelectedCulture = new CultureInfo("de-DE");
            Assert.Equal("Drehzahl", texts.GetText("co1"));
            Assert.Equal("Zeile1\nZeile2", texts.GetText("co3"));
            // co5 is added under the selected de-DE culture and co4 is merged into the same
            // culture from the second file, and both must reach the saved file.
            texts.AddText("co5", "Neu");
            texts.Merge(second);
            Assert.Equal("Druck", texts.GetText("co4"));

            var saved = Path.Combine(dir, "saved.xml");
            texts.SaveToXml(saved);
            // A fresh instance shows that the values come from the saved file and not from state
            // held in texts.
            var again = new UserTextsXml();
            again.LoadFromXml(saved);
            again.SelectedCulture = new CultureInfo("de-DE");
            Assert.Equal("Neu", again.GetText("co5"));
            Assert.Equal("Zeile1\nZeile2", again.GetText("co3"));
            Assert.Equal("Druck", again.GetText("co4"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RegionAndCultureLanguagesDoNotMix()
        {
            // GetTempFileName creates an empty file, which is overwritten twice and deleted at the
            // end.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<languages><language culture=\"en-US\"><item code=\"a\" text=\"A\"/></language><language id=\"US\"><item code=\"a\" text=\"B\"/></language></languages>");
            // One language is keyed by culture and the other by id, and loading refuses the mix.
            Assert.Throws<ExternalUserTextsException>(() => new UserTextsXml().LoadFromXml(file));
            // An item with a code but no text attribute is refused as well.
            File.WriteAllText(file, "<languages><language culture=\"en-US\"><item code=\"a\"/></language></languages>");
            Assert.Throws<ExternalUserTextsException>(() => new UserTextsXml().LoadFromXml(file));
            File.Delete(file);
        }
    }
}
