/*
 * Checks that switching the palette, language file or font list through the session's controllers
 * sends the browser the changed element properties, and that the next switch in each test prints
 * nothing.
 */
using Xunit;

namespace Scada.WebEngine.WebLogic.Tests
{
    public class AppearanceTests
    {
        [Fact]
        public void PaletteSwitch_RepaintsTheColoursLightenedOrDarkenedWhereAsked()
        {
            using (var demo = new DemoSession())
            {
                // Drains the startup output so only the switch's own lines are asserted.
                demo.Take();
                demo.Session.ColorPaletteController.SwitchToColorPalette("Night");
                var lines = demo.Take();
                // Offline the tank shows its low limit's colour, palette index 3.
                Assert.Contains("changed RC_Tank BackColor = #FFDD55 (1)", lines);
                // The same element's second colour comes out lighter and its border darker than
                // BackColor, as the element asks for them.
                Assert.Contains("changed RC_Tank BackColor2 = #FFF1BB (1)", lines);
                Assert.Contains("changed RC_Tank BorderColor = #EEBE00 (1)", lines);

                demo.Session.ColorPaletteController.SwitchToColorPalette("Sunset");
                Assert.Empty(demo.Take());
            }
        }

        [Fact]
        public void LanguageSwitch_TranslatesTheKeywordTextsAgain()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Session.LanguageFileController.SwitchToLanguageFile("english.lng");
                // Exactly one line, because only the title's text changes.
                Assert.Equal(new[] { "changed ST_Title Text = Tank overview" }, demo.Take());
                demo.Session.LanguageFileController.SwitchToLanguageFile("german.lng");
                Assert.Equal(new[] { "changed ST_Title Text = Tankübersicht" }, demo.Take());
                demo.Session.LanguageFileController.SwitchToLanguageFile("french.lng");
                Assert.Empty(demo.Take());
            }
        }

        [Fact]
        public void FontListSwitch_ChangesTheFonts()
        {
            using (var demo = new DemoSession())
            {
                demo.Take();
                demo.Session.FontListController.SwitchToFontList("Large");
                // Switching the font list changes only the title's font.
                Assert.Equal(new[] { "changed ST_Title Font = Arial 18" }, demo.Take());
                demo.Session.FontListController.SwitchToFontList("Tiny");
                Assert.Empty(demo.Take());
            }
        }
    }
}
