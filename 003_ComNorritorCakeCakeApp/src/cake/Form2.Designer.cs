using Microsoft.VisualBasic.CompilerServices;
namespace cake
{
    [DesignerGenerated()]
    public partial class Form2 : System.Windows.Forms.Form
    {

        // Form overrrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            GroupBox1 = new System.Windows.Forms.GroupBox();
            CheckBox10 = new System.Windows.Forms.CheckBox();
            CheckBox9 = new System.Windows.Forms.CheckBox();
            CheckBox8 = new System.Windows.Forms.CheckBox();
            CheckBox7 = new System.Windows.Forms.CheckBox();
            CheckBox6 = new System.Windows.Forms.CheckBox();
            CheckBox5 = new System.Windows.Forms.CheckBox();
            CheckBox4 = new System.Windows.Forms.CheckBox();
            CheckBox3 = new System.Windows.Forms.CheckBox();
            CheckBox2 = new System.Windows.Forms.CheckBox();
            CheckBox1 = new System.Windows.Forms.CheckBox();
            Label1 = new System.Windows.Forms.Label();
            TextBox1 = new System.Windows.Forms.TextBox();
            GroupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // GroupBox1
            // 
            GroupBox1.Controls.Add(CheckBox10);
            GroupBox1.Controls.Add(CheckBox9);
            GroupBox1.Controls.Add(CheckBox8);
            GroupBox1.Controls.Add(CheckBox7);
            GroupBox1.Controls.Add(CheckBox6);
            GroupBox1.Controls.Add(CheckBox5);
            GroupBox1.Controls.Add(CheckBox4);
            GroupBox1.Controls.Add(CheckBox3);
            GroupBox1.Controls.Add(CheckBox2);
            GroupBox1.Controls.Add(CheckBox1);
            GroupBox1.Location = new System.Drawing.Point(34, 51);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new System.Drawing.Size(307, 252);
            GroupBox1.TabIndex = 0;
            GroupBox1.TabStop = false;
            GroupBox1.Text = "Cake";
            // 
            // CheckBox10
            // 
            CheckBox10.AutoSize = true;
            CheckBox10.Location = new System.Drawing.Point(166, 204);
            CheckBox10.Name = "CheckBox10";
            CheckBox10.Size = new System.Drawing.Size(73, 17);
            CheckBox10.TabIndex = 9;
            CheckBox10.Text = "เค้กโอริโอ้";
            CheckBox10.UseVisualStyleBackColor = true;
            // 
            // CheckBox9
            // 
            CheckBox9.AutoSize = true;
            CheckBox9.Location = new System.Drawing.Point(166, 162);
            CheckBox9.Name = "CheckBox9";
            CheckBox9.Size = new System.Drawing.Size(117, 17);
            CheckBox9.TabIndex = 8;
            CheckBox9.Text = "เค้กไวท์ช็อกโกแลต";
            CheckBox9.UseVisualStyleBackColor = true;
            // 
            // CheckBox8
            // 
            CheckBox8.AutoSize = true;
            CheckBox8.Location = new System.Drawing.Point(166, 123);
            CheckBox8.Name = "CheckBox8";
            CheckBox8.Size = new System.Drawing.Size(77, 17);
            CheckBox8.TabIndex = 7;
            CheckBox8.Text = "เค้กใบเตย";
            CheckBox8.UseVisualStyleBackColor = true;
            // 
            // CheckBox7
            // 
            CheckBox7.AutoSize = true;
            CheckBox7.Location = new System.Drawing.Point(166, 84);
            CheckBox7.Name = "CheckBox7";
            CheckBox7.Size = new System.Drawing.Size(88, 17);
            CheckBox7.TabIndex = 6;
            CheckBox7.Text = "เค้กบลูเบอร์รี่";
            CheckBox7.UseVisualStyleBackColor = true;
            // 
            // CheckBox6
            // 
            CheckBox6.AutoSize = true;
            CheckBox6.Location = new System.Drawing.Point(166, 44);
            CheckBox6.Name = "CheckBox6";
            CheckBox6.Size = new System.Drawing.Size(81, 17);
            CheckBox6.TabIndex = 5;
            CheckBox6.Text = "เค้กชาเขียว";
            CheckBox6.UseVisualStyleBackColor = true;
            // 
            // CheckBox5
            // 
            CheckBox5.AutoSize = true;
            CheckBox5.Location = new System.Drawing.Point(12, 204);
            CheckBox5.Name = "CheckBox5";
            CheckBox5.Size = new System.Drawing.Size(58, 17);
            CheckBox5.TabIndex = 4;
            CheckBox5.Text = "เค้กส้ม";
            CheckBox5.UseVisualStyleBackColor = true;
            // 
            // CheckBox4
            // 
            CheckBox4.AutoSize = true;
            CheckBox4.Location = new System.Drawing.Point(12, 162);
            CheckBox4.Name = "CheckBox4";
            CheckBox4.Size = new System.Drawing.Size(94, 17);
            CheckBox4.TabIndex = 3;
            CheckBox4.Text = "เค้กสตอเบอร์รี่";
            CheckBox4.UseVisualStyleBackColor = true;
            // 
            // CheckBox3
            // 
            CheckBox3.AutoSize = true;
            CheckBox3.Location = new System.Drawing.Point(12, 123);
            CheckBox3.Name = "CheckBox3";
            CheckBox3.Size = new System.Drawing.Size(98, 17);
            CheckBox3.TabIndex = 2;
            CheckBox3.Text = "เค้กช็อกโกแลต";
            CheckBox3.UseVisualStyleBackColor = true;
            // 
            // CheckBox2
            // 
            CheckBox2.AutoSize = true;
            CheckBox2.Location = new System.Drawing.Point(12, 84);
            CheckBox2.Name = "CheckBox2";
            CheckBox2.Size = new System.Drawing.Size(73, 17);
            CheckBox2.TabIndex = 1;
            CheckBox2.Text = "เค้กนมสด";
            CheckBox2.UseVisualStyleBackColor = true;
            // 
            // CheckBox1
            // 
            CheckBox1.AutoSize = true;
            CheckBox1.Location = new System.Drawing.Point(12, 44);
            CheckBox1.Name = "CheckBox1";
            CheckBox1.Size = new System.Drawing.Size(76, 17);
            CheckBox1.TabIndex = 0;
            CheckBox1.Text = "เค้กวนิลลา";
            CheckBox1.UseVisualStyleBackColor = true;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Location = new System.Drawing.Point(43, 335);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(30, 13);
            Label1.TabIndex = 1;
            Label1.Text = "ราคา";
            // 
            // TextBox1
            // 
            TextBox1.Location = new System.Drawing.Point(79, 335);
            TextBox1.Name = "TextBox1";
            TextBox1.Size = new System.Drawing.Size(100, 20);
            TextBox1.TabIndex = 2;
            TextBox1.TabStop = false;
            // 
            // Form2
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(758, 591);
            Controls.Add(TextBox1);
            Controls.Add(Label1);
            Controls.Add(GroupBox1);
            Name = "Form2";
            Text = " ";
            GroupBox1.ResumeLayout(false);
            GroupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        internal virtual System.Windows.Forms.GroupBox GroupBox1 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox10 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox9 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox8 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox7 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox6 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox5 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox4 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox3 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox2 { get; set; }
        internal virtual System.Windows.Forms.CheckBox CheckBox1 { get; set; }
        internal virtual System.Windows.Forms.Label Label1 { get; set; }
        internal virtual System.Windows.Forms.TextBox TextBox1 { get; set; }
    }
}
