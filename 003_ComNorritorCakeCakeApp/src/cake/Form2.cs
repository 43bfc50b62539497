using System;
using System.Windows.Forms;

namespace cake
{
    public partial class Form2
    {
        public Form2() : base()
        {
            // Load fires only when the form is first shown, after InitializeComponent.
            Load += Form2_Load;
            // This call is required by the designer.
            InitializeComponent();
        }

        private void Form2_Load(object sender, EventArgs e)
        {
        }
    }
}
