using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RS232FilterConfigApp
{
    partial class CtrlSettings : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblOutKepaliveSec = new System.Windows.Forms.Label();
            this.lblKeepaliveSec = new System.Windows.Forms.Label();
            this.chbOutKeepalive = new System.Windows.Forms.CheckBox();
            this.numOutKeepalive = new System.Windows.Forms.NumericUpDown();
            this.lblOutKeepalive = new System.Windows.Forms.Label();
            this.chbKeepalive = new System.Windows.Forms.CheckBox();
            this.numKeepalive = new System.Windows.Forms.NumericUpDown();
            this.lblKeepalive = new System.Windows.Forms.Label();
            this.lblBaudRate = new System.Windows.Forms.Label();
            this.cmbBaudRate = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numOutKeepalive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numKeepalive)).BeginInit();
            this.SuspendLayout();
            // 
            // lblOutKepaliveSec
            // 
            this.lblOutKepaliveSec.AutoSize = true;
            this.lblOutKepaliveSec.Location = new System.Drawing.Point(268, 66);
            this.lblOutKepaliveSec.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblOutKepaliveSec.Name = "lblOutKepaliveSec";
            this.lblOutKepaliveSec.Size = new System.Drawing.Size(59, 16);
            this.lblOutKepaliveSec.TabIndex = 21;
            this.lblOutKepaliveSec.Text = "seconds";
            // 
            // lblKeepaliveSec
            // 
            this.lblKeepaliveSec.AutoSize = true;
            this.lblKeepaliveSec.Location = new System.Drawing.Point(268, 38);
            this.lblKeepaliveSec.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblKeepaliveSec.Name = "lblKeepaliveSec";
            this.lblKeepaliveSec.Size = new System.Drawing.Size(59, 16);
            this.lblKeepaliveSec.TabIndex = 20;
            this.lblKeepaliveSec.Text = "seconds";
            // 
            // chbOutKeepalive
            // 
            this.chbOutKeepalive.AutoSize = true;
            this.chbOutKeepalive.Location = new System.Drawing.Point(339, 65);
            this.chbOutKeepalive.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.chbOutKeepalive.Name = "chbOutKeepalive";
            this.chbOutKeepalive.Size = new System.Drawing.Size(131, 20);
            this.chbOutKeepalive.TabIndex = 19;
            this.chbOutKeepalive.Text = "Set keepalive DE";
            this.chbOutKeepalive.UseVisualStyleBackColor = true;
            this.chbOutKeepalive.CheckedChanged += new System.EventHandler(this.chbSetOutKeepalive_CheckedChanged);
            // 
            // numOutKeepalive
            // 
            this.numOutKeepalive.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numOutKeepalive.Location = new System.Drawing.Point(195, 63);
            this.numOutKeepalive.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numOutKeepalive.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numOutKeepalive.Name = "numOutKeepalive";
            this.numOutKeepalive.ReadOnly = true;
            this.numOutKeepalive.Size = new System.Drawing.Size(65, 22);
            this.numOutKeepalive.TabIndex = 18;
            this.numOutKeepalive.ValueChanged += new System.EventHandler(this.numOutKeepalive_ValueChanged);
            // 
            // lblOutKeepalive
            // 
            this.lblOutKeepalive.AutoSize = true;
            this.lblOutKeepalive.Location = new System.Drawing.Point(5, 66);
            this.lblOutKeepalive.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblOutKeepalive.Name = "lblOutKeepalive";
            this.lblOutKeepalive.Size = new System.Drawing.Size(170, 16);
            this.lblOutKeepalive.TabIndex = 17;
            this.lblOutKeepalive.Text = "Outgoing keepalive interval";
            // 
            // chbKeepalive
            // 
            this.chbKeepalive.AutoSize = true;
            this.chbKeepalive.Location = new System.Drawing.Point(339, 37);
            this.chbKeepalive.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.chbKeepalive.Name = "chbKeepalive";
            this.chbKeepalive.Size = new System.Drawing.Size(109, 20);
            this.chbKeepalive.TabIndex = 16;
            this.chbKeepalive.Text = "Set keepalive";
            this.chbKeepalive.UseVisualStyleBackColor = true;
            this.chbKeepalive.CheckedChanged += new System.EventHandler(this.chbSetKeepalive_CheckedChanged);
            // 
            // numKeepalive
            // 
            this.numKeepalive.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numKeepalive.Location = new System.Drawing.Point(195, 35);
            this.numKeepalive.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numKeepalive.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numKeepalive.Name = "numKeepalive";
            this.numKeepalive.ReadOnly = true;
            this.numKeepalive.Size = new System.Drawing.Size(65, 22);
            this.numKeepalive.TabIndex = 15;
            this.numKeepalive.ValueChanged += new System.EventHandler(this.numKeepalive_ValueChanged);
            // 
            // lblKeepalive
            // 
            this.lblKeepalive.AutoSize = true;
            this.lblKeepalive.Location = new System.Drawing.Point(64, 38);
            this.lblKeepalive.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblKeepalive.Name = "lblKeepalive";
            this.lblKeepalive.Size = new System.Drawing.Size(114, 16);
            this.lblKeepalive.TabIndex = 14;
            this.lblKeepalive.Text = "Keepalive interval";
            // 
            // lblBaudRate
            // 
            this.lblBaudRate.AutoSize = true;
            this.lblBaudRate.Location = new System.Drawing.Point(116, 9);
            this.lblBaudRate.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Size = new System.Drawing.Size(65, 16);
            this.lblBaudRate.TabIndex = 13;
            this.lblBaudRate.Text = "Baud rate";
            // 
            // cmbBaudRate
            // 
            this.cmbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudRate.FormattingEnabled = true;
            this.cmbBaudRate.Location = new System.Drawing.Point(195, 5);
            this.cmbBaudRate.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.cmbBaudRate.Name = "cmbBaudRate";
            this.cmbBaudRate.Size = new System.Drawing.Size(134, 24);
            this.cmbBaudRate.TabIndex = 12;
            this.cmbBaudRate.SelectedIndexChanged += new System.EventHandler(this.cmbBaudRate_SelectedIndexChanged);
            // 
            // CtrlSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblOutKepaliveSec);
            this.Controls.Add(this.lblKeepaliveSec);
            this.Controls.Add(this.chbOutKeepalive);
            this.Controls.Add(this.numOutKeepalive);
            this.Controls.Add(this.lblOutKeepalive);
            this.Controls.Add(this.chbKeepalive);
            this.Controls.Add(this.numKeepalive);
            this.Controls.Add(this.lblKeepalive);
            this.Controls.Add(this.lblBaudRate);
            this.Controls.Add(this.cmbBaudRate);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.Name = "CtrlSettings";
            this.Size = new System.Drawing.Size(475, 93);
            ((System.ComponentModel.ISupportInitialize)(this.numOutKeepalive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numKeepalive)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblOutKepaliveSec;
        private System.Windows.Forms.Label lblKeepaliveSec;
        private System.Windows.Forms.CheckBox chbOutKeepalive;
        private System.Windows.Forms.NumericUpDown numOutKeepalive;
        private System.Windows.Forms.Label lblOutKeepalive;
        private System.Windows.Forms.CheckBox chbKeepalive;
        private System.Windows.Forms.NumericUpDown numKeepalive;
        private System.Windows.Forms.Label lblKeepalive;
        private System.Windows.Forms.Label lblBaudRate;
        private System.Windows.Forms.ComboBox cmbBaudRate;
    }
}
