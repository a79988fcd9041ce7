// Stand-in for the host vision platform's window base and its Controls library: the base form of
// the step's dialogs, the spin box of UI_Array and the link control of the step's editor.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenviNo;

namespace Kintai.VisionCore.TriggerModuleObj
{
    /// <summary>The base of a step's dialogs: a title at the top and the step the window edits.</summary>
    public class UI_Basewin : Form
    {
        protected Label lbl_title = new Label { AutoSize = true, ForeColor = Color.White, Location = new Point(6, 4) };

        public ToolBase ModuleObjBase { get; set; }

        public UI_Basewin()
        {
            Controls.Add(lbl_title);
        }
    }
}

namespace Controls
{
    /// <summary>A spin box whose ValueChanged handlers take the new value.</summary>
    public class CNumericUpDown : UserControl
    {
        readonly NumericUpDown box = new NumericUpDown { Dock = DockStyle.Fill };

        public event Action<double> ValueChanged;

        public CNumericUpDown()
        {
            Controls.Add(box);
            box.ValueChanged += (s, e) => ValueChanged?.Invoke(Value);
        }

        public double Value { get => (double)box.Value; set => box.Value = (decimal)value; }
        public decimal MinValue { get => box.Minimum; set => box.Minimum = value; }
        public decimal MaxValue { get => box.Maximum; set => box.Maximum = value; }
        public decimal Incremeent { get => box.Increment; set => box.Increment = value; }
        public int DecimalPlaces { get => box.DecimalPlaces; set => box.DecimalPlaces = value; }
    }

    /// <summary>
    /// A link to an output of the selected job: the user picks one of its outputs of DataType or types a
    /// name and presses Enter, and LinkSet tells the window; setting Text from code tells nobody.
    /// </summary>
    public class LinkControls : UserControl
    {
        readonly ComboBox box = new ComboBox { Dock = DockStyle.Fill };

        public DataType DataType { get; set; }

        public event EventHandler LinkSet;

        public LinkControls()
        {
            Controls.Add(box);
            box.DropDown += (s, e) =>
            {
                box.Items.Clear();
                box.Items.AddRange(UI_Tool.M_instance.SelectedJob().Outputs.Where(o => o.Value.Type == DataType).Select(o => (object)o.Key).ToArray());
            };
            box.SelectionChangeCommitted += (s, e) => { box.Text = (string)box.SelectedItem; LinkSet?.Invoke(this, e); };
            box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) LinkSet?.Invoke(this, e); };
        }

        public override string Text { get => box.Text; set => box.Text = value; }
    }
}
