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

    public static void Call(object o, string method, params object[] args) { o.GetType().GetMethod(method, Any).Invoke(o, args); }

    /// <summary>A left click on a Board cell, by Board's own mouse handling.</summary>
    public static void Click(Board b, int r, int c)
    {
        int cell = Get<int>(b, "cell");
        var e = new MouseEventArgs(MouseButtons.Left, 1, Get<int>(b, "left") + c * cell + cell / 2, Get<int>(b, "top") + r * cell + cell / 2, 0);
        Call(b, "OnMouseDown", e);
        Call(b, "OnMouseUp", e);
    }

    /// <summary>The status line the pages write to.</summary>
    public static Label Status() { return Ui.StatusLine = new Label(); }
}
