/*
 * Dialog that turns a bitmap into a boolean nonogram grid. The width, threshold and invert
 * controls each call Rebuild. Rebuild regenerates the grid with Library.FromImage, recomputes how
 * many cells would have to be revealed up front for the puzzle to have one solution, and repaints
 * the preview. Clicking the preview toggles single cells. OK wraps the current grid in a Picture
 * and stores it in Result.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// המרת תמונה לחידה.
internal class ImportForm : Form {
    Bitmap src;
    /// <summary>
    /// Replaced from scratch by every Rebuild, so cells toggled by hand are lost when the width,
    /// threshold or invert setting changes.
    /// </summary>
    bool[,] grid;
    NumericUpDown width;
    TrackBar thr;
    CheckBox inv;
    TextBox name;
    TextBox cat;
    PictureBox orig;
    Panel preview;
    Label info;
    /// <summary>
    /// Stays null unless OK is pressed with a non-blank name.
    /// </summary>
    public Picture Result;

    public ImportForm(Bitmap bmp, string defName, string defCat) {
        src = bmp;
        Text = "ייבוא תמונה לספריית הציורים";
        RightToLeft = RightToLeft.Yes; RightToLeftLayout = true;
        Font = new Font("Segoe UI", 10.5f);
        FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = MinimizeBox = false;
        ClientSize = new Size(900, 600);
        StartPosition = FormStartPosition.CenterParent;
        BackColor = Color.White;

        orig = new PictureBox { Location = new Point(20, 40), Size = new Size(260, 260), SizeMode = PictureBoxSizeMode.Zoom, Image = src, BorderStyle = BorderStyle.FixedSingle };
        // Left-to-right layout inside the preview keeps pixel x aligned with grid columns, even
        // though the form itself is mirrored.
        preview = new DoubleBufferedPanel { Location = new Point(300, 40), Size = new Size(380, 540), BackColor = Color.White, RightToLeft = RightToLeft.No };
        preview.Paint += PaintPreview;
        preview.MouseDown += ClickPreview;
        Controls.Add(new Label { Text = "התמונה המקורית", Location = new Point(20, 12), AutoSize = true });
        Controls.Add(new Label { Text = "כך זה ייראה במשבצות (לחיצה הופכת משבצת)", Location = new Point(300, 12), AutoSize = true });
        Controls.Add(orig); Controls.Add(preview);

        int X = 700, Y = 40, W = 180;
        Controls.Add(new Label { Text = "רוחב במשבצות:", Location = new Point(X, Y), AutoSize = true }); Y += 24;
        // The range 5–30 bounds the number of grid columns passed to FromImage.
        width = new NumericUpDown { Minimum = 5, Maximum = 30, Value = 15, Location = new Point(X, Y), Width = W };
        Controls.Add(width); Y += 36;

        Controls.Add(new Label { Text = "כמה כהה נחשב שחור:", Location = new Point(X, Y), AutoSize = true }); Y += 24;
        // The starting position comes from Library.AutoThreshold on the source image. The
        // ValueChanged handler is attached later, so this initial value does not trigger a
        // rebuild.
        thr = new TrackBar { Minimum = 10, Maximum = 245, Value = Library.AutoThreshold(src), TickFrequency = 20, Location = new Point(X, Y), Width = W, RightToLeft = RightToLeft.No };
        Controls.Add(thr); Y += 50;

        inv = new CheckBox { Text = "הפוך שחור ולבן", Location = new Point(X, Y), AutoSize = true };
        Controls.Add(inv); Y += 36;

        Controls.Add(new Label { Text = "שם הציור:", Location = new Point(X, Y), AutoSize = true }); Y += 24;
        name = new TextBox { Text = defName, Location = new Point(X, Y), Width = W };
        Controls.Add(name); Y += 36;

        Controls.Add(new Label { Text = "קטגוריה:", Location = new Point(X, Y), AutoSize = true }); Y += 24;
        cat = new TextBox { Text = defCat, Location = new Point(X, Y), Width = W };
        Controls.Add(cat); Y += 40;

        info = new Label { Location = new Point(X, Y), Size = new Size(W, 110), ForeColor = Color.DarkBlue };
        Controls.Add(info); Y += 116;

        var ok = new Button { Text = "אישור — לעריכה ושמירה", Location = new Point(X, Y), Size = new Size(W, 36), BackColor = Color.FromArgb(220, 245, 220), FlatStyle = FlatStyle.Flat };
        Controls.Add(ok); Y += 44;
        var cancel = new Button { Text = "ביטול", Location = new Point(X, Y), Size = new Size(W, 36), FlatStyle = FlatStyle.Flat, DialogResult = DialogResult.Cancel };
        Controls.Add(cancel);

        Controls.Add(new Label { Text = "הכי טוב: ציור פשוט עם קווים ברורים,\nצללית או לוגו. תמונה מצולמת יוצאת\nפחות ברורה. אפשר לתקן בלחיצות.", Location = new Point(20, 320), Size = new Size(270, 80), ForeColor = Color.DimGray });

        CancelButton = cancel;
        ok.Click += (s, e) => {
            if (string.IsNullOrWhiteSpace(name.Text)) { MessageBox.Show("צריך לתת שם לציור."); return; }
            // '|' becomes a space because Picture.ToText writes "name|category" and ParseLines
            // splits on '|'. A blank category falls back to the same default that ParseLines uses.
            Result = new Picture { Name = name.Text.Trim().Replace("|", " "), Category = string.IsNullOrWhiteSpace(cat.Text) ? "שלי" : cat.Text.Trim().Replace("|", " "), Grid = grid };
            // The grid array is handed over by reference, so Result shares it with this form.
            DialogResult = DialogResult.OK; Close();
        };
        width.ValueChanged += (s, e) => Rebuild();
        thr.ValueChanged += (s, e) => Rebuild();
        inv.CheckedChanged += (s, e) => Rebuild();
        // All handlers are wired after the initial values are set, so this single call builds the
        // first grid before the form can paint the preview.
        Rebuild();
    }

    void Rebuild() {
        grid = Library.FromImage(src, (int)width.Value, thr.Value, inv.Checked, 30);
        UpdateInfo();
        preview.Invalidate();
    }

    void UpdateInfo() {
        int g;
        // The count is the number of cells Givens had to reveal before line logic resolved
        // everything. This runs on every toggle, so each click pays for repeated full solves.
        NonoEngine.Givens(grid, out g);
        info.Text = $"גודל: {grid.GetLength(1)} על {grid.GetLength(0)}.\n" +
                    (g == 0 ? "יש פתרון אחד, נפתר בהיגיון בלי עזרה." : $"כדי שיהיה פתרון אחד, {g} משבצות יהיו גלויות מראש.");
    }

    /// <summary>
    /// Largest square cell that fits both grid dimensions, with at least 4 pixels. For example, the
    /// 380×540 preview and a 15-wide, 20-tall grid give min(376/15, 536/20) = min(25, 26) = 25.
    /// </summary>
    int Cell { get { return Math.Max(4, Math.Min((preview.Width - 4) / grid.GetLength(1), (preview.Height - 4) / grid.GetLength(0))); } }

    void PaintPreview(object s, PaintEventArgs e) {
        int cs = Cell, h = grid.GetLength(0), w = grid.GetLength(1);
        for (int r = 0; r < h; r++)
            for (int c = 0; c < w; c++) {
                var rc = new Rectangle(c * cs, r * cs, cs, cs);
                if (grid[r, c]) e.Graphics.FillRectangle(Brushes.Black, rc);
                e.Graphics.DrawRectangle(Pens.Silver, rc);
            }
    }

    void ClickPreview(object s, MouseEventArgs e) {
        int cs = Cell, c = e.X / cs, r = e.Y / cs;
        // Clicks in the empty area beyond the last row or column are ignored.
        if (r >= grid.GetLength(0) || c >= grid.GetLength(1)) return;
        grid[r, c] = !grid[r, c];
        UpdateInfo(); preview.Invalidate();
    }
}
