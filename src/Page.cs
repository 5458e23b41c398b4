using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>בסיס לכל מסך: כותרת, הסבר, עזרה ועמודת הגדרות מימין.</summary>
internal class Page : Panel
{
    public string Title { get; set; }
    public string Subtitle { get; set; }
    /// <summary>Shown on the status line when the page opens.</summary>
    public string Welcome { get; set; }
    public string Help { get; set; }

    public Page()
    {
        RightToLeft = RightToLeft.Yes;
        BackColor = Color.White;
        Font = new Font("Segoe UI", 10f);
    }

    /// <summary>Runs each time the page is shown.</summary>
    public virtual void Activated() { }

    /// <summary>An F-key pressed while the page is shown; true when the page used it.</summary>
    public virtual bool Key(Keys k) { return false; }

    /// <summary>The play pages' keys: F2 new board, F3 hint, F4 check, F5 solution.</summary>
    protected static bool PlayKey(Keys k, Action newGame, Action hint, Action check, Action solution)
    {
        switch (k)
        {
            case Keys.F2: newGame(); return true;
            case Keys.F3: hint(); return true;
            case Keys.F4: check(); return true;
            case Keys.F5: solution(); return true;
        }
        return false;
    }

    /// <summary>
    /// The settings column on the right, main filling the rest, and note above main. Controls
    /// added last dock first, so the column takes the whole height.
    /// </summary>
    public new Side Layout(Control main, string note)
    {
        var column = new Panel { Dock = DockStyle.Right, Width = 290, AutoScroll = true, BackColor = Brand.Blue50, Padding = new Padding(14, 6, 14, 14) };
        var top = new Label { Dock = DockStyle.Top, Height = 48, Text = note, ForeColor = Brand.Muted, Padding = new Padding(16, 6, 16, 0),
            TextAlign = ContentAlignment.MiddleLeft };
        main.Dock = DockStyle.Fill;
        Controls.Add(main);
        Controls.Add(top);
        Controls.Add(column);
        return new Side(column);
    }
}
