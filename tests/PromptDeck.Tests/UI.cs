/*
 * Helpers that open a MainForm, pump its message loop, and reach its private fields, nested
 * controls, key handling and label clicks by reflection, so tests act on the form as a user would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Opens a real MainForm and drives it through its own controls and ProcessCmdKey.
static class UI
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    public static MainForm Open(bool demo = false)
    {
        // DemoMode is set before Show so that the form's showing logic sees it.
        var f = new MainForm { DemoMode = demo };
        f.Show();
        // One pump lets the load and show handlers run before the test looks at the form.
        Application.DoEvents();
        return f;
    }

    // Pumps the message loop until cond holds, for at most ms milliseconds.
    public static bool PumpUntil(Func<bool> cond, int ms = 2000)
    {
        DateTime until = DateTime.Now.AddMilliseconds(ms);
        while (!cond() && DateTime.Now < until) Application.DoEvents();
        // The condition is checked once more after the loop so that a value reached just at the
        // deadline still counts.
        return cond();
    }

    public static T Get<T>(object o, string field)
    {
        // The field type must match T exactly, since unboxing a float as another type throws.
        return (T)o.GetType().GetField(field, Private).GetValue(o);
    }

    public static T Find<T>(Control root, string text) where T : Control
    {
        // Depth-first, parent before children; the first control whose Text contains the text
        // wins, so a partial match can pick an earlier control.
        return All(root).OfType<T>().First(c => c.Text.Contains(text));
    }

    static IEnumerable<Control> All(Control c)
    {
        foreach (Control k in c.Controls) { yield return k; foreach (Control d in All(k)) yield return d; }
    }

    public static bool Key(MainForm f, Keys k)
    {
        // An empty Message is enough because only the key is passed on; the bool says whether the
        // form handled it.
        return (bool)typeof(MainForm).GetMethod("ProcessCmdKey", Private).Invoke(f, new object[] { new Message(), k });
    }

    public static void Click(Label l)
    {
        // Label has no PerformClick, so the protected OnClick is invoked to raise Click.
        typeof(Control).GetMethod("OnClick", Private).Invoke(l, new object[] { EventArgs.Empty });
    }

    public static string Title(MainForm f) { return Get<Label>(f, "lblPageTitle").Text; }
}
