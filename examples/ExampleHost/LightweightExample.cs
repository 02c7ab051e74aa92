/*
 * Builds one form filled by a LightweightHost, adds a group box and two scroll bars to the host,
 * each with a point in the host, and wires both bars' Scroll events to a handler that prints the
 * scroll type and new value to the console. It then runs the form's message loop until the form
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LightweightControls;

namespace ExampleHost
{
    /// <summary>A group box holding a horizontal and a vertical scroll bar, all windowless, in one host.</summary>
    public static class LightweightExample
    {
        public static void Run()
        {
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "LightweightControls";
            form.ClientSize = new Size(240, 140);
            LightweightHost host = new LightweightHost();
            host.Dock = DockStyle.Fill;
            LightweightGroupBox group = new LightweightGroupBox();
            group.Text = "Scroll bars";
            LWHorizontalScrollbar horizontal = new LWHorizontalScrollbar();
            horizontal.Size = new Size(150, 17);
            LWVerticalScrollbar vertical = new LWVerticalScrollbar();
            host.Add(group, new Point(20, 20));
            host.Add(horizontal, new Point(30, 95));
            host.Add(vertical, new Point(190, 30));
            // Both bars share Print, so a console line shows the scroll type and value but not
            // which bar sent it.
            horizontal.Scroll.AddHandler(Print);
            vertical.Scroll.AddHandler(Print);
            form.Controls.Add(host);
            Application.Run(form);
        }

        static void Print(object sender, ScrollEventArgs e)
        {
            Console.WriteLine(e.Type + " " + e.NewValue);
        }
    }
}
