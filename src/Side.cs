using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// The settings column that Page.Layout returns. Each member adds its control below the previous
/// one and returns it.
/// </summary>
internal class Side
{
    const int X = 14, W = 244;
    readonly Panel panel;
    readonly ToolTip tips = new ToolTip();
    int y = 4;

    public Side(Panel panel) { this.panel = panel; }

    T Add<T>(T c, int height, int gap = 6) where T : Control
    {
        c.SetBounds(X, y, W, height);
        panel.Controls.Add(c);
        y += height + gap;
        return c;
    }

    // The caption above a field.
    void Caption(string text) { Add(new Label { Text = text, ForeColor = Brand.Ink, TextAlign = ContentAlignment.BottomLeft }, 22, 2); }

    public Label Head(string text)
    {
        y += 10;
        return Add(new Label { Text = text, ForeColor = Brand.Blue, Font = new Font("Segoe UI", 12f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft }, 28, 4);
    }

    public ComboBox Combo(string label, string[] items)
    {
        Caption(label);
        var c = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        c.Items.AddRange(items);
        return Add(c, 28);
    }

    public ComboBox EditCombo(string label)
    {
        Caption(label);
        return Add(new ComboBox { DropDownStyle = ComboBoxStyle.DropDown }, 28);
    }

    public Button Btn(string text, Action click, bool main = false, string tip = null)
    {
        var b = Ui.Button(text, primary: main);
        b.Click += (s, e) => click();
        if (tip != null) tips.SetToolTip(b, tip);
        return Add(b, 36);
    }

    /// <summary>Two buttons side by side, the first on the right.</summary>
    public void Pair(string a, Action aClick, string b, Action bClick)
    {
        int w = (W - 6) / 2;
        foreach (var (text, click, x) in new[] { (a, aClick, X + W - w), (b, bClick, X) })
        {
            var btn = Ui.Button(text, primary: false);
            btn.Click += (s, e) => click();
            btn.SetBounds(x, y, w, 44);
            panel.Controls.Add(btn);
        }
        y += 50;
    }

    public Label Info(int height) { return Add(new Label { ForeColor = Brand.Ink }, height); }

    /// <summary>A grey note; a height of 0 fits the text.</summary>
    public Label Note(string text, int height = 0)
    {
        if (height == 0) height = TextRenderer.MeasureText(text, panel.Font, new Size(W, 0), TextFormatFlags.WordBreak).Height + 6;
        return Add(new Label { Text = text, ForeColor = Brand.Muted }, height);
    }

    public NumericUpDown Num(string label, int min, int max, int value)
    {
        Caption(label);
        // Numbers read left to right.
        return Add(new NumericUpDown { Minimum = min, Maximum = max, Value = value, RightToLeft = RightToLeft.No }, 28);
    }

    public CheckBox Check(string text, bool on) { return Add(new CheckBox { Text = text, Checked = on, ForeColor = Brand.Ink }, 26); }

    public TextBox Text(string label, string value)
    {
        Caption(label);
        return Add(new TextBox { Text = value }, 28);
    }

    public ListBox List(int height) { return Add(new ListBox { IntegralHeight = false }, height); }

    /// <summary>How many games a page: option 1 shows one, any other n shows "n many".</summary>
    public ComboBox PerPage(string one, string many, int[] options, int selected)
    {
        var c = Combo("כמה משחקים בעמוד:", options.Select(n => n == 1 ? one : n + " " + many).ToArray());
        c.Tag = options;
        c.SelectedIndex = Math.Max(0, Array.IndexOf(options, selected));
        return c;
    }

    public static int PerPageValue(ComboBox c) { return ((int[])c.Tag)[Math.Max(0, c.SelectedIndex)]; }
}
