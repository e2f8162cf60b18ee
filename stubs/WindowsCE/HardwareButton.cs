// Stand-in for Microsoft.WindowsCE.Forms.HardwareButton and HardwareKeys (.NET Compact Framework).
// The device's application keys do not exist here; the button keeps which key is assigned to which control.
using System.ComponentModel;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public enum HardwareKeys
    {
        None = 0,
        ApplicationKey1 = 0xC1,
        ApplicationKey2 = 0xC2,
        ApplicationKey3 = 0xC3,
        ApplicationKey4 = 0xC4,
        ApplicationKey5 = 0xC5,
        ApplicationKey6 = 0xC6
    }

    public class HardwareButton : Component
    {
        public HardwareKeys HardwareKey { get; set; }

        public Control AssociatedControl { get; set; }
    }
}
