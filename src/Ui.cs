using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>כפתורים, שורת המצב, הודעות ותיקיות - משותף לכל המסכים.</summary>
internal static class Ui
{
    /// <summary>The main window's status line; null while there is no main window.</summary>
    public static Label StatusLine;

    public static Button Button(string text, bool primary)
    {
        var b = new Button
        {
            Text = text,
            FlatStyle = FlatStyle.Flat,
            BackColor = primary ? Brand.Blue : Color.White,
            ForeColor = primary ? Color.White : Brand.Blue,
            Font = new Font("Segoe UI", 10.5f, primary ? FontStyle.Bold : FontStyle.Regular),
            Cursor = Cursors.Hand,
            Height = 36,
            UseVisualStyleBackColor = false
        };
        b.FlatAppearance.BorderColor = primary ? Brand.Blue : Brand.Line;
        b.FlatAppearance.MouseOverBackColor = primary ? Brand.BlueDark : Brand.Blue50;
        return b;
    }

    public static void Status(string text)
    {
        if (StatusLine == null) return;
        StatusLine.Text = text;
        // Long jobs run on the window's thread, so the line is painted now.
        StatusLine.Refresh();
    }

    /// <summary>A folder for the program's data under the user's documents, made when missing.</summary>
    public static string Folder(string name)
    {
        string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "משחקים להדפסה", name);
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>The print pages' info line, such as "20 לוחות · 5 דפים ועוד 2 דפי פתרונות".</summary>
    public static string PagesInfo(int count, string one, string many, int pages, int solutionPages)
    {
        string s = (count == 1 ? one : count + " " + many) + " · " + (pages == 1 ? "דף אחד" : pages + " דפים");
        if (solutionPages == 1) s += " ועוד דף פתרונות";
        else if (solutionPages > 1) s += " ועוד " + solutionPages + " דפי פתרונות";
        return s;
    }

    const MessageBoxOptions Rtl = MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign;

    public static void Say(string text)
    {
        MessageBox.Show(text, "משחקים להדפסה", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, Rtl);
    }

    public static bool Ask(string text)
    {
        return MessageBox.Show(text, "משחקים להדפסה", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, Rtl) == DialogResult.Yes;
    }

    /// <summary>Opens a file or folder with the system's handler; a failure is ignored.</summary>
    public static void Open(string path)
    {
        try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); } catch { }
    }
}
