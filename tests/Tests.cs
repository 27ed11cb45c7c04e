/*
 * Tests of each job in shared/SCOPE.md, through MainForm as the program joins the classes, then
 * the rules the jobs rest on. They change L10N.Cur and the saved Lang, so they run one at a time
 * and LangState puts both back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriverToolkitLite.Tests
{
    /// <summary>
    /// Snapshots L10N.Cur and the saved Lang when constructed and puts both back on Dispose, so a
    /// test that wraps its body in a using block leaves them as it found them, even when an
    /// assertion throws.
    /// </summary>
    sealed class LangState : IDisposable
    {
        /// <summary>
        /// Full path in the form Registry.GetValue expects; Save opens the same subkey through
        /// Registry.CurrentUser with the relative path, so the two must name the same key.
        /// </summary>
        public const string Key = @"HKEY_CURRENT_USER\Software\DriverToolkitLite";
        readonly string _cur = L10N.Cur;
        /// <summary>
        /// Null when the key or value is absent, and Save then deletes the value, so a machine with
        /// nothing saved is left with nothing saved.
        /// </summary>
        readonly object _saved = Registry.GetValue(Key, "Lang", null);

        public void Dispose() { L10N.Cur = _cur; Save(_saved); }

        public static void Save(object lang)
        {
            // CreateSubKey opens or creates the key, so this works on a clean profile; DeleteValue
            // gets false so removing an absent value does not throw.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\DriverToolkitLite"))
                if (lang == null) k.DeleteValue("Lang", false); else k.SetValue("Lang", lang);
        }
    }

    public class MainFormTests
    {
        /// <summary>
        /// Walks every descendant, not only direct children, because the SpinButton and the
        /// language button sit inside the top strip panel rather than on the form.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void OpensCaptionedAndTheLanguageButtonSwitchesAndSaves()
        {
            using (new LangState())
            {
                // Forcing German without saving fixes the start language whatever the machine's
                // culture or saved value is, so the expected captions are fixed.
                L10N.Force("de", false);
                using (MainForm f = new MainForm())
                {
                    // Showing makes the button visible, which PerformClick needs before it raises
                    // Click.
                    f.Show();
                    Assert.Equal("Driver Toolkit Lite", f.Text);
                    Assert.NotNull(f.Icon);
                    Assert.Single(All(f).OfType<SpinButton>());
                    DarkTabs tabs = All(f).OfType<DarkTabs>().Single();
                    // Single also proves the strip holds exactly one button.
                    Button lang = All(f).OfType<Button>().Single();
                    Assert.Equal(new[] { "Geräte", "Programme", "Autostart", "Optimierung" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                    Assert.Equal("NL", lang.Text);
                    // The handler lower-cases "NL" to "nl", forces it with saving on and
                    // re-captions the tabs and the button.
                    lang.PerformClick();
                    Assert.Equal(new[] { "Apparaten", "Programma's", "Opstarten", "Optimalisatie" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                    Assert.Equal("PL", lang.Text);
                    // Shows the true passed by the click handler stores the new code.
                    Assert.Equal("nl", Registry.GetValue(LangState.Key, "Lang", null));
                }
            }
        }
    }

    public class L10NTests
    {
        /// <summary>
        /// Calls the private Load by reflection with a chosen saved value and UI culture; the
        /// culture is restored in finally, while the saved value is left for LangState to restore.
        /// </summary>
        static string Load(string saved, string culture)
        {
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                LangState.Save(saved);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                return (string)typeof(L10N).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally { Thread.CurrentThread.CurrentUICulture = ui; }
        }

        [Fact]
        public void LoadPrefersAValidSavedCodeThenTheUICultureThenEnglish()
        {
            using (new LangState())
            {
                Assert.Equal("nl", Load("nl", "de-AT"));
                // "xx" is not a known code, so Load falls through to the culture, and de-AT yields
                // "de".
                Assert.Equal("de", Load("xx", "de-AT"));
                // With nothing saved and French not offered, English is the fallback.
                Assert.Equal("en", Load(null, "fr-FR"));
            }
        }

        [Fact]
        public void ForceTurnsAnUnknownCodeIntoEnglishAndSavesThat()
        {
            using (new LangState())
            {
                // The unknown code is replaced before saving, so the registry ends up holding
                // "en", not "xx".
                L10N.Force("xx", true);
                Assert.Equal("en", L10N.Cur);
                Assert.Equal("en", Registry.GetValue(LangState.Key, "Lang", null));
            }
        }

        [Fact]
        public void TReturnsRuOrEnOrLooksUpTermsTrimmedThenWithoutColons()
        {
            using (new LangState())
            {
                L10N.Cur = "ru";
                Assert.Equal("Устройства", L10N.T("Устройства", "Devices"));
                L10N.Cur = "en";
                Assert.Equal("Devices", L10N.T("Устройства", "Devices"));
                L10N.Cur = "de";
                Assert.Equal("Benötigt Treiber (Code ", L10N.T("Требуется драйвер (код ", "Needs driver (code "));
                Assert.Equal("   •   Aufmerksamkeit nötig: ", L10N.T("", "   •   need attention: "));
                // An English text with no entry comes back unchanged.
                Assert.Equal("No such term", L10N.T("", "No such term"));
                L10N.Cur = "pl";
                // "Status:" finds a Polish entry, and the result "Stan: " comes from that entry
                // rather than from the argument.
                Assert.Equal("Stan: ", L10N.T("Состояние:", "Status:"));
            }
        }

        [Fact]
        public void NextLabelFollowsTheCycleAndWraps()
        {
            using (new LangState())
            {
                L10N.Cur = "ru";
                Assert.Equal("EN", L10N.NextLabel());
                L10N.Cur = "pl";
                // pl is last in the cycle and wraps to RU; an unknown code such as xx also gives
                // RU.
                Assert.Equal("RU", L10N.NextLabel());
                L10N.Cur = "xx";
                Assert.Equal("RU", L10N.NextLabel());
            }
        }

        [Fact]
        public void PickTakesPartZeroInRussianAndPartOneElse()
        {
            using (new LangState())
            {
                L10N.Cur = "ru";
                // Each argument is split on the bar; Russian takes part zero and any other
                // language, German included, takes part one.
                Assert.Equal(new[] { "Да", "Нет" }, L10N.Pick("Да|Yes", "Нет|No"));
                L10N.Cur = "de";
                Assert.Equal(new[] { "Yes", "No" }, L10N.Pick("Да|Yes", "Нет|No"));
            }
        }
    }

    public class SpinButtonTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a fresh control, released in
        /// Dispose.
        /// </summary>
        readonly SpinButton _spin = new SpinButton();
        int _repaints;

        public SpinButtonTests()
        {
            // A handle is needed because Invalidate without one does nothing and raises no
            // Invalidated event, which would leave every count at zero.
            _spin.CreateControl();
            _spin.Invalidated += (s, e) => _repaints++;
        }

        public void Dispose() { _spin.Dispose(); }

        /// <summary>Runs the timer for ms milliseconds and tells how many repaints it asked for.</summary>
        int Pump(int ms)
        {
            _repaints = 0;
            Stopwatch w = Stopwatch.StartNew();
            // DoEvents lets timer messages run on this thread; the 5 ms sleep keeps the loop from
            // busy-spinning, and the checks of more than 3 in 300 ms leave room for a slow timer.
            while (w.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(5); }
            return _repaints;
        }

        [Fact]
        public void PaintsFaceAndGreenArc()
        {
            using (Bitmap b = new Bitmap(40, 40))
            {
                _spin.DrawToBitmap(b, new Rectangle(0, 0, 40, 40));
                Assert.Equal(Color.FromArgb(37, 43, 55).ToArgb(), b.GetPixel(20, 20).ToArgb());
                // Scans all 1600 pixels, column i % 40 and row i / 40, for at least one exact
                // match of the arc green.
                Assert.Contains(Enumerable.Range(0, 1600).Select(i => b.GetPixel(i % 40, i / 40)), c => c.ToArgb() == Color.FromArgb(46, 204, 113).ToArgb());
            }
        }

        [Fact]
        public void IdleStaysStillAndBusySpinsUntilEndSpin()
        {
            // A first pump drains start-up messages so the idle check counts only later repaints.
            Pump(100);
            Assert.Equal(0, Pump(200));
            _spin.StartSpin();
            Assert.True(Pump(300) > 3);
            _spin.EndSpin();
            Assert.Equal(0, Pump(200));
        }

        [Fact]
        public void DisabledSpins()
        {
            _spin.Enabled = false;
            Assert.True(Pump(300) > 3);
        }

        [Fact]
        public void ClickPulsesAboutOneTurnThenStops()
        {
            // OnClick is protected, so reflection raises a click without a visible window or mouse
            // input.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_spin, new object[] { EventArgs.Empty });
            Assert.True(Pump(300) > 3);
            // Lets the pulse run out; the next 200 ms must be quiet, so a pulse outlasting about
            // 1.5 s fails.
            Pump(1200);
            Assert.Equal(0, Pump(200));
        }
    }

    public class DarkTabsTests
    {
        [Fact]
        public void HeadersAreItemSizeWideAndPaintedInThePalette()
        {
            using (Form f = new Form { ClientSize = new Size(800, 200) })
            {
                DarkTabs tabs = new DarkTabs { Dock = DockStyle.Fill };
                tabs.TabPages.Add("Devices");
                tabs.TabPages.Add("Optimization");
                f.Controls.Add(tabs);
                f.Show();
                // The long "Optimization" caption still gets a 185-wide header, so width does not
                // follow the text.
                Assert.Equal(185, tabs.GetTabRect(1).Width);
                using (Bitmap b = new Bitmap(800, 200))
                {
                    tabs.DrawToBitmap(b, new Rectangle(0, 0, 800, 200));
                    Rectangle sel = tabs.GetTabRect(0), other = tabs.GetTabRect(1);
                    // Tab 0 is selected by default; sampling 3 px in from the corner keeps clear
                    // of the header edge.
                    Assert.Equal(Color.FromArgb(29, 32, 41).ToArgb(), b.GetPixel(sel.X + 3, sel.Y + 3).ToArgb());
                    Assert.Equal(Color.FromArgb(24, 26, 33).ToArgb(), b.GetPixel(other.X + 3, other.Y + 3).ToArgb());
                    Assert.Equal(Color.FromArgb(46, 204, 113).ToArgb(), b.GetPixel(other.X + other.Width / 2, other.Bottom - 3).ToArgb());
                }
            }
        }
    }

    public class FacadeAssetsTests
    {
        [Fact]
        public void ExeIconGivesAnIcon()
        {
            Assert.True(FacadeAssets.ExeIcon().Width > 0);
        }
    }
}
