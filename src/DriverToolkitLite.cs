/*
 * Supplies three interface pieces that share a dark palette with a green accent. SpinButton runs
 * its own timer, which turns an arc angle while the control is busy, disabled or briefly after
 * hover and click. On each repaint it draws a round face with an arrowhead at the arc's leading
 * end. DarkTabs paints every tab header itself. L10N chooses a language once when the class is
 * first used, trying the registry, then the UI culture, then English; T, Pick and NextLabel all
 * read the shared Cur value, which Force can change and optionally save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DriverToolkitLite
{
    internal sealed class SpinButton : Control
    {
        /// <summary>
        /// Start of the arc in degrees. It is only ever increased, and because it goes into
        /// DrawArc, Cos and Sin, values past 360 draw the same as their remainder.
        /// </summary>
        float _angle = 0f;
        bool _hot = false, _busySpin = false;
        /// <summary>
        /// Ticks left in a short fast spin. Hover and click both reset it to 26, so at 28 ms per
        /// tick a pulse lasts about 0.73 s and turns the arc 26 × 14 = 364 degrees, roughly one
        /// full turn.
        /// </summary>
        int _pulseLeft = 0;
        /// <summary>
        /// The timer runs for the life of the control even when idle; TickStep only invalidates
        /// when something moves.
        /// </summary>
        readonly Timer _timer;

        public SpinButton()
        {
            // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer keep the repaint on every
            // tick from flickering. SupportsTransparentBackColor must be set before BackColor can
            // become Transparent.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(40, 40);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
            TabStop = false;
            _timer = new Timer();
            _timer.Interval = 28;
            _timer.Tick += TickStep;
            _timer.Start();
            MouseEnter += (s, e) => { _hot = true; _pulseLeft = 26; Invalidate(); };
            MouseLeave += (s, e) => { _hot = false; Invalidate(); };
            // Click restarts the pulse without calling Invalidate, because the next tick repaints
            // once _pulseLeft is positive.
            Click += (s, e) => { _pulseLeft = 26; };
            // A disabled button also spins, so a repaint is requested as soon as Enabled flips.
            EnabledChanged += (s, e) => { Invalidate(); };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _timer.Dispose();
            base.Dispose(disposing);
        }

        public void StartSpin() { _busySpin = true; }
        /// <summary>
        /// Invalidate redraws the resting arc at its last angle. StartSpin needs no Invalidate,
        /// since the next tick paints.
        /// </summary>
        public void EndSpin() { _busySpin = false; Invalidate(); }

        void TickStep(object sender, EventArgs e)
        {
            bool needPaint = false;
            // Busy or disabled takes precedence over the pulse: it turns 8 degrees per tick (about
            // 286 degrees per second) and leaves _pulseLeft untouched. A pulse still pending when
            // busy ends then plays out at 14 degrees per tick.
            if (_busySpin || !Enabled) { _angle += 8f; needPaint = true; }
            else if (_pulseLeft > 0) { _pulseLeft--; _angle += 14f; needPaint = true; }
            if (needPaint) Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float cx = Width / 2f, cy = Height / 2f;
            // The radius is inset 5 px from the smaller half-size. At the default 40×40 it is 15,
            // and the arc sits another 5 px in, at radius 10.
            float radius = Math.Min(cx, cy) - 5f;
            Color fill = _hot ? Color.FromArgb(46, 54, 68) : Color.FromArgb(37, 43, 55);
            using (SolidBrush fb = new SolidBrush(fill)) g.FillEllipse(fb, cx - radius, cy - radius, radius * 2f, radius * 2f);
            Color ring = _hot ? Color.FromArgb(90, 100, 120) : Color.FromArgb(62, 70, 88);
            using (Pen rp = new Pen(ring, 1.5f)) g.DrawEllipse(rp, cx - radius, cy - radius, radius * 2f, radius * 2f);

            float sweep = 250f;
            RectangleF arc = new RectangleF(cx - radius + 5f, cy - radius + 5f, (radius - 5f) * 2f, (radius - 5f) * 2f);
            using (Pen ap = new Pen(Color.FromArgb(46, 204, 113), 2.6f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                g.DrawArc(ap, arc, _angle, sweep);
            // a0 is the arc's end angle in radians. (px, py) is the end point, and (nx, ny) is
            // the unit tangent pointing in the direction of increasing angle, which is
            // clockwise on screen because y grows downward.
            double a0 = ((_angle + sweep) * Math.PI) / 180.0;
            float px = cx + (radius - 5f) * (float)Math.Cos(a0), py = cy + (radius - 5f) * (float)Math.Sin(a0);
            float nx = -(float)Math.Sin(a0), ny = (float)Math.Cos(a0);
            // The arrow tip lies 5.5 px ahead along the tangent. c1 and c2 lie 3.5 px behind
            // the end point, pushed 4 px outward and 2 px inward along the radius.
            PointF tip = new PointF(px + 5.5f * nx, py + 5.5f * ny);
            PointF c1 = new PointF(px - 3.5f * nx + 4.0f * (float)Math.Cos(a0), py - 3.5f * ny + 4.0f * (float)Math.Sin(a0));
            PointF c2 = new PointF(px - 3.5f * nx - 2.0f * (float)Math.Cos(a0), py - 3.5f * ny - 2.0f * (float)Math.Sin(a0));
            using (SolidBrush cb = new SolidBrush(Color.FromArgb(46, 204, 113))) g.FillPolygon(cb, new PointF[] { tip, c1, c2 });
            // base.OnPaint still raises the Paint event for any attached handlers after the custom
            // drawing.
            base.OnPaint(e);
        }
    }

    internal sealed class DarkTabs : TabControl
    {
        public DarkTabs()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
            // Every header gets this fixed 185 by 38 size, because OwnerDrawFixed hands each tab
            // to OnDrawItem.
            ItemSize = new Size(185, 38);
            SizeMode = TabSizeMode.Fixed;
            DoubleBuffered = true;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle r = e.Bounds;
            bool selected = e.State.HasFlag(DrawItemState.Selected);
            using (SolidBrush bg = new SolidBrush(selected ? Color.FromArgb(29, 32, 41) : Color.FromArgb(24, 26, 33)))
                g.FillRectangle(bg, r);
            // The green underline is drawn on every tab, selected or not. It is inset 14 px on
            // each side, is 3 px tall and ends 1 px above the bottom edge.
            using (SolidBrush accent = new SolidBrush(Color.FromArgb(46, 204, 113)))
                g.FillRectangle(accent, r.X + 14, r.Bottom - 4, r.Width - 28, 3);
            // TextRenderer centres the caption in the whole tab rectangle; only its colour depends
            // on selection.
            using (Font f = new Font("Segoe UI Semibold", 10.5f))
                TextRenderer.DrawText(g, TabPages[e.Index].Text,
                    f, r, selected ? Color.Gainsboro : Color.FromArgb(128, 136, 150),
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }


    internal static class L10N
    {
        /// <summary>
        /// The order of Codes is the cycle NextLabel follows. It is also the only set of codes that
        /// Load, Force and T accept.
        /// </summary>
        public static readonly string[] Codes = new[] { "ru", "en", "de", "nl", "pl" };

        /// <summary>
        /// A registry value wins only if it is one of Codes. An exception in either step, or no
        /// match, falls through to the next source and finally to "en".
        /// </summary>
        static string Load()
        {
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\DriverToolkitLite"))
                {
                    string v = k == null ? null : Convert.ToString(k.GetValue("Lang"));
                    if (v != null && Codes.Contains(v)) return v;
                }
            }
            catch { }
            try
            {
                // TwoLetterISOLanguageName drops the region, so a culture such as de-AT maps to
                // "de".
                string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
                if (Codes.Contains(code)) return code;
            }
            catch { }
            return "en";
        }

        /// <summary>
        /// The initialiser runs Load once, on first use of the class. Cur is public and writable,
        /// but Force is the route that also checks the code.
        /// </summary>
        public static string Cur = Load();

        public static void Force(string lang, bool persist)
        {
            // An unknown code becomes "en". With persist set, the normalised value is saved, not
            // the argument.
            Cur = Codes.Contains(lang) ? lang : "en";
            if (persist) Save(Cur);
        }

        public static void Save(string lang)
        {
            try
            {
                // CreateSubKey opens the key or creates it. A failure is swallowed, so the choice
                // is simply not remembered at the next start.
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\DriverToolkitLite"))
                    k.SetValue("Lang", lang);
            }
            catch { }
        }

        // English term -> { lang -> translation }
        static readonly Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal) {
            { "Devices", new Dictionary<string, string>{{"de","Geräte"},{"nl","Apparaten"},{"pl","Urządzenia"}} },
            { "Programs", new Dictionary<string, string>{{"de","Programme"},{"nl","Programma's"},{"pl","Programy"}} },
            { "Startup", new Dictionary<string, string>{{"de","Autostart"},{"nl","Opstarten"},{"pl","Autostart"}} },
            { "Optimization", new Dictionary<string, string>{{"de","Optimierung"},{"nl","Optimalisatie"},{"pl","Optymalizacja"}} },
            { "Scan devices", new Dictionary<string, string>{{"de","Geräte scannen"},{"nl","Apparaten scannen"},{"pl","Skanuj urządzenia"}} },
            { "Refresh list", new Dictionary<string, string>{{"de","Liste aktualisieren"},{"nl","Lijst vernieuwen"},{"pl","Odśwież listę"}} },
            { "Refresh device list", new Dictionary<string, string>{{"de","Treiberliste neu laden"},{"nl","Stuurprogrammalijst vernieuwen"},{"pl","Odśwież listę sterowników"}} },
            { "Check for updates", new Dictionary<string, string>{{"de","Nach Updates suchen"},{"nl","Controleren op updates"},{"pl","Sprawdź aktualizacje"}} },
            { "Devices: ", new Dictionary<string, string>{{"de","Geräte: "},{"nl","Apparaten: "},{"pl","Urządzenia: "}} },
            { "Working normally", new Dictionary<string, string>{{"de","Funktioniert normal"},{"nl","Werkt normaal"},{"pl","Pracuje prawidłowo"}} },
            { "Has problems", new Dictionary<string, string>{{"de","Hat Probleme"},{"nl","Heeft problemen"},{"pl","Ma problemy"}} },
            { "Diagnostics · Programs · Startup · Optimization", new Dictionary<string, string>{{"de","Diagnose · Programme · Autostart · Optimierung"},{"nl","Diagnostiek · Programma's · Opstarten · Optimalisatie"},{"pl","Diagnostyka · Programy · Autostart · Optymalizacja"}} },
            { "Optimize", new Dictionary<string, string>{{"de","Optimieren"},{"nl","Optimaliseren"},{"pl","Optymalizacja"}} },
            { "Component", new Dictionary<string, string>{{"de","Komponente"},{"nl","Onderdeel"},{"pl","Składnik"}} },
            { "Status", new Dictionary<string, string>{{"de","Status"},{"nl","Status"},{"pl","Stan"}} },
            { "Working properly", new Dictionary<string, string>{{"de","Funktioniert ordnungsgemäß"},{"nl","Werkt naar behoren"},{"pl","Działa poprawnie"}} },
            { "Needs driver (code", new Dictionary<string, string>{{"de","Benötigt Treiber (Code "},{"nl","Stuurprogramma vereist (code "},{"pl","Wymaga sterownika (kod "}} },
            { "(Unknown device)", new Dictionary<string, string>{{"de","(Unbekanntes Gerät)"},{"nl","(Onbekend apparaat)"},{"pl","(Nieznane urządzenie)"}} },
            { "   •   need attention: ", new Dictionary<string, string>{{"de","   •   Aufmerksamkeit nötig: "},{"nl","   •   aandacht nodig: "},{"pl","   •   wymagające uwagi: "}} },
            { "   •   driver database: up to date", new Dictionary<string, string>{{"de","   •   Treiberdatenbank: aktuell"},{"nl","   •   driverdatabase: actueel"},{"pl","   •   baza sterowników: aktualna"}} },
            { "•   need attention:", new Dictionary<string, string>{{"de","   •   Aufmerksamkeit nötig: "},{"nl","   •   aandacht nodig: "},{"pl","   •   wymagające uwagi: "}} },
            { "•   driver database: up to date", new Dictionary<string, string>{{"de","   •   Treiberdatenbank: aktuell"},{"nl","   •   driverdatabase: actueel"},{"pl","   •   baza sterowników: aktualna"}} },
        };

        /// <summary>
        /// Russian and English return the given text directly. Other languages look up the English
        /// text, trimmed of outer spaces, in Terms. For example, "   •   need attention: " trims to
        /// "•   need attention:", which is why keys are also stored in that form. With no match,
        /// the English text is returned.
        /// </summary>
        public static string T(string ru, string en)
        {
            if (Cur == "ru") return ru;
            if (Cur == "en") return en;
            Dictionary<string, string> map;
            string tr;
            if (Terms.TryGetValue(en.Trim(), out map) && map.TryGetValue(Cur, out tr)) return tr;
            string stripped;
            // A second lookup strips trailing colons and spaces, then appends ": ". So "Status:"
            // finds "Status" and yields "Stan: " in Polish.
            if (Terms.TryGetValue(en.Trim().TrimEnd(':', ' '), out map) && map.TryGetValue(Cur, out stripped))
                return stripped + ": ";
            return en;
        }

        public static string NextLabel()
        {
            // Wraps around Codes: from "pl" (index 4), (4 + 1) % 5 = 0 gives "RU". If Cur is not
            // in Codes, IndexOf returns -1 and the label is also "RU". Cur itself is not changed.
            int idx = Array.IndexOf(Codes, Cur);
            switch (Codes[(idx + 1) % Codes.Length])
            {
                case "ru": return "RU";
                case "en": return "EN";
                case "de": return "DE";
                case "nl": return "NL";
                case "pl": return "PL";
                default: return "EN";
            }
        }

        // Entries "ru|en" → pick per current lang.
        public static string[] Pick(params string[] ruPipeEn)
        {
            int n = ruPipeEn.Length;
            string[] picked = new string[n];
            for (int i = 0; i < n; i++)
            {
                // Each entry is split on '|'. Part 0 is used for Russian and part 1 for every
                // other language, so "Да|Yes" gives "Yes" in German too. Output order matches
                // input order.
                string[] parts = ruPipeEn[i].Split('|');
                picked[i] = (Cur == "ru") ? parts[0] : parts[1];
            }
            return picked;
        }
    }
}
