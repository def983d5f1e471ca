using System.Drawing;
using System.Windows.Forms;

namespace Packing_Tool
{
    public partial class ProgressWindow : Form
    {
        internal ProgressBar ProgressBar_Main = new ProgressBar(); // The progress bar instance

        public ProgressWindow()
        {
            InitializeComponent();
            // Init the progress bar
            ProgressBar_Main.Location = new System.Drawing.Point(13, 50);
            ProgressBar_Main.Name = "ProgressBar_Main";
            ProgressBar_Main.Size = new System.Drawing.Size(352, 24);
            ProgressBar_Main.TabIndex = 1;
            Controls.Add(ProgressBar_Main); // Add the progress bar to the Form Controls
            // Forces the label to paint now, since the dialog may be shown while the UI thread is
            // busy.
            label1.Refresh(); // Refresh the window
        }

        // Methods to call on the MainCode instance.
        public void SetProgressBarParams(int MaxValue)
        {
            ProgressBar_Main.Minimum = 0;
            ProgressBar_Main.Value = 0;
            ProgressBar_Main.Maximum = MaxValue;
            ProgressBar_Main.Step = 1;
        }

        public void SetLabel(string text)
        {
            label1.Text = text;
        }
    }
}
