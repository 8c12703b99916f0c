/*
 * A fixed dialog with a progress bar, a percentage label and a Cancel button for a long
 * computation. UpdateProgress may be called from a worker thread and re-posts itself to the UI
 * thread when needed. Cancel sets the form's own flag, read through GetStop, and calls
 * Notify.SetStop; the kriging loops poll Notify.GetStop to end early.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FluxRevision.Map
{
    public class ProgressForm : Form
    {
        public delegate void UpdateProgressDelegate(int value);
        private DateTime start;
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelPercent;
        public System.Windows.Forms.Label labelStep;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Set to 1 by the Cancel button; this form never resets it.
        /// </summary>
        private int stop = 0;

        public ProgressForm()
        {
            InitializeComponent();
        }

        public int GetStop()
        {
            return this.stop;
        }

        /// <summary>
        /// Off the UI thread it re-posts itself with BeginInvoke, which returns without waiting. On
        /// the UI thread it sets the bar and an integer percentage, e.g. value 37 with Maximum 150
        /// shows 24%. ProgressBar throws if value lies outside Minimum..Maximum.
        /// </summary>
        public void UpdateProgress(int value)
        {
            if (!InvokeRequired)
            {
                progressBar.Value = value;

                int perc = (progressBar.Value * 100) / progressBar.Maximum;
                labelPercent.Text = perc + "%";
            }
            else
            {
                UpdateProgressDelegate invoker = new UpdateProgressDelegate(UpdateProgress);
                this.BeginInvoke(invoker, new object[] { value });
            }
        }

        /// <summary>
        /// Records the cancel both locally and through Notify, so either flag can be polled.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            stop = 1;
            Notify.SetStop();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Form designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelStep = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 48);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(384, 23);
            this.progressBar.Step = 100;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 0;
            // 
            // labelStep
            // 
            this.labelStep.AutoSize = true;
            this.labelStep.Location = new System.Drawing.Point(13, 18);
            this.labelStep.Name = "labelStep";
            this.labelStep.Size = new System.Drawing.Size(0, 13);
            this.labelStep.TabIndex = 1;
            // 
            // labelPercent
            // 
            this.labelPercent.AutoSize = true;
            this.labelPercent.Location = new System.Drawing.Point(406, 53);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new System.Drawing.Size(0, 13);
            this.labelPercent.TabIndex = 2;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(321, 13);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(461, 82);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.labelPercent);
            this.Controls.Add(this.labelStep);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " Kriging interpolation";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
