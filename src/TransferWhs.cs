/*
 * Lets the user choose the origin and destination warehouses for a transfer, stores them on the
 * current document through the service, then opens the Inventory form. A one-shot timer tick loads
 * the warehouse list and fills both combo boxes with the same entries. The inputs stay hidden
 * behind the loading label until that succeeds. Confirmar copies the selected codes to the
 * document and saves it, then sets WAIT so the form closes the next time it is activated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace control_inventario_ce
{
    public class TransferWhs : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton confirmarBtn;
        private System.Windows.Forms.Label origenLabel;
        private System.Windows.Forms.ComboBox origenCmb;
        private System.Windows.Forms.Label destinoLabel;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.ComboBox destinoCmb;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label loading;

        private Service service;
        private control_inventario_ce.Data.DocumentItem document;
        private List<control_inventario_ce.Data.Warehouse> warehouses;
        /// <summary>
        /// Set once the next form is shown; the Activated handler then closes this form when it
        /// regains focus.
        /// </summary>
        private bool WAIT;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferWhs));
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.icons = new System.Windows.Forms.ImageList();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.confirmarBtn = new System.Windows.Forms.ToolBarButton();
            this.origenLabel = new System.Windows.Forms.Label();
            this.origenCmb = new System.Windows.Forms.ComboBox();
            this.destinoLabel = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Label();
            this.destinoCmb = new System.Windows.Forms.ComboBox();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.loading = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.confirmarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);

            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));

            this.volverBtn.ImageIndex = 1;
            this.volverBtn.ToolTipText = "Volver";

            this.confirmarBtn.ImageIndex = 0;
            this.confirmarBtn.ToolTipText = "Confirmar";

            this.origenLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.origenLabel.Location = new System.Drawing.Point(3, 27);
            this.origenLabel.Name = "origenLabel";
            this.origenLabel.Size = new System.Drawing.Size(232, 20);
            this.origenLabel.Text = "Bodega Origen";

            this.origenCmb.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.origenCmb.Location = new System.Drawing.Point(3, 50);
            this.origenCmb.Name = "origenCmb";
            this.origenCmb.Size = new System.Drawing.Size(232, 23);
            this.origenCmb.TabIndex = 2;

            this.destinoLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.destinoLabel.Location = new System.Drawing.Point(3, 76);
            this.destinoLabel.Name = "destinoLabel";
            this.destinoLabel.Size = new System.Drawing.Size(232, 20);
            this.destinoLabel.Text = "Bodega Destino";

            this.help.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(0, 227);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(238, 68);
            this.help.Text = "Selecciona la bodega de origen y destino de la transferencia";

            this.destinoCmb.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.destinoCmb.Location = new System.Drawing.Point(3, 99);
            this.destinoCmb.Name = "destinoCmb";
            this.destinoCmb.Size = new System.Drawing.Size(232, 23);
            this.destinoCmb.TabIndex = 5;

            this.timer.Interval = 1000;

            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(0, 0);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(238, 295);
            this.loading.Text = "Cargando bodegas...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.destinoCmb);
            this.Controls.Add(this.help);
            this.Controls.Add(this.destinoLabel);
            this.Controls.Add(this.origenCmb);
            this.Controls.Add(this.origenLabel);
            this.Controls.Add(this.toolbar);
            this.Name = "TransferWhs";
            this.Text = "Bodegas";
            this.ResumeLayout(false);
        }

        public TransferWhs()
        {
            InitializeComponent();

            this.service = new Service();
            this.document = this.service.CurrentDocument();

            // Only the loading label shows until the first timer tick fills the combos.
            this.loading.Visible = true;
            this.origenCmb.Visible = false;
            this.destinoCmb.Visible = false;
            this.origenLabel.Visible = false;
            this.destinoLabel.Visible = false;
            this.help.Visible = false;

            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Interval = 1000;
            this.timer.Enabled = true;

            this.Activated += new EventHandler(this.TransferWhs_GotFocus);
        }

        private void TransferWhs_GotFocus(object sender, EventArgs e)
        {
            if (this.WAIT)
            {
                this.Close();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabled before loading so the warehouse list is fetched once per enable.
            this.timer.Enabled = false;
            try
            {
                this.warehouses = this.service.GetWarehouses();
                // With no warehouses the combos stay hidden and the loading label shows the
                // message instead.
                if (this.warehouses.Count == 0)
                {
                    this.loading.Text = "No hay bodegas disponibles";
                    this.loading.Visible = true;
                    return;
                }

                this.origenCmb.Items.Clear();
                this.destinoCmb.Items.Clear();

                // Both lists get identical entries showing code and name with the code as value:
                // code "01" and name "Central" appear as "01 Central" with value "01".
                foreach (control_inventario_ce.Data.Warehouse w in this.warehouses)
                {
                    this.origenCmb.Items.Add(new ComboboxItem
                    {
                        Text = w.code + " " + w.name,
                        Value = w.code
                    });

                    this.destinoCmb.Items.Add(new ComboboxItem
                    {
                        Text = w.code + " " + w.name,
                        Value = w.code
                    });
                }

                // Both default to the first warehouse, so origin and destination start out equal.
                this.origenCmb.SelectedIndex = 0;
                this.destinoCmb.SelectedIndex = 0;

                this.loading.Visible = false;
                this.origenCmb.Visible = true;
                this.destinoCmb.Visible = true;
                this.origenLabel.Visible = true;
                this.destinoLabel.Visible = true;
                this.help.Visible = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Fallo la preparacion del listado de bodegas. Error: " + ex.Message);
                this.loading.Text = "Fallo la preparacion del listado de bodegas";
                this.loading.Visible = true;
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
            }
            else if (e.Button.ToolTipText == "Confirmar")
            {
                this.confirmar_Click();
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void confirmar_Click()
        {
            try
            {
                // If either combo has no selection, the as cast yields null and the member access
                // throws NullReferenceException, which the catch turns into the selection message.
                string origen = (this.origenCmb.SelectedItem as ComboboxItem).Value.ToString();
                string destino = (this.destinoCmb.SelectedItem as ComboboxItem).Value.ToString();

                if (string.IsNullOrEmpty(origen) || string.IsNullOrEmpty(destino))
                {
                    help.Text = "Debe seleccionarse la bodega de origen y destino para continuar";
                    return;
                }

                // The document is updated in memory first and then passed to the service to be
                // saved.
                this.document.initial_warehouse = origen;
                this.document.target_warehouse = destino;
                this.service.UpdateTransferWarehouses(this.document);

                // WAIT is set only after the save succeeds; if saving throws, the form stays open
                // and the help label shows the error.
                this.WAIT = true;
                Inventory next = new Inventory();
                next.Show();
            }
            catch (System.Exception ex)
            {
                help.Text = ex is NullReferenceException ? "Debe seleccionarse la bodega de origen y destino para continuar" : "No lograron guardarse las bodegas: " + ex.Message;
            }
        }
    }
}
