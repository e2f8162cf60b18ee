// Stand-in for Microsoft.WindowsCE.Forms.InputPanel (.NET Compact Framework): the soft input panel (SIP).
// Here the physical keyboard of the X display is the input, so the panel takes no screen space.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        private bool enabled;

        public InputPanel() { }

        public InputPanel(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public event EventHandler EnabledChanged;

        /// <summary>Shows (true) or hides the panel; EnabledChanged is raised when the value changes.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The screen area the panel covers: none, as no panel is drawn.</summary>
        public Rectangle Bounds { get { return Rectangle.Empty; } }
    }
}
