/*
 * Modal dialog that collects a pressure, a temperature, a chamber type and two apply choices for
 * the Ack calculation. OnOk parses both text boxes and, only when both succeed, copies every
 * choice into the public fields and closes with OK. Cancel closes without touching them, so the
 * fields hold user input only after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace FluxRevision
{
	/// <summary>
	/// Form that asks the Ack
	/// </summary>
	public class AckForm : System.Windows.Forms.Form
	{
		public double temp;
		public double pres;
		/// <summary>
		/// Index into the chamber list in display order (A is 0, custom is 9), or -1 if the
		/// drop-down list was left without a selection.
		/// </summary>
		public int acktype;
		public bool applyAll;
		public bool replaceChamber;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rb_applyonly;
		private System.Windows.Forms.RadioButton rb_applyall;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TextBox tb_pres;
		private System.Windows.Forms.TextBox tb_temp;
		public System.Windows.Forms.ComboBox cb_acktype;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rb_replace;
		private System.Windows.Forms.RadioButton rb_preserve;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public AckForm()
		{
			InitializeComponent();
		}

		private void OnOk(object sender, System.EventArgs e)
		{
			// Double.Parse follows the current culture. If either box fails, the message is shown
			// and DialogResult stays unset, so the dialog stays open for correction.
			try
			{
				pres = Double.Parse(tb_pres.Text);
				temp = Double.Parse(tb_temp.Text);
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("Invalid value","Flux Revision");
				return;
			}
            // The two chamber radios share groupBox2, so "not preserve" means "replace".
            replaceChamber = !rb_preserve.Checked;
			applyAll = rb_applyall.Checked;
			acktype = cb_acktype.SelectedIndex;
			DialogResult = DialogResult.OK;
		}

        public void SignalIncoherentChamberType()
        {
            // This only relabels the chamber prompt with an asterisk. No stored choice changes.
            label4.Text = "Accumulation chamber type (*)";

        }
		private void OnCancel(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void AckForm_Load(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rb_applyall = new System.Windows.Forms.RadioButton();
            this.tb_temp = new System.Windows.Forms.TextBox();
            this.rb_applyonly = new System.Windows.Forms.RadioButton();
            this.tb_pres = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cb_acktype = new System.Windows.Forms.ComboBox();
            this.rb_replace = new System.Windows.Forms.RadioButton();
            this.rb_preserve = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(274, 55);
            this.label1.TabIndex = 0;
            this.label1.Text = "One or more measures are missing environmental parameters";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Pressure (mBar)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Temperature (°C)";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(138, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Accumulation chamber type";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rb_applyall);
            this.groupBox1.Controls.Add(this.tb_temp);
            this.groupBox1.Controls.Add(this.rb_applyonly);
            this.groupBox1.Controls.Add(this.tb_pres);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(16, 49);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(265, 124);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // rb_applyall
            // 
            this.rb_applyall.AutoSize = true;
            this.rb_applyall.Location = new System.Drawing.Point(12, 98);
            this.rb_applyall.Name = "rb_applyall";
            this.rb_applyall.Size = new System.Drawing.Size(116, 17);
            this.rb_applyall.TabIndex = 1;
            this.rb_applyall.Text = "Apply to all analysis";
            this.rb_applyall.UseVisualStyleBackColor = true;
            // 
            // tb_temp
            // 
            this.tb_temp.Location = new System.Drawing.Point(173, 39);
            this.tb_temp.Name = "tb_temp";
            this.tb_temp.Size = new System.Drawing.Size(82, 20);
            this.tb_temp.TabIndex = 10;
            this.tb_temp.Text = "20";
            // 
            // rb_applyonly
            // 
            this.rb_applyonly.AutoSize = true;
            this.rb_applyonly.Checked = true;
            this.rb_applyonly.Location = new System.Drawing.Point(12, 77);
            this.rb_applyonly.Name = "rb_applyonly";
            this.rb_applyonly.Size = new System.Drawing.Size(226, 17);
            this.rb_applyonly.TabIndex = 0;
            this.rb_applyonly.TabStop = true;
            this.rb_applyonly.Text = "Apply only if not present in the original data";
            this.rb_applyonly.UseVisualStyleBackColor = true;
            // 
            // tb_pres
            // 
            this.tb_pres.Location = new System.Drawing.Point(173, 13);
            this.tb_pres.Name = "tb_pres";
            this.tb_pres.Size = new System.Drawing.Size(82, 20);
            this.tb_pres.TabIndex = 9;
            this.tb_pres.Text = "1013";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cb_acktype);
            this.groupBox2.Controls.Add(this.rb_replace);
            this.groupBox2.Controls.Add(this.rb_preserve);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(16, 179);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(265, 95);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            // 
            // cb_acktype
            // 
            this.cb_acktype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_acktype.FormattingEnabled = true;
            this.cb_acktype.Items.AddRange(new object[] {
            "A",
            "B",
            "SCOUT",
            "C",
            "T",
            "C-coll",
            "A-float",
            "B-float",
            "C-float",
            "custom"});
            this.cb_acktype.Location = new System.Drawing.Point(173, 13);
            this.cb_acktype.Name = "cb_acktype";
            this.cb_acktype.Size = new System.Drawing.Size(82, 21);
            this.cb_acktype.TabIndex = 11;
            // 
            // rb_replace
            // 
            this.rb_replace.AutoSize = true;
            this.rb_replace.Location = new System.Drawing.Point(12, 68);
            this.rb_replace.Name = "rb_replace";
            this.rb_replace.Size = new System.Drawing.Size(135, 17);
            this.rb_replace.TabIndex = 1;
            this.rb_replace.Text = "Replace with this value";
            this.rb_replace.UseVisualStyleBackColor = true;
            // 
            // rb_preserve
            // 
            this.rb_preserve.AutoSize = true;
            this.rb_preserve.Checked = true;
            this.rb_preserve.Location = new System.Drawing.Point(12, 47);
            this.rb_preserve.Name = "rb_preserve";
            this.rb_preserve.Size = new System.Drawing.Size(195, 17);
            this.rb_preserve.TabIndex = 0;
            this.rb_preserve.TabStop = true;
            this.rb_preserve.Text = "Preserve chamber type written in file";
            this.rb_preserve.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(76, 302);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnOk);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(157, 302);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.OnCancel);
            // 
            // AckForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(299, 337);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "AckForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ack calculation";
            this.Load += new System.EventHandler(this.AckForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
