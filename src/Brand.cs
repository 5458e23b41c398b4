using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

/// <summary>צבעי המותג, הלוגו, מסגרת קובץ ההדפסה ושמירה ל-PDF.</summary>
internal static class Brand
{
    public static readonly Color Blue = ColorTranslator.FromHtml("#2A6AAB");
    public static readonly Color BlueDark = ColorTranslator.FromHtml("#1D4F85");
    public static readonly Color Blue100 = ColorTranslator.FromHtml("#CFE0F3");
    public static readonly Color Blue50 = ColorTranslator.FromHtml("#EEF4FB");
    public static readonly Color Ink = ColorTranslator.FromHtml("#17263F");
    public static readonly Color Muted = ColorTranslator.FromHtml("#5B6984");
    public static readonly Color Line = ColorTranslator.FromHtml("#C6CEDA");
    public static readonly Color Cream = ColorTranslator.FromHtml("#FFF8F1");
    public static readonly Color Coral = ColorTranslator.FromHtml("#F4795F");
    public static readonly Color Green = ColorTranslator.FromHtml("#1E9E6A");

    static byte[] logoBytes;

    /// <summary>The embedded "logo.png", or null when the program has none.</summary>
    public static readonly Image Logo = LoadLogo();

    static Image LoadLogo()
    {
        using (var st = typeof(Brand).Assembly.GetManifestResourceStream("logo.png"))
        {
            if (st == null) return null;
            using (var ms = new MemoryStream()) { st.CopyTo(ms); logoBytes = ms.ToArray(); }
        }
        return Image.FromStream(new MemoryStream(logoBytes));
    }

    /// <summary>A number for CSS: invariant culture, at most 2 decimals.</summary>
    public static string F(double v) { return Math.Round(v, 2).ToString("0.##", CultureInfo.InvariantCulture); }

    public static string HtmlStart(string title, string css)
    {
        // The page box is A4. Its body area is 186 x 257 mm, which the print builders fill.
        return "<!DOCTYPE html><html dir='rtl' lang='he'><head><meta charset='utf-8'><title>" + WordSearchPrint.Esc(title) + "</title><style>" +
            "@page{size:A4;margin:0}*{box-sizing:border-box}" +
            "html,body{margin:0;padding:0;font-family:'Segoe UI',Arial,sans-serif;color:#17263F;-webkit-print-color-adjust:exact;print-color-adjust:exact}" +
            ".page{width:210mm;height:297mm;padding:8mm 12mm;overflow:hidden;page-break-after:always;break-after:page}" +
            ".page:last-child{page-break-after:auto;break-after:auto}" +
            ".head{height:20mm;margin-bottom:4mm;display:flex;align-items:center;gap:4mm;border-bottom:0.6mm solid #2A6AAB}" +
            ".head img{height:13mm}.head .t{font-size:20pt;font-weight:700;color:#17263F}" +
            ".head .s{font-size:10pt;color:#5B6984}.head .site{margin-right:auto;font-size:9pt;color:#2A6AAB;direction:ltr}" +
            ".body{height:257mm;overflow:hidden}" +
            css + "</style></head><body>";
    }

    /// <summary>Opens one page and its body area; the caller closes both with "&lt;/div&gt;&lt;/div&gt;".</summary>
    public static string PageStart(string title, string sub)
    {
        string img = Logo != null ? "<img src='data:image/png;base64," + Convert.ToBase64String(logoBytes) + "' alt=''>" : "";
        return "<div class='page'><div class='head'>" + img + "<div><div class='t'>" + WordSearchPrint.Esc(title) + "</div><div class='s'>" + WordSearchPrint.Esc(sub) +
            "</div></div><div class='site'>" + new Uri(WebForm.SiteGames).Host + "</div></div><div class='body'>";
    }

    public static string HtmlEnd() { return "</body></html>"; }

    static bool Mono { get { return Type.GetType("Mono.Runtime") != null; } }

    /// <summary>
    /// Asks where to save, builds the HTML and prints it to PDF with a headless browser. Returns a
    /// status line, or null when the user cancelled.
    /// </summary>
    public static string Export(string name, Func<string> html)
    {
        string file;
        using (var d = new SaveFileDialog { Filter = "PDF|*.pdf", FileName = name + ".pdf", DefaultExt = "pdf", Title = "איפה לשמור את הקובץ להדפסה",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) })
        {
            if (d.ShowDialog() != DialogResult.OK) return null;
            file = d.FileName;
        }
        string doc = html();
        string browser = Browser();
        if (browser != null)
        {
            Ui.Status("יוצר PDF...");
            string tmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
            string profile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.WriteAllText(tmp, doc, new UTF8Encoding(true));
            if (File.Exists(file)) File.Delete(file);
            try
            {
                string args = "--headless --disable-gpu --no-first-run --disable-background-networking --disable-component-update --disable-sync" +
                    " --no-pdf-header-footer --user-data-dir=\"" + profile + "\" --print-to-pdf=\"" + file + "\" \"" + new Uri(tmp).AbsoluteUri + "\"";
                // Chromium refuses to run as root without this.
                if (Mono && Environment.UserName == "root") args = "--no-sandbox " + args;
                using (var p = Process.Start(new ProcessStartInfo(browser, args) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    if (!p.WaitForExit(180000)) p.Kill();
                }
            }
            catch { }
            try { File.Delete(tmp); Directory.Delete(profile, true); } catch { }
            if (File.Exists(file) && new FileInfo(file).Length > 0)
            {
                Ui.Open(file);
                return "נשמר הקובץ " + Path.GetFileName(file) + ".";
            }
        }
        // No browser, or it made no PDF: the page is saved and opened, and printed from the browser.
        string page = Path.ChangeExtension(file, ".html");
        File.WriteAllText(page, doc, new UTF8Encoding(true));
        Ui.Open(page);
        return "לא נוצר PDF (אין Edge או Chrome), ולכן נשמר הדף " + Path.GetFileName(page) + ". הוא נפתח בדפדפן: מדפיסים ממנו (Ctrl+P).";
    }

    /// <summary>Edge or Chrome in their usual Windows places, or chromium on PATH under Mono.</summary>
    static string Browser()
    {
        if (Mono)
            return (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
                .SelectMany(dir => new[] { "chromium", "chromium-browser", "google-chrome" }.Select(b => Path.Combine(dir, b)))
                .FirstOrDefault(File.Exists);
        var roots = new[] { Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.LocalApplicationData }
            .Select(Environment.GetFolderPath).Where(r => r.Length > 0);
        return new[] { @"Microsoft\Edge\Application\msedge.exe", @"Google\Chrome\Application\chrome.exe" }
            .SelectMany(b => roots.Select(r => Path.Combine(r, b)))
            .FirstOrDefault(File.Exists);
    }
}
