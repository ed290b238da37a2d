/*
 * A Windows Forms screen that asks the user which final document to generate from a picking list,
 * offered as two check boxes. Their change handlers keep at most one checked. Toolbar clicks are
 * routed by tooltip text either to close the form or to continue. Continuing maps the checked box
 * to "Invoices" or "Deliveries", sets WAIT and shows a Finish form with that value. When this form
 * is activated again with WAIT set, it closes itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace control_inventario_ce
{
    public class PickingTarget : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;
        private System.Windows.Forms.CheckBox InvoiceCheck;
        private System.Windows.Forms.CheckBox GuideCheck;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Label title;

        private Service service;
        /// <summary>
        /// Set once Finish is shown; the Activated handler reads it so that returning to this form
        /// closes it.
        /// </summary>
        private bool WAIT;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickingTarget));
            this.panel1 = new System.Windows.Forms.Panel();
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.InvoiceCheck = new System.Windows.Forms.CheckBox();
            this.GuideCheck = new System.Windows.Forms.CheckBox();
            this.help = new System.Windows.Forms.Label();
            this.title = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.InvoiceCheck);
            this.panel1.Controls.Add(this.GuideCheck);
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // continuarBtn
            // 
            this.continuarBtn.ImageIndex = 1;
            this.continuarBtn.ToolTipText = "Continuar";
            // 
            // InvoiceCheck
            // 
            this.InvoiceCheck.Location = new System.Drawing.Point(15, 74);
            this.InvoiceCheck.Name = "InvoiceCheck";
            this.InvoiceCheck.Size = new System.Drawing.Size(157, 20);
            this.InvoiceCheck.TabIndex = 8;
            this.InvoiceCheck.Text = "Factura";
            // 
            // GuideCheck
            // 
            this.GuideCheck.Location = new System.Drawing.Point(15, 48);
            this.GuideCheck.Name = "GuideCheck";
            this.GuideCheck.Size = new System.Drawing.Size(157, 20);
            this.GuideCheck.TabIndex = 7;
            this.GuideCheck.Text = "Guia de Despacho";
            // 
            // help
            // 
            this.help.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.ForeColor = Color.FromArgb(0, 0, 0);
            this.help.Location = new System.Drawing.Point(3, 140);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 86);
            this.help.Text = "Indica el documento final a generar con esta lista de picking";
            // 
            // title
            // 
            this.title.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Documento Destino";
            this.title.TextAlign = ContentAlignment.TopCenter;
            // 
            // PickingTarget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "PickingTarget";
            this.Text = "Documento";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public PickingTarget()
        {
            InitializeComponent();

            this.service = new Service();
            // The guide box starts checked, so continuing works without any click.
            this.GuideCheck.Checked = true;
            this.InvoiceCheck.Checked = false;

            // eventos
            this.Activated += new EventHandler(this.PickingTarget_GotFocus);
            this.GuideCheck.CheckStateChanged += new EventHandler(this.GuideCheck_CheckStateChanged);
            this.InvoiceCheck.CheckStateChanged += new EventHandler(this.InvoiceCheck_CheckStateChanged);
        }

        private void InvoiceCheck_CheckStateChanged(object sender, EventArgs e)
        {
            // Unchecking the other box raises its handler, which does nothing for an unchecked
            // box, so the two handlers never loop.
            if (this.InvoiceCheck.Checked) this.GuideCheck.Checked = false;
        }

        private void GuideCheck_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.GuideCheck.Checked) this.InvoiceCheck.Checked = false;
        }

        private void PickingTarget_GotFocus(object sender, EventArgs e)
        {
            if (this.WAIT)
            {
                this.Close();
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are matched by tooltip text, so changing ToolTipText in InitializeComponent
            // leaves that button doing nothing.
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            // Both boxes end up empty when the user unchecks the checked one; the help label then
            // shows a warning and nothing opens.
            if (!this.InvoiceCheck.Checked && !this.GuideCheck.Checked)
            {
                this.help.Text = "Debes marcar una de las dos opciones";
                return;
            }

            string docType = null;

            if (this.InvoiceCheck.Checked)
            {
                docType = "Invoices";
            }
            else if (this.GuideCheck.Checked)
            {
                docType = "Deliveries";
            }

            this.WAIT = true;
            Finish finish = new Finish(docType);
            finish.Show();
        }
    }
}
