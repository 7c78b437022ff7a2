// Replacement for SharpDX.Windows (its package is not served here): RenderForm is a real Windows Forms
// window and RenderLoop a real message loop on it.
using System;
using System.Windows.Forms;

namespace SharpDX.Windows
{
    public class RenderForm : Form
    {
        public RenderForm(string text) { Text = text; }

        /// <summary>False gives the window a fixed border.</summary>
        public bool AllowUserResizing
        {
            get => FormBorderStyle == FormBorderStyle.Sizable;
            set { FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; MaximizeBox = value; }
        }
    }

    public static class RenderLoop
    {
        /// <summary>Handles the form's messages and calls render once a turn until the form is closed.</summary>
        public static void Run(Form form, Action render)
        {
            var open = true;
            form.FormClosed += (sender, e) => open = false;
            while (open)
            {
                Application.DoEvents();
                if (open) render();
            }
        }
    }
}
