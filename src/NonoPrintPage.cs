/*
 * Lets the user pick nonogram puzzles and export them as one printable file. The source is either
 * random shapes of a chosen size or a library category whose pictures appear as checkable tiles.
 * Each input change calls Fill, which rebuilds the tiles, or Count, which recomputes the page
 * estimate. The tiles themselves hold the selection: Checked and Total read it back from their
 * checkboxes and Tag values. Export gathers puzzles from that state, passes a builder callback to
 * Brand.Export and reports the result through Ui.Status.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

internal class NonoPrintPage : Page
{
    readonly ComboBox source, level, plevel;
    readonly NumericUpDown count, copies;
    readonly CheckBox withSol;
    readonly ComboBox perPage;
    readonly FlowLayoutPanel thumbs;
    readonly Label caption, info;
    /// <summary>
    /// Library snapshot loaded in the constructor and again in Activated, then filtered by category
    /// and level in Fill.
    /// </summary>
    List<Picture> lib;

    public NonoPrintPage()
    {
        Title = "שחור ופתור · להדפיס משחקים";
        Subtitle = "חידה אחת, שתיים או ארבע בכל דף A4, בגודל שממלא את השטח, ודפי פתרונות";
        Welcome = "בוחרים מאגר, מסמנים ציורים ולוחצים \"צור קובץ להדפסה\".";
        Help =
            "להדפסת שחור ופתור:\n" +
            "1. בוחרים מאגר. \"צורות אקראיות\" — בוחרים גודל וכמה חידות. " +
            "מאגר ציורים — רואים את כל הציורים שבו, ומסמנים את אלה שרוצים להדפיס.\n" +
            "2. אפשר להדפיס כמה עותקים מכל ציור.\n" +
            "3. בוחרים כמה משחקים בעמוד: חידה אחת (רגיל), 2 או 4. " +
            "החידות מוגדלות כך שימלאו את השטח. בחידות גדולות עדיף אחת בעמוד.\n" +
            "4. מסמנים אם לצרף דפי פתרונות (16 פתרונות בדף).\n" +
            "5. \"צור קובץ להדפסה\" — נפתח קובץ PDF מוכן.\n\n" +
            "מאגרים חדשים וציורים חדשים יוצרים במסך \"ליצור ציורים ומאגרים\".";

        var main = new Panel();
        caption = new Label { Dock = DockStyle.Top, Height = 36, ForeColor = Brand.Ink,
            Font = new Font("Segoe UI", 12, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
        thumbs = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true,
            BackColor = Color.White, RightToLeft = RightToLeft.Yes, FlowDirection = FlowDirection.LeftToRight };
        main.Controls.Add(thumbs); main.Controls.Add(caption);

        var side = Layout(main,
            "בוחרים מאגר ומסמנים אילו ציורים להדפיס. כל חידה מודפסת בדף A4 משלה (או 2 או 4 בדף, לבחירתכם), " +
            "ובסוף דפי פתרונות.");
        side.Head("מה להדפיס");
        source  = side.Combo("מאגר:", Array.Empty<string>());
        // The selected index of level also indexes NonoEngine.Sizes in Fill and Export, so both
        // lists must line up.
        level   = side.Combo("גודל (לצורות אקראיות):", NonoUi.Levels); level.SelectedIndex = 1;
        plevel  = side.Combo("רמה (במאגר ציורים):", Library.LevelNames); plevel.SelectedIndex = 0;
        count   = side.Num("כמה חידות אקראיות:", 1, 300, 10);
        copies  = side.Num("כמה עותקים מכל ציור מסומן:", 1, 50, 1);
        side.Pair("סמן הכול", () => Mark(true), "נקה סימון", () => Mark(false));
        perPage = side.PerPage("חידה אחת", "חידות", NonogramPrint.PerPageOptions, 1);
        withSol = side.Check("לצרף דפי פתרונות", true);
        info    = side.Info(44);
        side.Btn("צור קובץ להדפסה", Export, main: true);
        side.Head("טוב לדעת");
        side.Note("לכל חידה יש פתרון אחד שמגיעים אליו בהיגיון. ציור שצריך עזרה מקבל כמה משבצות גלויות מראש (אפורות בדף).");

        // A change of source or level rebuilds the tiles, while count, copies, layout and solution
        // changes only refresh the page estimate.
        source.SelectedIndexChanged += (s, e) => Fill();
        count.ValueChanged += (s, e) => Count();
        copies.ValueChanged += (s, e) => Count();
        perPage.SelectedIndexChanged += (s, e) => Count();
        withSol.CheckedChanged += (s, e) => Count();
        level.SelectedIndexChanged += (s, e) => Fill();
        plevel.SelectedIndexChanged += (s, e) => Fill();
        lib = Library.All();
        NonoUi.FillSources(source, lib);
    }

    /// <summary>
    /// Re-reads the library and refills the source list whenever the page is activated.
    /// </summary>
    public override void Activated() { lib = Library.All(); NonoUi.FillSources(source, lib); }

    /// <summary>
    /// A null category means the random-shapes source, which is how Fill and Total pick their
    /// branch.
    /// </summary>
    string Cat { get { return NonoUi.CatOf(source.SelectedItem as string); } }

    void Fill()
    {
        string cat = Cat;
        // Random mode uses size and count, and library mode uses copies and level, so the unused
        // pair is disabled.
        level.Enabled = count.Enabled = cat == null;
        copies.Enabled = plevel.Enabled = cat != null;
        thumbs.SuspendLayout();
        // The list is copied first because disposing a control removes it from the collection
        // being looped over. Disposing a tile also frees its thumbnail through the handler set in
        // Tile.
        foreach (Control c in thumbs.Controls.Cast<Control>().ToList()) c.Dispose();
        thumbs.Controls.Clear();
        if (cat == null)
        {
            caption.Text = "צורות אקראיות — דוגמאות. כל חידה בקובץ תהיה חדשה.";
            // These six samples are only previews. Export generates fresh grids, so none of them
            // is printed.
            int n = NonoEngine.Sizes[level.SelectedIndex];
            for (int i = 0; i < 6; i++)
                thumbs.Controls.Add(Tile(new Picture { Name = "דוגמה " + (i + 1), Grid = NonoEngine.Generate(n) }, false));
        }
        else
        {
            List<Picture> ps = Library.Filter(lib, cat, plevel.SelectedIndex);
            caption.Text = "המאגר \"" + cat + "\" — " + ps.Count + " ציורים. מסמנים את הציורים להדפסה"
                + (ps.Count > 24 ? " (לא סומן כלום — יש הרבה)" : "");
            // Tiles start checked only when the category has 24 pictures or fewer. With 30, all
            // start unchecked and the caption says so.
            foreach (Picture p in ps) thumbs.Controls.Add(Tile(p, true, ps.Count <= 24));
        }
        thumbs.ResumeLayout();
        // The tile set has changed, so the page estimate must be recomputed.
        Count();
    }

    Control Tile(Picture p, bool check, bool on = true)
    {
        // Tag holds the picture, which Checked reads back for each ticked tile.
        var t = new Panel { Size = new Size(160, 196), Margin = new Padding(8), BackColor = Color.White, Tag = p };
        t.Paint += (s, e) => { using (var pen = new Pen(Brand.Line)) e.Graphics.DrawRectangle(pen, 0, 0, t.Width - 1, t.Height - 1); };
        var thumb = NonoUi.Thumb(p.Grid, 140);
        var pic = new PictureBox { Image = thumb, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(10, 10, 140, 140) };
        // The thumbnail goes with its tile.
        pic.Disposed += (s, e) => thumb.Dispose();
        t.Controls.Add(pic);
        if (check)
        {
            var cb = new CheckBox
            {
                Text = p.Label,
                Checked = on,
                Bounds = new Rectangle(6, 156, 148, 32),
                CheckAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleLeft,
                RightToLeft = RightToLeft.Yes,
            };
            cb.CheckedChanged += (s, e) => Count();
            // Clicking the image toggles the checkbox, whose handler then refreshes the count.
            pic.Click += (s, e) => { cb.Checked = !cb.Checked; };
            t.Controls.Add(cb);
        }
        else
        {
            // Sample tiles get a size label instead of a checkbox, so Checked never selects them.
            t.Controls.Add(new Label
            {
                Text = p.W + " על " + p.H,
                Bounds = new Rectangle(6, 156, 148, 32),
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Brand.Muted,
            });
        }
        return t;
    }

    List<Picture> Checked()
    {
        // Only tiles with a ticked checkbox count. In random mode there are none, so the list is
        // empty.
        return thumbs.Controls.Cast<Control>()
            .Where(t => t.Controls.OfType<CheckBox>().Any(c => c.Checked))
            .Select(t => (Picture)t.Tag)
            .ToList();
    }

    void Mark(bool on)
    {
        foreach (Control t in thumbs.Controls)
            foreach (CheckBox c in t.Controls.OfType<CheckBox>()) c.Checked = on;
    }

    int Total
    {
        // In library mode, 3 ticked pictures with 2 copies give 6. In random mode, the count box
        // is used directly.
        get { return Cat != null ? Checked().Count * (int)copies.Value : (int)count.Value; }
    }

    void Count()
    {
        // Returns early while the info label has not been created.
        if (info == null) return;
        int total = Total;
        int per = Side.PerPageValue(perPage);
        // Both page counts use ceiling division. For 6 puzzles at 4 per page, (6+3)/4 gives 2
        // puzzle pages, and (6+15)/16 gives 1 solution page.
        info.Text = Ui.PagesInfo(total, "חידה אחת", "חידות",
            (total + per - 1) / per, withSol.Checked ? (total + 15) / 16 : 0);
    }

    void Export()
    {
        int total = Total;
        if (total == 0) { Ui.Status("לא סומן אף ציור. סמנו ציורים או לחצו \"סמן הכול\"."); return; }
        string cat = Cat;
        // The selection is read now, before Brand.Export runs the builder callback.
        List<Picture> pics = cat != null ? Checked() : null;
        int size = NonoEngine.Sizes[level.SelectedIndex];
        // This local copy hides the copies field, so the callback uses this captured count.
        int copies = (int)this.copies.Value;
        int per = Side.PerPageValue(perPage);
        string file = Brand.Export(cat == null ? "שחור ופתור " + size + "x" + size + " x" + total : "שחור ופתור - " + cat + " x" + total,
            () =>
            {
                var items = new List<NonogramPrint.Item>();
                if (pics == null)
                {
                    for (int n = 1; n <= total; n++)
                    {
                        Ui.Status("מייצר " + n + " מתוך " + total + "...");
                        // Lets the UI repaint the progress status during generation.
                        Application.DoEvents();
                        items.Add(new NonogramPrint.Item { Grid = NonoEngine.Generate(size) });
                    }
                }
                else
                {
                    foreach (Picture p in pics)
                    {
                        Ui.Status("מכין את \"" + p.Name + "\"...");
                        Application.DoEvents();
                        // Givens are computed once per picture and shared by all of its copies.
                        int[,] g = NonoEngine.Givens(p.Grid, out _);
                        for (int i = 0; i < copies; i++)
                            items.Add(new NonogramPrint.Item { Grid = p.Grid, Name = p.Name, Givens = g });
                    }
                }
                Ui.Status("שומר...");
                // The solution checkbox is read when the builder runs, not when Export was
                // clicked.
                return NonogramPrint.Html(items, withSol.Checked, "שחור ופתור", per);
            });
        // A null file name is reported as cancelled.
        Ui.Status(file == null ? "בוטל."
            : total + " חידות, " + (per == 1 ? "כל חידה בדף A4. " : per + " בכל דף A4. ") + file);
    }
}
