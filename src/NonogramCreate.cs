/*
 * Provides a Windows Forms page for drawing nonogram pictures on a grid of bools, and a static
 * builder that turns pictures into a printable HTML booklet. Every board change (a finished mouse
 * stroke, resize, invert, image or library load) ends in Analyze. Analyze asks NonoEngine which
 * cells logic cannot settle and, on request, which cells to reveal. PaintCanvas then draws the
 * resulting stuck and reveal arrays. Saving clones the grid into a Picture for Library. AddBook
 * and Export wrap the grid in NonogramPrint.Item objects, which Html lays out as puzzle pages
 * followed by optional solution pages.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

// יצירת ציורי שחור ופתור ומאגרים.
// מצייר/ת הילד/ה, או מייבא/ת תמונה (חתול, לוגו) והיא הופכת למשבצות.
// אחרי כל שינוי התוכנה פותרת בהיגיון ומסמנת בכתום מה הפותר לא יוכל לדעת.
// לכל ציור עם כמה פתרונות מוצע אילו משבצות לחשוף. השמירה במאגר מיידית.
internal class NonoCreatePage : Page
{
    /// <summary>
    /// Indexed [row, column], so GetLength(0) is the height. stuck is null while the board is empty
    /// and is otherwise the mask NonoEngine.Stuck returned.
    /// </summary>
    bool[,] grid = new bool[15, 15], stuck;
    /// <summary>
    /// Per cell, -1 means not revealed, 0 means reveal as white and 1 means reveal as black. It is
    /// null whenever no suggestion matches the current drawing.
    /// </summary>
    int[,] reveal;
    /// <summary>
    /// revealN is -1 when no suggestion has been computed and 0 when none is needed. paint is -1
    /// outside a mouse stroke, 1 while drawing and 0 while erasing.
    /// </summary>
    int revealN = -1, paint = -1;
    readonly NumericUpDown wBox, hBox;
    readonly TextBox name;
    readonly ComboBox cat;
    readonly CheckBox useReveal, withSol;
    readonly Label info, bookLbl;
    readonly DoubleBufferedPanel canvas;
    /// <summary>
    /// Booklet entries collected by AddBook. Each holds its own clone of the grid, so later edits
    /// do not change entries already added.
    /// </summary>
    readonly List<NonogramPrint.Item> book = new List<NonogramPrint.Item>();

    public NonoCreatePage()
    {
        Title = "שחור ופתור · ליצור ציורים ומאגרים";
        Subtitle = "מציירים לבד או מייבאים תמונה, ושומרים למאגר";
        Welcome = "ציירו במשבצות: לחיצה שמאלית מציירת, ימנית מוחקת. אפשר גם לייבא תמונה.";
        Help = "יצירת ציורים ומאגרים:\n" +
               "• לצייר לבד — בוחרים רוחב וגובה, \"לוח ריק\", ומציירים: שמאלית מציירת, ימנית מוחקת, אפשר לגרור.\n" +
               "• מתמונה — \"ייבוא תמונה מהמחשב\": בוחרים רוחב במשבצות וכמה כהה נחשב שחור, מתקנים בלחיצות, ואישור. הציור נכנס ללוח לעריכה.\n" +
               "• בדיקה — אחרי כל שינוי התוכנה צובעת בכתום משבצות שאי אפשר לדעת בהיגיון. \"בדוק את הציור\" מציע אילו משבצות לחשוף.\n" +
               "• מאגר — כותבים שם לציור ובוחרים מאגר, או כותבים שם חדש, וזה יוצר מאגר חדש. \"שמור במאגר\". המאגר מופיע מיד במסכי לשחק ולהדפיס.\n" +
               "• הדפסה — \"הוסף לחוברת\" לכמה ציורים, ו\"צור קובץ להדפסה\".\n" +
               "• ייבוא קובצי ציורים (txt) ופתיחת תיקיית המאגרים — למטה.";

        canvas = new DoubleBufferedPanel { BackColor = Color.White, RightToLeft = RightToLeft.No };
        canvas.Paint += PaintCanvas;
        canvas.MouseDown += Down;
        canvas.MouseMove += Drag;
        // Analysis runs once when a stroke ends rather than for every cell touched. A release
        // without an active stroke does nothing.
        canvas.MouseUp += delegate { if (paint >= 0) { paint = -1; Analyze(false); } };
        canvas.Resize += delegate { canvas.Invalidate(); };
        var s = Layout(canvas, "לחיצה שמאלית — לצייר, ימנית — למחוק, אפשר לגרור. " +
            "כתום = משבצות שהפותר לא יוכל לדעת בהיגיון. מסגרת כחולה = מוצע לחשוף.");

        s.Head("הלוח");
        wBox = s.Num("רוחב (משבצות):", 5, 30, 15);
        hBox = s.Num("גובה (משבצות):", 5, 30, 15);
        // Replaces the drawing with an empty board of hBox rows by wBox columns, unlike
        // ResizeBoard, which keeps the overlapping part.
        s.Pair("לוח ריק", delegate { grid = new bool[(int)hBox.Value, (int)wBox.Value]; Analyze(false); }, "שנה גודל", ResizeBoard);
        s.Pair("הפוך שחור ולבן", delegate
        {
            // Inverting swaps black and white in place. Any stale suggestion is then replaced by
            // the Analyze call below.
            for (int r = 0; r < H; r++) for (int c = 0; c < W; c++) grid[r, c] = !grid[r, c];
            Analyze(false);
        }, "פתח ציור מהמאגר", OpenFromLib);
        s.Btn("ייבוא תמונה מהמחשב", ImportImage, false, "תמונה, ציור או לוגו — הופך למשבצות");

        s.Head("בדיקה");
        s.Btn("בדוק את הציור", delegate { Analyze(true); }, false, null);
        info = s.Info(118);

        s.Head("שמירה במאגר");
        name = s.Text("שם הציור:", "הציור שלי");
        cat = s.EditCombo("מאגר (אפשר לכתוב שם חדש):");
        s.Btn("שמור במאגר", SaveLib, true, null);

        s.Head("הדפסה");
        useReveal = s.Check("לחשוף בדף את המשבצות המוצעות", true);
        withSol = s.Check("לצרף דף פתרונות", true);
        s.Btn("הוסף לחוברת", AddBook, false, null);
        bookLbl = s.Info(24);
        bookLbl.Text = "בחוברת: 0 ציורים";
        s.Pair("צור קובץ להדפסה", Export, "נקה את החוברת", delegate { book.Clear(); bookLbl.Text = "בחוברת: 0 ציורים"; });

        s.Head("קבצים");
        s.Btn("ייבוא קובצי ציורים (txt)", ImportFiles, false, null);
        s.Btn("פתח את תיקיית המאגרים", delegate { Ui.Open(Library.Folder); }, false, null);

        // Selects the default category and then analyzes, so the empty-board message shows from
        // the start.
        FillCats("שלי");
        Analyze(false);
    }

    /// <summary>
    /// Rebuilds the category list each time the page is shown, keeping whatever category text is
    /// typed.
    /// </summary>
    public override void Activated() { FillCats(cat.Text); }

    void FillCats(string keep)
    { cat.Items.Clear(); foreach (var c in Library.Categories(Library.All())) cat.Items.Add(c); cat.Text = string.IsNullOrWhiteSpace(keep) ? "שלי" : keep; }

    int H { get { return grid.GetLength(0); } }
    int W { get { return grid.GetLength(1); } }

    void ResizeBoard()
    {
        // Copies the overlapping top-left block. For example, going from 15×15 to 10 rows × 20
        // columns keeps rows 0–9 and columns 0–14, and the new columns start white.
        int h = (int)hBox.Value, w = (int)wBox.Value;
        var g = new bool[h, w];
        for (int r = 0; r < Math.Min(h, H); r++) for (int c = 0; c < Math.Min(w, W); c++) g[r, c] = grid[r, c];
        grid = g;
        Analyze(false);
    }

    /// <summary>
    /// Largest square that fits the canvas with a 10-pixel margin, clamped to 6–56 pixels. For
    /// example, a 460×360 canvas with a 15×15 board gives min(30, 23) = 23.
    /// </summary>
    int Cell { get { return Math.Max(6, Math.Min(56, Math.Min((canvas.Width - 10) / W, (canvas.Height - 10) / H))); } }
    /// <summary>
    /// Centers the board. With the example above, (460−345)/2 = 57 and (360−345)/2 = 7. It never
    /// goes negative when the board overflows at the 6-pixel minimum.
    /// </summary>
    Point Org { get { return new Point(Math.Max(0, (canvas.Width - Cell * W) / 2), Math.Max(0, (canvas.Height - Cell * H) / 2)); } }

    void PaintCanvas(object s, PaintEventArgs e)
    {
        var g = e.Graphics;
        int cs = Cell;
        Point o = Org;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        using (var dark = new SolidBrush(Brand.Ink))
        using (var orange = new SolidBrush(Color.FromArgb(255, 214, 190)))
        using (var blue = new Pen(Brand.Blue, 3))
        using (var dot = new SolidBrush(Brand.Blue))
        using (var line = new Pen(Color.FromArgb(198, 206, 218)))
        {
            for (int r = 0; r < H; r++)
                for (int c = 0; c < W; c++)
                {
                    var cell = new Rectangle(o.X + c * cs, o.Y + r * cs, cs, cs);
                    // Orange is filled before black, so a stuck cell that is black still shows as
                    // black, and only stuck white cells look orange.
                    if (stuck != null && stuck[r, c]) g.FillRectangle(orange, cell);
                    if (grid[r, c]) g.FillRectangle(dark, cell);
                    g.DrawRectangle(line, cell);
                    // A suggested cell gets an inner blue frame, and a suggested white cell also
                    // gets a centered dot at least 4 pixels wide.
                    if (reveal != null && reveal[r, c] >= 0)
                    {
                        g.DrawRectangle(blue, cell.X + 2, cell.Y + 2, cs - 4, cs - 4);
                        if (reveal[r, c] == 0)
                        {
                            int d = Math.Max(4, cs / 4);
                            g.FillEllipse(dot, cell.X + (cs - d) / 2, cell.Y + (cs - d) / 2, d, d);
                        }
                    }
                }
            using (var thick = new Pen(Brand.Ink, 2))
            {
                // Thick lines every fifth column and row, plus the outer border, match the 5-cell
                // blocks used on the printed page.
                for (int c = 0; c <= W; c += 5) g.DrawLine(thick, o.X + c * cs, o.Y, o.X + c * cs, o.Y + H * cs);
                for (int r = 0; r <= H; r += 5) g.DrawLine(thick, o.X, o.Y + r * cs, o.X + W * cs, o.Y + r * cs);
                g.DrawRectangle(thick, o.X, o.Y, W * cs, H * cs);
            }
        }
    }

    bool Hit(Point p, out int r, out int c)
    {
        int cs = Cell;
        Point o = Org;
        // Integer division truncates toward zero, so a point slightly left of or above the origin
        // still gives 0. The >= checks below reject that case. For example, Org.X 57, cell 23 and
        // p.X 50 give c = 0, but 50 < 57 so the result is false.
        c = (p.X - o.X) / cs;
        r = (p.Y - o.Y) / cs;
        return p.X >= o.X && p.Y >= o.Y && r < H && c < W;
    }

    void Down(object s, MouseEventArgs e)
    {
        int r, c;
        if (!Hit(e.Location, out r, out c)) return;
        // The mode is fixed for the whole stroke. A non-right press on a white cell draws, a
        // non-right press on a black cell erases, and a right press always erases.
        paint = e.Button != MouseButtons.Right && !grid[r, c] ? 1 : 0;
        Set(r, c);
    }

    void Drag(object s, MouseEventArgs e)
    {
        int r, c;
        // Drag only applies the stroke's mode, so a stroke started on a white cell never erases
        // black cells it passes over.
        if (paint >= 0 && e.Button != MouseButtons.None && Hit(e.Location, out r, out c)) Set(r, c);
    }

    void Set(int r, int c)
    {
        // Cells already in the wanted state are skipped, so dragging over them neither clears
        // suggestions nor repaints.
        if (grid[r, c] != (paint == 1))
        {
            grid[r, c] = paint == 1;
            // Suggestions no longer match the edited drawing. stuck is left as it is until Analyze
            // runs on mouse release.
            reveal = null;
            revealN = -1;
            canvas.Invalidate();
        }
    }

    int Blacks()
    {
        int n = 0;
        foreach (bool b in grid) if (b) n++;
        return n;
    }

    // בודק אם לציור יש פתרון חד-משמעי ושהפותר יגיע אליו בלי עזרה.
    // בלי המלצה: יודע רק אם זה בסדר ומסמן את המשבצות שנתקעים בהן.
    // עם המלצה: מחשב גם אילו משבצות לחשוף.
    void Analyze(bool full)
    {
        // An empty board skips the engine entirely and clears all overlays.
        if (Blacks() == 0)
        {
            stuck = null; reveal = null; revealN = -1;
            info.Text = "הלוח ריק. ציירו משהו, או ייבאו תמונה."; canvas.Invalidate(); return;
        }
        int n;
        // n is the number of cells the solver cannot settle by logic. Zero means the picture needs
        // no help.
        stuck = NonoEngine.Stuck(grid, out n);
        if (n == 0)
        {
            reveal = null; revealN = 0;
            info.Text = "מעולה! לציור יש פתרון אחד, ומגיעים אליו בהיגיון בלי עזרה. אפשר לשמור ולהדפיס.";
        }
        else if (!full)
        {
            reveal = null; revealN = -1;
            info.Text = "בכתום: " + n + " משבצות שאי אפשר לדעת בהיגיון. לחצו \"בדוק את הציור\" ואציע מה לחשוף, או שנו קצת את הציור באזור הכתום.";
        }
        else
        {
            // Without full, only the orange mask and count are reported. With full, Givens also
            // produces the per-cell reveal plan and its total.
            Cursor = Cursors.WaitCursor;
            int[,] given = NonoEngine.Givens(grid, out revealN);
            Cursor = Cursors.Default;
            int black = 0;
            // The message derives the whites as revealN minus the count of 1 entries. For example,
            // revealN 7 with 3 black reveals reports 4 white.
            foreach (int v in given) if (v == 1) black++;
            reveal = given;
            info.Text = "בלי עזרה הפותר נתקע ב-" + n + " משבצות. כדי שיהיה פתרון אחד, " +
                        "כדאי לחשוף " + revealN + " משבצות (מסגרת כחולה): " + black + " שחורות ו-" + (revealN - black) + " לבנות. בדף הן יודפסו גלויות מראש.";
        }
        canvas.Invalidate();
        Ui.Status("ציור " + W + " על " + H + ", " + Blacks() + " משבצות שחורות.");
    }

    void ImportImage()
    {
        var d = new OpenFileDialog { Filter = "תמונות|*.png;*.jpg;*.jpeg;*.bmp;*.gif|הכול|*.*", Title = "בחרו תמונה או ציור" };
        if (d.ShowDialog() != DialogResult.OK) return;
        Bitmap bmp;
        try
        {
            using (var b = new Bitmap(d.FileName))
            {
                // מקטינים, שהחלוקה למשבצות תהיה מהירה, אבל לא קטן מדי
                double k = Math.Min(1.0, 600.0 / Math.Max(b.Width, b.Height));
                // Math.Max keeps each side at least 1 pixel for extreme shapes. For example,
                // 5000×3 would otherwise give a height of 0.
                bmp = new Bitmap(b, Math.Max(1, (int)(b.Width * k)), Math.Max(1, (int)(b.Height * k)));
            }
        }
        catch (Exception ex) { Ui.Say("לא הצלחתי לפתוח את התמונה: " + ex.Message); return; }

        // The dialog gets the scaled bitmap, the file name without extension as the suggested
        // name, and the current category or the default.
        using (var f = new ImportForm(bmp, Path.GetFileNameWithoutExtension(d.FileName),
                                      string.IsNullOrWhiteSpace(cat.Text) ? "שלי" : cat.Text))
        {
            if (f.ShowDialog(this) != DialogResult.OK) return;
            // The grid is cloned so the board does not share the dialog's array.
            grid = (bool[,])f.Result.Grid.Clone();
            name.Text = f.Result.Name;
            cat.Text = f.Result.Category;
            // NumericUpDown rejects values outside its range, so the boxes get the size clamped to
            // 5–30 even if the imported grid is larger or smaller.
            wBox.Value = Math.Max(5, Math.Min(30, W));
            hBox.Value = Math.Max(5, Math.Min(30, H));
            Analyze(false);
            Ui.Status("התמונה נכנסה ללוח. אפשר לתקן בלחיצות, ואז \"שמור במאגר\".");
        }
    }

    void ImportFiles()
    {
        var d = new OpenFileDialog { Filter = "קובצי ציורים|*.txt", Multiselect = true,
            Title = "קובצי ציורים: שורה 'שם|מאגר' ואחריה שורות של # ו-." };
        if (d.ShowDialog() != DialogResult.OK) return;
        int n = 0;
        var failed = new List<string>();
        // Each file is read separately, so one bad file is listed in the status without stopping
        // the others.
        foreach (var f in d.FileNames)
        {
            try
            {
                foreach (Picture p in Picture.ParseFile(f))
                {
                    // Pictures saved before an exception in the same file stay saved and counted.
                    Library.Save(p);
                    n++;
                }
            }
            catch (Exception ex) { failed.Add(Path.GetFileName(f) + " (" + ex.Message + ")"); }
        }
        // Refreshes categories, because imported pictures may add new ones.
        FillCats(cat.Text);
        Ui.Status((n > 0 ? "יובאו " + n + " ציורים למאגרים."
            : "לא נמצאו ציורים בקבצים. בכל ציור: שורה 'שם|מאגר' ואחריה שורות של # ו-.")
            + (failed.Count > 0 ? " לא הצלחתי לקרוא: " + string.Join(", ", failed) + "." : ""));
    }

    // הציור הנוכחי כפרט להדפסה
    NonogramPrint.Item Current(out string err)
    {
        err = null;
        if (Blacks() == 0) { err = "הלוח ריק."; return null; }
        // Works on a clone, so the printed item stays fixed after further drawing.
        var g = (bool[,])grid.Clone();
        NonoEngine.Stuck(g, out int stuckCells);
        int[,] gv = null;
        // Givens stays null when logic alone solves the picture. Otherwise reveals are required,
        // or the item is refused with a message.
        if (stuckCells > 0)
        {
            if (!useReveal.Checked) { err = "לציור הזה אין פתרון אחד בהיגיון. סמנו \"לחשוף בדף את המשבצות המוצעות\" או תקנו את הציור."; return null; }
            gv = NonoEngine.Givens(g, out _);
        }
        // A blank name becomes null, and the print captions then omit it.
        return new NonogramPrint.Item { Grid = g, Givens = gv, Name = string.IsNullOrWhiteSpace(name.Text) ? null : name.Text.Trim() };
    }

    void AddBook()
    {
        string err;
        var it = Current(out err);
        if (it == null) { Ui.Say(err); return; }
        book.Add(it);
        bookLbl.Text = "בחוברת: " + book.Count + " ציורים";
        Ui.Status("\"" + it.Name + "\" נוסף לחוברת.");
    }

    void Export()
    {
        // The booklet is printed if it has entries. Otherwise only the current drawing is printed,
        // and the booklet is left untouched.
        var items = book.Count > 0 ? book : null;
        if (items == null)
        {
            string err;
            var it = Current(out err);
            if (it == null) { Ui.Say(err); return; }
            items = new List<NonogramPrint.Item> { it };
        }
        // A single named item titles the file with its name. Otherwise the title carries the item
        // count. The HTML is built inside the lambda, and a null result from Export shows the
        // cancelled text.
        Ui.Status(Brand.Export(items.Count == 1 && items[0].Name != null ? "שחור ופתור - " + items[0].Name : "שחור ופתור - חוברת x" + items.Count,
            () => NonogramPrint.Html(items, withSol.Checked, "שחור ופתור")) ?? "בוטל.");
    }

    void SaveLib()
    {
        if (Blacks() == 0) { Ui.Say("הלוח ריק."); return; }
        if (string.IsNullOrWhiteSpace(name.Text)) { Ui.Say("צריך לתת שם לציור."); return; }
        var p = new Picture
        {
            Name = name.Text.Trim().Replace("|", " "),
            Category = string.IsNullOrWhiteSpace(cat.Text) ? "שלי" : cat.Text.Trim().Replace("|", " "),
            Grid = (bool[,])grid.Clone()
        };
        // Checked before saving and refilling, since afterwards the list would always contain the
        // category.
        bool fresh = !cat.Items.Contains(p.Category);
        Library.Save(p);
        FillCats(p.Category);
        Ui.Status("הציור \"" + p.Name + "\" נשמר במאגר \"" + p.Category + "\"" + (fresh ? " — מאגר חדש נוצר." : ".")
            + " הוא מופיע עכשיו במסכי לשחק ולהדפיס.");
    }

    void OpenFromLib()
    {
        var all = Library.All();
        using (var f = new Form { Text = "פתח ציור מהמאגר", RightToLeft = RightToLeft.Yes, RightToLeftLayout = true,
                ClientSize = new Size(380, 480), StartPosition = FormStartPosition.CenterParent, Font = Font, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false })
        {
            var list = new ListBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 11), IntegralHeight = false };
            // Rows are added in the same order as all, so SelectedIndex can index all directly.
            foreach (Picture p in all) list.Items.Add(p.Category + " · " + p.Name);
            var b = Ui.Button("פתח", true);
            b.Dock = DockStyle.Bottom;
            b.Height = 42;
            b.DialogResult = DialogResult.OK;
            f.Controls.Add(list);
            f.Controls.Add(b);
            f.AcceptButton = b;
            // A double-click closes with OK even when nothing is selected. The SelectedIndex check
            // below covers that case.
            list.DoubleClick += delegate { f.DialogResult = DialogResult.OK; f.Close(); };
            if (f.ShowDialog(this) != DialogResult.OK || list.SelectedIndex < 0) return;
            Picture chosen = all[list.SelectedIndex];
            // Clones the library grid so edits do not alter the loaded Picture.
            grid = (bool[,])chosen.Grid.Clone();
            name.Text = chosen.Name;
            cat.Text = chosen.Category;
            wBox.Value = Math.Max(5, Math.Min(30, W));
            hBox.Value = Math.Max(5, Math.Min(30, H));
            Analyze(false);
        }
    }
}

// בניית קובץ הדפסה לשחור ופתור: עד 4 חידות בדף, עם מסגרות עבות כל 5,
// משבצות שאפשר להשאיר גלויות מראש, ודפי פתרונות של עד 16 ציורים
internal static class NonogramPrint
{
    /// <summary>
    /// Allowed puzzles-per-page counts. Fix maps anything else to 1, so Fix(3) returns 1.
    /// </summary>
    public static readonly int[] PerPageOptions = { 1, 2, 4 };
    const string GivensNote = "משבצת אפורה = שחורה מראש. נקודה = לבנה מראש.";

    public static int Fix(int perPage) { return Array.IndexOf(PerPageOptions, perPage) < 0 ? 1 : perPage; }

    /// <summary>
    /// Givens uses the same -1/0/1 coding as the page's reveal array and is null when nothing is
    /// revealed.
    /// </summary>
    public class Item { public bool[,] Grid; public int[,] Givens; public string Name; }

    public static string Html(List<Item> items, bool withSolutions, string title, int perPage = 1)
    {
        perPage = Fix(perPage);
        const string css =
            ".cap{font-size:12pt;font-weight:700;color:#2A6AAB;text-align:center;height:8mm;line-height:8mm}" +
            ".wrap{display:flex;justify-content:center}" +
            "table.ng{border-collapse:collapse;direction:ltr;table-layout:fixed}" +
            "table.ng td{padding:0;text-align:center;vertical-align:middle;overflow:hidden;color:#17263F}" +
            "table.ng td.k{background:#EEF4FB;font-weight:700}" +
            "table.ng td.k.z{background:#fff}" +
            "table.ng td.kc{vertical-align:bottom}" +
            "table.ng td.kr{text-align:right;padding-right:0.8mm}" +
            "table.ng td.c{border:0.2mm solid #9aa6b8;background:#fff}" +
            "table.ng td.t5{border-top:0.6mm solid #17263F}" +
            "table.ng td.l5{border-left:0.6mm solid #17263F}" +
            "table.ng td.re{border-right:0.6mm solid #17263F}" +
            "table.ng td.be{border-bottom:0.6mm solid #17263F}" +
            "table.ng td.g{background:#8a94a6}" +
            "table.ng td.gw{color:#8a94a6}" +
            ".multi{display:grid;align-items:center;justify-items:center}" +
            ".multi .cap{font-size:10.5pt;height:6mm;line-height:6mm}" +
            ".gnote{text-align:center;font-size:9pt;color:#5B6984;height:6mm;line-height:6mm;margin-top:2mm}" +
            ".sols{display:grid;grid-template-columns:repeat(4,1fr);grid-auto-rows:61mm;align-items:center;justify-items:center}" +
            ".sol{text-align:center}" +
            ".sol .cap{font-size:9pt;height:6mm;line-height:6mm}" +
            "table.sm{border-collapse:collapse;direction:ltr;margin:auto;border:0.4mm solid #17263F}" +
            "table.sm td{padding:0;border:0.1mm solid #c6ceda}" +
            "table.sm td.b{background:#17263F}";
        var b = new System.Text.StringBuilder(Brand.HtmlStart(title + " - PelmeRel מערכות ואוטומציה", css));

        int n = items.Count;
        // One puzzle per page gets a 184×231 mm area. The other layouts split a 186×241 mm area
        // into a grid.
        if (perPage == 1)
        {
            for (int i = 0; i < n; i++)
            {
                var it = items[i];
                int H = it.Grid.GetLength(0), W = it.Grid.GetLength(1);
                b.Append(Brand.PageStart("שחור ופתור", "חידה " + (i + 1) + " מתוך " + n + " · " + W + " על " + H));
                b.Append("<div class='cap'>חידה " + (i + 1) + "</div><div class='wrap'>").Append(Puzzle(it, 184, 231)).Append("</div>");
                // The legend is printed only when at least one cell is actually revealed.
                if (it.Givens != null && Has(it.Givens)) b.Append("<div style='text-align:center;font-size:9pt;color:#5B6984;margin-top:3mm'>" + GivensNote + "</div>");
                b.Append("</div></div>");
            }
        }
        else
        {
            // Four per page gives 2 columns × 2 rows, and two per page gives 1 column × 2 rows.
            // For four, each slot is 93×120.5 mm.
            int cols = perPage == 4 ? 2 : 1;
            int rows = perPage / cols;
            // Ceiling division. For example, 5 puzzles at 4 per page give 2 pages, and the second
            // holds only puzzle 5.
            int pages = (n + perPage - 1) / perPage;
            double avW = 186.0 / cols, avH = 241.0 / rows;
            for (int pg = 0; pg < pages; pg++)
            {
                int from = pg * perPage, to = Math.Min(n, from + perPage);
                bool anyG = false;
                b.Append(Brand.PageStart("שחור ופתור", "דף " + (pg + 1) + " מתוך " + pages + " · " + (to - from == 1 ? "חידה " + (from + 1) : "חידות " + (from + 1) + "–" + to) + " מתוך " + n));
                b.Append("<div class='multi' style='grid-template-columns:repeat(" + cols + "," + Brand.F(avW) + "mm);grid-template-rows:repeat(" + rows + "," + Brand.F(avH) + "mm)'>");
                for (int i = from; i < to; i++)
                {
                    var it = items[i];
                    if (it.Givens != null && Has(it.Givens)) anyG = true;
                    // 6 mm is trimmed from each side, plus another 6 mm of height for the caption.
                    // For example, a 93×120.5 slot leaves 87×108.5 mm for the puzzle.
                    b.Append("<div><div class='cap'>חידה " + (i + 1) + "</div><div class='wrap'>").Append(Puzzle(it, avW - 6, avH - 6 - 6)).Append("</div></div>");
                }
                b.Append("</div>");
                // One legend per page, added if any puzzle on that page has reveals.
                if (anyG) b.Append("<div class='gnote'>" + GivensNote + "</div>");
                b.Append("</div></div>");
            }
        }

        if (withSolutions)
        {
            // Solutions fill a 4-column grid, 16 per page. For example, 20 puzzles need 2 solution
            // pages.
            int perS = 16;
            int spages = (n + perS - 1) / perS;
            for (int pg = 0; pg < spages; pg++)
            {
                b.Append(Brand.PageStart("פתרונות", "שחור ופתור" + (spages > 1 ? " · דף " + (pg + 1) + " מתוך " + spages : "")));
                b.Append("<div class='sols'>");
                for (int i = pg * perS; i < Math.Min(n, pg * perS + perS); i++)
                {
                    bool[,] gg = items[i].Grid;
                    int h = gg.GetLength(0), w = gg.GetLength(1);
                    // Cell size is capped at 7 mm and fits 42×50 mm. For example, a 30×20 grid
                    // gives min(1.4, 2.5) = 1.4 mm.
                    double cs = Math.Min(7.0, Math.Min(42.0 / w, 50.0 / h));
                    b.Append("<div class='sol'><div class='cap'>" + (i + 1) + (items[i].Name != null ? " · " + items[i].Name : "") + "</div><table class='sm'>");
                    for (int r = 0; r < h; r++)
                    {
                        b.Append("<tr>");
                        for (int c = 0; c < w; c++) b.Append("<td" + (gg[r, c] ? " class='b'" : "") + " style='width:" + Brand.F(cs) + "mm;height:" + Brand.F(cs) + "mm'></td>");
                        b.Append("</tr>");
                    }
                    b.Append("</table></div>");
                }
                b.Append("</div>").Append("</div></div>");
            }
        }
        b.Append(Brand.HtmlEnd());
        return b.ToString();
    }

    /// <summary>
    /// True if any cell has a reveal (value 0 or 1), not just a non-null array.
    /// </summary>
    static bool Has(int[,] gv)
    {
        foreach (int v in gv) if (v >= 0) return true;
        return false;
    }

    static string Puzzle(Item it, double avW, double avH)
    {
        bool[,] grid = it.Grid;
        int H = grid.GetLength(0), W = grid.GetLength(1);
        List<int>[] rows, cols;
        NonoEngine.Clues(grid, out rows, out cols);
        // A line with no black cells is printed with the clue 0 rather than left blank.
        var r2 = rows.Select(l => l.Count == 0 ? new List<int> { 0 } : l).ToList();
        var c2 = cols.Select(l => l.Count == 0 ? new List<int> { 0 } : l).ToList();
        // lw is the widest row clue and sets the number of clue columns on the left. lh is the
        // tallest column clue and sets the number of clue rows on top.
        int lw = r2.Max(l => l.Count), lh = c2.Max(l => l.Count);
        // The cell size fits grid plus clues in the area, capped at 14 mm. For example, 184×231
        // with a 15×15 grid, lw 4 and lh 5 gives min(9.68, 11.55) ≈ 9.68 mm.
        double cs = Math.Min(14, Math.Min(avW / (W + lw), avH / (H + lh)));
        string sz = "width:" + Brand.F(cs) + "mm;height:" + Brand.F(cs) + "mm";
        string lfs = "font-size:" + Brand.F(cs * 0.58) + "mm";
        var b = new System.Text.StringBuilder("<table class='ng'>");
        for (int k = 0; k < lh; k++)
        {
            b.Append("<tr>");
            // Blank corner cells above the row clues.
            for (int i = 0; i < lw; i++) b.Append("<td class='k z' style='" + sz + "'></td>");
            for (int c = 0; c < W; c++)
            {
                // Column clues are bottom-aligned. With lh 3 and clue [2,1], sk is 1, so row 0 is
                // blank and rows 1–2 show 2 and 1.
                int sk = lh - c2[c].Count;
                string t = k >= sk ? c2[c][k - sk].ToString() : "";
                // Odd columns get class z, which has a white background, so the clue columns
                // alternate with light blue as stripes.
                b.Append("<td class='k kc" + (c % 2 == 1 ? " z" : "") + "' style='" + sz + ";" + lfs + "'>" + t + "</td>");
            }
            b.Append("</tr>");
        }
        for (int r = 0; r < H; r++)
        {
            b.Append("<tr>");
            for (int i = 0; i < lw; i++)
            {
                // Row clues are right-aligned against the grid by the same skip rule.
                int sk = lw - r2[r].Count;
                string t = i >= sk ? r2[r][i - sk].ToString() : "";
                b.Append("<td class='k kr" + (r % 2 == 1 ? " z" : "") + "' style='" + sz + ";" + lfs + "'>" + t + "</td>");
            }
            for (int c = 0; c < W; c++)
            {
                var cls = new List<string> { "c" };
                string mark = "";
                // Thick top and left borders every fifth row and column, and re/be close the right
                // and bottom edges, draw the 5-cell blocks and the outer frame.
                if (r % 5 == 0) cls.Add("t5");
                if (c % 5 == 0) cls.Add("l5");
                if (c == W - 1) cls.Add("re");
                if (r == H - 1) cls.Add("be");
                // Revealed black cells are shaded gray. Revealed white cells show a gray bullet,
                // matching the legend text.
                if (it.Givens != null && it.Givens[r, c] == 1) cls.Add("g");
                if (it.Givens != null && it.Givens[r, c] == 0) { cls.Add("gw"); mark = "•"; }
                b.Append("<td class='" + string.Join(" ", cls) + "' style='" + sz + ";" + lfs + "'>" + mark + "</td>");
            }
            b.Append("</tr>");
        }
        return b.Append("</table>").ToString();
    }
}
