/*
 * Stores word lists as UTF-8 text files in one folder, each with key: value header lines, a line
 * holding only ---, and the word body after it. Save writes that layout to the path from PathOf,
 * Load parses it back, Names lists the stored names, and Seed writes two sample lists only when
 * the folder holds none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>תפזורת שמורה: קובץ טקסט בתיקייה, עם כותרת, רמה, גודל ורשימת מילים</summary>
class WordList
{
    public string Title = "";
    public string Words = "";
    public int Level = 1;
    public int Size;

    public static string Folder
    {
        get { return Ui.Folder("תפזורות שמורות"); }
    }

    /// <summary>
    /// Any character not allowed in a file name becomes '_' and the result is trimmed, so a title
    /// such as a:b is stored as a_b.txt.
    /// </summary>
    public static string PathOf(string title) =>
        Path.Combine(Folder, new string(title.Select(ch =>
            Path.GetInvalidFileNameChars().Contains(ch) ? '_' : ch).ToArray()).Trim() + ".txt");

    public static List<string> Names()
    {
        try { return Directory.GetFiles(Folder, "*.txt")
                .Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList(); }
        catch { return new List<string>(); }
    }

    public static WordList Load(string name)
    {
        var w = new WordList { Title = name };
        var lines = File.ReadAllLines(Path.Combine(Folder, name + ".txt"), Encoding.UTF8);
        var sb = new StringBuilder();
        bool body = false;
        foreach (var line in lines)
        {
            if (body) { sb.AppendLine(line); continue; }
            // Header keys are read only before the separator; every later line, even one with a
            // colon, belongs to the word body.
            if (line.Trim() == "---") { body = true; continue; }
            int i = line.IndexOf(':');
            if (i < 0) continue;
            string key = line.Substring(0, i).Trim(), val = line.Substring(i + 1).Trim();
            // A header value that does not parse leaves Level or Size at 0, since TryParse writes
            // 0 on failure.
            if (key == "כותרת") w.Title = val;
            else if (key == "רמה") int.TryParse(val, out w.Level);
            else if (key == "גודל") int.TryParse(val, out w.Size);
        }
        w.Words = sb.ToString().TrimEnd();
        return w;
    }

    public void Save(string name)
    {
        File.WriteAllText(PathOf(name),
            $"כותרת: {Title}\r\nרמה: {Level}\r\nגודל: {Size}\r\n---\r\n{Words}\r\n",
            Encoding.UTF8);
    }

    public static void Seed()
    {
        if (Names().Count > 0) return;
        new WordList
        {
            Title = "חנוכה",
            Words = "חנוכה\r\nסביבון\r\nסופגנייה\r\nלביבה\r\nחנוכייה\r\nפך שמן\r\nמכבים\r\nמתתיהו\r\nיהודה\r\nבית המקדש\r\nנס גדול\r\nאור"
        }.Save("חנוכה");
        new WordList
        {
            Title = "פירות",
            Level = 0,
            Words = "תפוח\r\nבננה\r\nענבים\r\nאגס\r\nתות\r\nמנגו\r\nאבטיח\r\nמלון\r\nשזיף\r\nרימון"
        }.Save("פירות");
    }
}
