using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>החלון הקלאסי: סרגל צד מימין, כותרת, המסך הפתוח ושורת מצב.</summary>
internal class MainForm : Form
{
    /// <summary>The side bar: a null key is a game's heading.</summary>
    static readonly (string key, string text)[] SideBar =
    {
        ("home", "⌂  בית"),
        (null, "סודוקו"), ("sudoku-play", "▶  לשחק"), ("sudoku-print", "⎙  להדפיס משחקים"),
        (null, "שחור ופתור"), ("nono-play", "▶  לשחק"), ("nono-print", "⎙  להדפיס משחקים"), ("nono-create", "✎  ליצור ציורים ומאגרים"),
        (null, "תפזורת"), ("words", "⎙  ליצור ולהדפיס")
    };

    readonly Dictionary<string, Page> pages = new Dictionary<string, Page>();
    readonly Dictionary<string, Button> entries = new Dictionary<string, Button>();
    readonly Panel content = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
    readonly Label title, subtitle;
    Page current;

    public MainForm(string key)
    {
        Text = "משחקים להדפסה";
        RightToLeft = RightToLeft.Yes;
        Font = new Font("Segoe UI", 10f);
        Size = new Size(1360, 860);
        MinimumSize = new Size(1100, 720);
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.White;
        KeyPreview = true;

        var bar = new Panel { Dock = DockStyle.Right, Width = 230, BackColor = Brand.Ink };
        int y = 14;
        foreach (var (k, t) in SideBar)
        {
            if (k == null)
            {
                bar.Controls.Add(new Label { Text = t, ForeColor = Brand.Line, Font = new Font("Segoe UI", 11f, FontStyle.Bold), Bounds = new Rectangle(12, y + 10, 206, 26) });
                y += 38;
                continue;
            }
            var b = new Button { Text = t, FlatStyle = FlatStyle.Flat, ForeColor = Color.White, BackColor = Brand.Ink, TextAlign = ContentAlignment.MiddleLeft,
                Bounds = new Rectangle(8, y, 214, 36), Cursor = Cursors.Hand, UseVisualStyleBackColor = false };
            b.FlatAppearance.BorderSize = 0;
            b.FlatAppearance.MouseOverBackColor = Brand.BlueDark;
            b.Click += (s, e) => Go(k);
            entries[k] = b;
            bar.Controls.Add(b);
            y += 38;
        }

        var header = new Panel { Dock = DockStyle.Top, Height = 80, BackColor = Color.White, Padding = new Padding(16, 14, 20, 14) };
        header.Paint += (s, e) => { using (var pen = new Pen(Brand.Line)) e.Graphics.DrawLine(pen, 0, header.Height - 1, header.Width, header.Height - 1); };
        var help = Ui.Button("עזרה (F1)", false);
        help.Dock = DockStyle.Left;
        help.Width = 110;
        help.Click += (s, e) => ShowHelp();
        var logo = new PictureBox { Dock = DockStyle.Left, Width = 140, Image = Brand.Logo, SizeMode = PictureBoxSizeMode.Zoom };
        subtitle = new Label { Dock = DockStyle.Top, Height = 24, ForeColor = Brand.Muted };
        title = new Label { Dock = DockStyle.Top, Height = 30, ForeColor = Brand.Ink, Font = new Font("Segoe UI", 16f, FontStyle.Bold) };
        header.Controls.Add(subtitle);
        header.Controls.Add(title);
        header.Controls.Add(logo);
        header.Controls.Add(help);

        var status = new Label { Dock = DockStyle.Bottom, Height = 30, BackColor = Brand.Blue50, ForeColor = Brand.Ink, Padding = new Padding(12, 0, 12, 0),
            TextAlign = ContentAlignment.MiddleLeft };
        Ui.StatusLine = status;

        Controls.Add(content);
        Controls.Add(header);
        Controls.Add(status);
        Controls.Add(bar);
        Go(key);
    }

    /// <summary>Opens a page by its key; each page is made on its first visit and kept.</summary>
    void Go(string key)
    {
        if (!entries.ContainsKey(key)) key = "home";
        if (!pages.TryGetValue(key, out Page page))
        {
            Cursor = Cursors.WaitCursor;
            page = Create(key);
            page.Dock = DockStyle.Fill;
            content.Controls.Add(page);
            pages[key] = page;
            Cursor = Cursors.Default;
        }
        foreach (var p in pages.Values) p.Visible = p == page;
        foreach (var e in entries) e.Value.BackColor = e.Key == key ? Brand.Blue : Brand.Ink;
        current = page;
        title.Text = page.Title;
        subtitle.Text = page.Subtitle;
        Ui.Status(page.Welcome);
        page.Activated();
    }

    Page Create(string key)
    {
        switch (key)
        {
            case "sudoku-play": return new SudokuPlayPage();
            case "sudoku-print": return new SudokuPrintPage();
            case "nono-play": return new NonoPlayPage();
            case "nono-print": return new NonoPrintPage();
            case "nono-create": return new NonoCreatePage();
            case "words": return new WordSearchPage();
            default: return new HomePage(Go);
        }
    }

    void ShowHelp() { Ui.Say(current.Help); }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.F1) { ShowHelp(); e.Handled = true; }
        else if (e.KeyCode >= Keys.F2 && e.KeyCode <= Keys.F12 && current.Key(e.KeyCode)) e.Handled = true;
        base.OnKeyDown(e);
    }
}
