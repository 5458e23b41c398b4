using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The pages are WinForms controls: one test at a time, on one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Reaches a page's fields and handlers, as its buttons and mouse do.</summary>
static class H
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, Any).GetValue(o); }

    public static void Set(object o, string field, object value) { o.GetType().GetField(field, Any).SetValue(o, value); }

    public static void Call(object o, string method, params object[] args) { o.GetType().GetMethod(method, Any).Invoke(o, args); }

    /// <summary>A click on the button with this text anywhere in c, by its own Click handling.</summary>
    public static void Press(Control c, string text) { Call(All(c).OfType<Button>().Single(b => b.Text == text), "OnClick", EventArgs.Empty); }

    static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k))); }

    /// <summary>A left click on a Board cell, by Board's own mouse handling.</summary>
    public static void Click(Board b, int r, int c)
    {
        int cell = Get<int>(b, "cell");
        var e = new MouseEventArgs(MouseButtons.Left, 1, Get<int>(b, "left") + c * cell + cell / 2, Get<int>(b, "top") + r * cell + cell / 2, 0);
        Call(b, "OnMouseDown", e);
        Call(b, "OnMouseUp", e);
    }

    /// <summary>Acts on the next modal dialog once it is open, as a user would.</summary>
    public static Timer Answer(Action<Form> act)
    {
        var t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal);
            if (f != null) { t.Stop(); act(f); }
        };
        t.Start();
        return t;
    }

    /// <summary>The status line the pages write to.</summary>
    public static Label Status() { return Ui.StatusLine = new Label(); }
}
