using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Main writes to the console, opens dialogs and reads files of the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalmeVo.Tests
{
    /// <summary>
    /// Runs a call while a Windows Forms timer closes every form that it opens, and gives back
    /// the text each form showed.
    /// </summary>
    static class Dialogs
    {
        public static List<string> Close(Action call)
        {
            var shown = new List<string>();
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Mono's message box draws its text instead of holding it in a control.
                        var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        shown.Add(form.GetType().Name + ": " + form.Text + " " + message?.GetValue(form) + string.Join(" ", Texts(form)));
                        form.Close();
                    }
                };
                timer.Start();
                call();
            }
            return shown;
        }

        static IEnumerable<string> Texts(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child.Text;
                foreach (string text in Texts(child))
                    yield return text;
            }
        }
    }
}
