using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

/// <summary>לשחק בשחור ופתור - צורה אקראית או ציור מהמאגר.</summary>
internal class NonoPlayPage : Page
{
    readonly ComboBox source, size, picture;
    readonly Board board = new Board { Dock = DockStyle.Fill };
    List<Picture> lib, pics = new List<Picture>();
    bool[,] sol;
    List<int>[] rows, cols;
    /// <summary>user is what Board edits: 0 empty, 1 filled, 2 crossed. given is -1 where open.</summary>
    int[,] user, given;
    int h, w;
    bool done;

    public NonoPlayPage()
    {
        Title = "שחור ופתור · לשחק";
        Subtitle = "משחירים משבצות לפי המספרים, ומתגלה ציור";
        Welcome = "בוחרים צורה אקראית או ציור מהמאגר, ולוחצים \"לוח חדש\". לחיצה שמאלית משחירה, ימנית מסמנת איקס.";
        Help = "איך משחקים שחור ופתור:\n" +
               "המספרים ליד כל שורה ומעל כל עמודה הם אורכי הרצפים של משבצות שחורות בה, לפי הסדר. בין שני רצפים יש לפחות משבצת לבנה אחת.\n\n" +
               "לחיצה שמאלית — משחירה משבצת. לחיצה ימנית — איקס, משבצת שבטוח לבנה. אפשר לגרור על כמה משבצות. לחיצה נוספת מוחקת.\n" +
               "משבצות כחולות (שחור או נקודה) גלויות מראש.\n\n" +
               "F2 לוח חדש · F3 רמז · F4 בדוק אותי · F5 הצג פתרון.";

        var side = Layout(board, "המספרים הם אורכי הרצפים השחורים בכל שורה ועמודה. לחיצה שמאלית — שחור, ימנית — איקס, אפשר לגרור.");
        side.Head("משחק חדש");
        source = side.Combo("מאגר:", Array.Empty<string>());
        size = side.Combo("גודל (לצורות אקראיות):", NonoUi.Levels); size.SelectedIndex = 1;
        picture = side.Combo("ציור (במאגר ציורים):", Array.Empty<string>());
        side.Btn("לוח חדש", NewGame, true, "F2");

        side.Head("עזרה במשחק");
        side.Btn("רמז — משבצת אחת נכונה", Hint, false, "F3");
        side.Btn("בדוק אותי — מה שגוי באדום", Check, false, "F4");
        side.Btn("הצג פתרון", ShowSolution, false, "F5");

        side.Head("מקרא");
        side.Note("שחור — מה שהשחרת.  איקס — לבנה.\nכחול — גלוי מראש.  אדום — טעות.");

        source.SelectedIndexChanged += (s, e) => FillPictures();
        board.Changed += OnChanged;
        lib = Library.All();
        NonoUi.FillSources(source, lib);
        NewGame();
    }

    /// <summary>
    /// The library is reloaded whenever the screen is shown, so pictures saved elsewhere appear.
    /// </summary>
    public override void Activated() { lib = Library.All(); NonoUi.FillSources(source, lib); board.Focus(); }

    public override bool Key(Keys k) { return PlayKey(k, NewGame, Hint, Check, ShowSolution); }

    void FillPictures()
    {
        string cat = NonoUi.CatOf(source.SelectedItem as string);
        size.Enabled = cat == null;
        picture.Enabled = cat != null;
        pics = cat == null ? new List<Picture>() : Library.Filter(lib, cat, 0);
        picture.Items.Clear();
        foreach (var p in pics) picture.Items.Add(p.Label);
        if (pics.Count > 0) picture.SelectedIndex = 0;
    }

    void NewGame()
    {
        Cursor = Cursors.WaitCursor;
        Picture p = picture.Enabled && picture.SelectedIndex >= 0 ? pics[picture.SelectedIndex] : null;
        sol = p != null ? p.Grid : NonoEngine.Generate(NonoEngine.Sizes[size.SelectedIndex]);
        h = sol.GetLength(0); w = sol.GetLength(1);
        NonoEngine.Clues(sol, out rows, out cols);
        user = new int[h, w];
        int n = 0;
        if (p != null) given = NonoEngine.Givens(sol, out n);
        else
        {
            given = new int[h, w];
            for (int r = 0; r < h; r++) for (int c = 0; c < w; c++) given[r, c] = -1;
        }
        // A given cell shows as Board draws it: 1 filled, 0 a dot.
        for (int r = 0; r < h; r++) for (int c = 0; c < w; c++) if (given[r, c] >= 0) user[r, c] = given[r, c] == 1 ? 1 : 2;
        done = false;
        Redraw(null);
        Cursor = Cursors.Default;
        Ui.Status((p != null ? "\"" + p.Name + "\", " : "צורה אקראית, ") + w + " על " + h +
                  (n > 0 ? ", " + n + " משבצות גלויות מראש" : "") + ". בהצלחה!");
    }

    void Redraw(bool[,] bad) { board.Set(h, w, rows, cols, user, bad, given); }

    // A cell is right when it is filled where the picture is black, and not filled where it is white.
    bool Correct(int r, int c) { return (user[r, c] == 1) == sol[r, c]; }

    void OnChanged()
    {
        if (done) return;
        for (int r = 0; r < h; r++) for (int c = 0; c < w; c++) if (!Correct(r, c)) return;
        done = true;
        Ui.Status("כל הכבוד! פתרת את הציור 🎉");
    }

    void Hint()
    {
        // Empty cells and wrong ones: filled where white, or crossed where black.
        var cand = new List<(int r, int c)>();
        for (int r = 0; r < h; r++)
            for (int c = 0; c < w; c++)
                if (given[r, c] < 0 && (user[r, c] == 0 || !Correct(r, c))) cand.Add((r, c));
        if (cand.Count == 0) { Ui.Status("אין מה לגלות: כל המשבצות כבר נכונות."); return; }
        var (hr, hc) = cand[new Random().Next(cand.Count)];
        given[hr, hc] = sol[hr, hc] ? 1 : 0;
        user[hr, hc] = sol[hr, hc] ? 1 : 2;
        Redraw(null);
        Ui.Status(string.Format("רמז בכחול: שורה {0}, עמודה {1} — {2}.", hr + 1, hc + 1, sol[hr, hc] ? "שחורה" : "לבנה"));
        OnChanged();
    }

    void Check()
    {
        var bad = new bool[h, w];
        int wrong = 0, left = 0;
        for (int r = 0; r < h; r++)
            for (int c = 0; c < w; c++)
            {
                if (user[r, c] != 0 && !Correct(r, c)) { bad[r, c] = true; wrong++; }
                else if (user[r, c] == 0 && sol[r, c]) left++;
            }
        Redraw(bad);
        Ui.Status(wrong == 0 && left == 0 ? "כל הכבוד! הפתרון נכון 🎉" :
                  wrong == 0 ? string.Format("אין טעויות עד עכשיו. נשארו {0} משבצות שחורות.", left) :
                  string.Format("טעויות: {0} (מסומנות באדום).", wrong));
    }

    void ShowSolution()
    {
        for (int r = 0; r < h; r++) for (int c = 0; c < w; c++) user[r, c] = sol[r, c] ? 1 : 2;
        done = true;
        Redraw(null);
        Ui.Status("זה הפתרון.");
    }
}
