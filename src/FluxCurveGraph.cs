using System;
using System.Windows.Forms;

namespace FluxRevision
{
	/// <summary>
	/// Window of one species of a measure: the Graph with the curve and its limits, the
	/// information tree and the result boxes that Graph fills.
	/// </summary>
	public class FluxCurveGraph : System.Windows.Forms.Form
	{
		public MainForm main;
		public FluxCurve flux;
		private Graph graph;

		private System.Windows.Forms.Panel pn_graph;
		private System.Windows.Forms.Panel pn_info;
		private System.Windows.Forms.TreeView tree;
		private System.Windows.Forms.Panel pn_results;
		private System.Windows.Forms.Label lb_result0;
		private System.Windows.Forms.Label lb_result1;
		private System.Windows.Forms.Label lb_result2;
		private System.Windows.Forms.Label lb_result3;
		private System.Windows.Forms.TextBox tb_result0;
		private System.Windows.Forms.TextBox tb_result1;
		private System.Windows.Forms.TextBox tb_result2;
		private System.Windows.Forms.TextBox tb_result3;
		private System.Windows.Forms.Label lb_max;
		private System.Windows.Forms.TextBox tb_max;
		private System.Windows.Forms.Label lb_min;
		private System.Windows.Forms.TextBox tb_min;
		private System.Windows.Forms.Button bt_maxmin;
		private System.Windows.Forms.Button bt_datarange;
		private System.Windows.Forms.Button bt_zoom;
		private System.Windows.Forms.Button bt_save;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// form is only handed on to Graph, and a window can be built with a null form without
		/// being shown, as the axis-step tests do.
		/// </summary>
		public FluxCurveGraph(ListForm form, FluxCurve fc, int jpegW, int jpegH, string backgroundColor)
		{
			InitializeComponent();

			flux = fc;
			// Graph's Save as JPEG/TXT/CSV name the file after this title, without its first
			// character.
			Text = " " + fc.sensor.name + "    " + fc.measure.date.ToString();

			// In average mode Graph fills only the first two boxes, with average and deviation.
			if (XmlHandler.interpolation_mode == MODE.average)
			{
				lb_result0.Text = "Average";
				lb_result1.Text = "Std Dev";
				lb_result2.Visible = false;
				lb_result3.Visible = false;
				tb_result2.Visible = false;
				tb_result3.Visible = false;
			}

			// Graph fills these boxes by position: slope in the first and flux in the second, or
			// average and deviation in average mode. The order must match the labels.
			graph = new Graph(this, form, tree, fc, new TextBox[] { tb_result0, tb_result1, tb_result2, tb_result3 }, fc.measure, fc.sensor);
			graph.jpegWidth = jpegW;
			graph.jpegHeight = jpegH;
			// Any other value, including null, selects color 1.
			if (backgroundColor == "black")
				graph.SetColor(0);
			else
				graph.SetColor(1);
			pn_graph.Controls.Add(graph);
		}

		/// <summary>
		/// Graph draws only when asked, so it is repainted whenever the window shows or changes
		/// size.
		/// </summary>
		private void OnShown(object sender, System.EventArgs e)
		{
			graph.Paint();
		}

		private void OnResize(object sender, System.EventArgs e)
		{
			// Handlers are attached inside InitializeComponent, before graph exists, so a resize
			// in that gap must not paint.
			if (graph != null)
				graph.Paint();
		}

		private void OnSave(object sender, System.EventArgs e)
		{
			// A measure whose file is gone is reported by a message, and its row's revision cell
			// stays empty.
			graph.saveFluxCurve();
		}

		/// <summary>
		/// The cross cursor makes Graph take the next dragged rectangle as the zoom area.
		/// </summary>
		private void OnZoom(object sender, System.EventArgs e)
		{
			// Graph puts the default cursor back once the rectangle is released.
			graph.Cursor = Cursors.Cross;
		}

		private void OnDataRange(object sender, System.EventArgs e)
		{
			// This fits the axes to the full time range and the exact data minimum and maximum,
			// with no rounding.
			graph.SetZoomMode(1);
		}

		private void OnMaxMin(object sender, System.EventArgs e)
		{
			// Both values must parse before either is applied. Empty or non-numeric text, such as
			// "high", shows the message and leaves the axes as they were.
			double max, min;
			try
			{
				max = Double.Parse(tb_max.Text);
				min = Double.Parse(tb_min.Text);
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("Invalid value", "Flux Revision");
				return;
			}
			// The value axis takes the two numbers exactly, over the full time range: 500 and 350
			// give 350 to 500.
			graph.UpdateMaxMin(max, min);
		}

		/// <summary>
		/// A window without a title is dropped by MainForm.ArrangeWindows and skipped by
		/// ListForm.UpdateGraphIfOpened.
		/// </summary>
		private void OnClose(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (graph.need_to_save)
			{
				// Text starts with a space, which separates it from "of". The window closes
				// whichever answer is given.
				if (MessageBox.Show("The limits of" + Text + " have changed. Do you want to save them?", "Flux Revision", MessageBoxButtons.YesNo) == DialogResult.Yes)
					graph.saveFluxCurve();
			}
			// Cleared only after the prompt, whose message quotes the title.
			Text = "";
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pn_graph = new System.Windows.Forms.Panel();
            this.pn_info = new System.Windows.Forms.Panel();
            this.tree = new System.Windows.Forms.TreeView();
            this.pn_results = new System.Windows.Forms.Panel();
            this.lb_result0 = new System.Windows.Forms.Label();
            this.lb_result1 = new System.Windows.Forms.Label();
            this.lb_result2 = new System.Windows.Forms.Label();
            this.lb_result3 = new System.Windows.Forms.Label();
            this.tb_result0 = new System.Windows.Forms.TextBox();
            this.tb_result1 = new System.Windows.Forms.TextBox();
            this.tb_result2 = new System.Windows.Forms.TextBox();
            this.tb_result3 = new System.Windows.Forms.TextBox();
            this.lb_max = new System.Windows.Forms.Label();
            this.tb_max = new System.Windows.Forms.TextBox();
            this.lb_min = new System.Windows.Forms.Label();
            this.tb_min = new System.Windows.Forms.TextBox();
            this.bt_maxmin = new System.Windows.Forms.Button();
            this.bt_datarange = new System.Windows.Forms.Button();
            this.bt_zoom = new System.Windows.Forms.Button();
            this.bt_save = new System.Windows.Forms.Button();
            this.pn_info.SuspendLayout();
            this.pn_results.SuspendLayout();
            this.SuspendLayout();
            // 
            // pn_graph
            // 
            this.pn_graph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pn_graph.Location = new System.Drawing.Point(0, 0);
            this.pn_graph.Name = "pn_graph";
            this.pn_graph.Size = new System.Drawing.Size(380, 371);
            this.pn_graph.TabIndex = 0;
            // 
            // pn_info
            // 
            this.pn_info.Controls.Add(this.tree);
            this.pn_info.Controls.Add(this.pn_results);
            this.pn_info.Dock = System.Windows.Forms.DockStyle.Right;
            this.pn_info.Location = new System.Drawing.Point(380, 0);
            this.pn_info.Name = "pn_info";
            this.pn_info.Size = new System.Drawing.Size(220, 371);
            this.pn_info.TabIndex = 1;
            // 
            // tree
            // 
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size(220, 167);
            this.tree.TabIndex = 0;
            // 
            // pn_results
            // 
            this.pn_results.Controls.Add(this.lb_result0);
            this.pn_results.Controls.Add(this.tb_result0);
            this.pn_results.Controls.Add(this.lb_result1);
            this.pn_results.Controls.Add(this.tb_result1);
            this.pn_results.Controls.Add(this.lb_result2);
            this.pn_results.Controls.Add(this.tb_result2);
            this.pn_results.Controls.Add(this.lb_result3);
            this.pn_results.Controls.Add(this.tb_result3);
            this.pn_results.Controls.Add(this.lb_max);
            this.pn_results.Controls.Add(this.tb_max);
            this.pn_results.Controls.Add(this.lb_min);
            this.pn_results.Controls.Add(this.tb_min);
            this.pn_results.Controls.Add(this.bt_maxmin);
            this.pn_results.Controls.Add(this.bt_datarange);
            this.pn_results.Controls.Add(this.bt_zoom);
            this.pn_results.Controls.Add(this.bt_save);
            this.pn_results.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pn_results.Location = new System.Drawing.Point(0, 167);
            this.pn_results.Name = "pn_results";
            this.pn_results.Size = new System.Drawing.Size(220, 204);
            this.pn_results.TabIndex = 1;
            // 
            // lb_result0
            // 
            this.lb_result0.AutoSize = true;
            this.lb_result0.Location = new System.Drawing.Point(6, 11);
            this.lb_result0.Name = "lb_result0";
            this.lb_result0.Size = new System.Drawing.Size(34, 13);
            this.lb_result0.TabIndex = 0;
            this.lb_result0.Text = "Slope";
            // 
            // tb_result0
            // 
            this.tb_result0.Location = new System.Drawing.Point(90, 8);
            this.tb_result0.Name = "tb_result0";
            this.tb_result0.ReadOnly = true;
            this.tb_result0.Size = new System.Drawing.Size(122, 20);
            this.tb_result0.TabIndex = 1;
            // 
            // lb_result1
            // 
            this.lb_result1.AutoSize = true;
            this.lb_result1.Location = new System.Drawing.Point(6, 37);
            this.lb_result1.Name = "lb_result1";
            this.lb_result1.Size = new System.Drawing.Size(26, 13);
            this.lb_result1.TabIndex = 2;
            this.lb_result1.Text = "Flux";
            // 
            // tb_result1
            // 
            this.tb_result1.Location = new System.Drawing.Point(90, 34);
            this.tb_result1.Name = "tb_result1";
            this.tb_result1.ReadOnly = true;
            this.tb_result1.Size = new System.Drawing.Size(122, 20);
            this.tb_result1.TabIndex = 3;
            // 
            // lb_result2
            // 
            this.lb_result2.AutoSize = true;
            this.lb_result2.Location = new System.Drawing.Point(6, 63);
            this.lb_result2.Name = "lb_result2";
            this.lb_result2.Size = new System.Drawing.Size(27, 13);
            this.lb_result2.TabIndex = 4;
            this.lb_result2.Text = "R^2";
            // 
            // tb_result2
            // 
            this.tb_result2.Location = new System.Drawing.Point(90, 60);
            this.tb_result2.Name = "tb_result2";
            this.tb_result2.ReadOnly = true;
            this.tb_result2.Size = new System.Drawing.Size(122, 20);
            this.tb_result2.TabIndex = 5;
            // 
            // lb_result3
            // 
            this.lb_result3.AutoSize = true;
            this.lb_result3.Location = new System.Drawing.Point(6, 89);
            this.lb_result3.Name = "lb_result3";
            this.lb_result3.Size = new System.Drawing.Size(56, 13);
            this.lb_result3.TabIndex = 6;
            this.lb_result3.Text = "Slope error";
            // 
            // tb_result3
            // 
            this.tb_result3.Location = new System.Drawing.Point(90, 86);
            this.tb_result3.Name = "tb_result3";
            this.tb_result3.ReadOnly = true;
            this.tb_result3.Size = new System.Drawing.Size(122, 20);
            this.tb_result3.TabIndex = 7;
            // 
            // lb_max
            // 
            this.lb_max.AutoSize = true;
            this.lb_max.Location = new System.Drawing.Point(6, 121);
            this.lb_max.Name = "lb_max";
            this.lb_max.Size = new System.Drawing.Size(27, 13);
            this.lb_max.TabIndex = 8;
            this.lb_max.Text = "Max";
            // 
            // tb_max
            // 
            this.tb_max.Location = new System.Drawing.Point(40, 118);
            this.tb_max.Name = "tb_max";
            this.tb_max.Size = new System.Drawing.Size(60, 20);
            this.tb_max.TabIndex = 9;
            // 
            // lb_min
            // 
            this.lb_min.AutoSize = true;
            this.lb_min.Location = new System.Drawing.Point(112, 121);
            this.lb_min.Name = "lb_min";
            this.lb_min.Size = new System.Drawing.Size(24, 13);
            this.lb_min.TabIndex = 10;
            this.lb_min.Text = "Min";
            // 
            // tb_min
            // 
            this.tb_min.Location = new System.Drawing.Point(146, 118);
            this.tb_min.Name = "tb_min";
            this.tb_min.Size = new System.Drawing.Size(66, 20);
            this.tb_min.TabIndex = 11;
            // 
            // bt_maxmin
            // 
            this.bt_maxmin.Location = new System.Drawing.Point(6, 144);
            this.bt_maxmin.Name = "bt_maxmin";
            this.bt_maxmin.Size = new System.Drawing.Size(100, 23);
            this.bt_maxmin.TabIndex = 12;
            this.bt_maxmin.Text = "Set Max/Min";
            this.bt_maxmin.UseVisualStyleBackColor = true;
            this.bt_maxmin.Click += new System.EventHandler(this.OnMaxMin);
            // 
            // bt_datarange
            // 
            this.bt_datarange.Location = new System.Drawing.Point(112, 144);
            this.bt_datarange.Name = "bt_datarange";
            this.bt_datarange.Size = new System.Drawing.Size(100, 23);
            this.bt_datarange.TabIndex = 13;
            this.bt_datarange.Text = "Data range";
            this.bt_datarange.UseVisualStyleBackColor = true;
            this.bt_datarange.Click += new System.EventHandler(this.OnDataRange);
            // 
            // bt_zoom
            // 
            this.bt_zoom.Location = new System.Drawing.Point(6, 173);
            this.bt_zoom.Name = "bt_zoom";
            this.bt_zoom.Size = new System.Drawing.Size(100, 23);
            this.bt_zoom.TabIndex = 14;
            this.bt_zoom.Text = "Zoom";
            this.bt_zoom.UseVisualStyleBackColor = true;
            this.bt_zoom.Click += new System.EventHandler(this.OnZoom);
            // 
            // bt_save
            // 
            this.bt_save.Location = new System.Drawing.Point(112, 173);
            this.bt_save.Name = "bt_save";
            this.bt_save.Size = new System.Drawing.Size(100, 23);
            this.bt_save.TabIndex = 15;
            this.bt_save.Text = "Save";
            this.bt_save.UseVisualStyleBackColor = true;
            this.bt_save.Click += new System.EventHandler(this.OnSave);
            // 
            // FluxCurveGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 371);
            this.Controls.Add(this.pn_graph);
            this.Controls.Add(this.pn_info);
            this.Name = "FluxCurveGraph";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClose);
            this.Resize += new System.EventHandler(this.OnResize);
            this.Shown += new System.EventHandler(this.OnShown);
            this.pn_info.ResumeLayout(false);
            this.pn_results.ResumeLayout(false);
            this.pn_results.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
