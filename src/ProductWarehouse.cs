/*
 * Lets the user pick a destination warehouse for one product line and stores it on every row of
 * that line. The constructor shows a loading overlay and arms a 500 ms timer, and the first tick
 * fills the combo from the service. That fill preselects the product's current destination.
 * Continuar re-reads the document's products and writes the chosen code to each row with the same
 * item code and line number. It then copies the code onto the product object passed in and closes
 * the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class ProductWarehouse : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label productLbl;
        private System.Windows.Forms.Label warehouseLbl;
        private System.Windows.Forms.ComboBox warehouseCmb;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;

        private Service service = new Service();
        private Product product;
        /// <summary>
        /// Names the work the next timer tick runs. Only "loading" is handled, and LoadWarehouses
        /// resets it to null so later ticks do nothing.
        /// </summary>
        private string operation;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductWarehouse));
            this.panel1 = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
            this.productLbl = new System.Windows.Forms.Label();
            this.warehouseLbl = new System.Windows.Forms.Label();
            this.warehouseCmb = new System.Windows.Forms.ComboBox();
            this.loading = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.icons = new System.Windows.Forms.ImageList();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.warehouseCmb);
            this.panel1.Controls.Add(this.warehouseLbl);
            this.panel1.Controls.Add(this.productLbl);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);

            this.title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Bodega";
            this.title.TextAlign = ContentAlignment.TopCenter;

            this.productLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.productLbl.Location = new System.Drawing.Point(3, 35);
            this.productLbl.Name = "productLbl";
            this.productLbl.Size = new System.Drawing.Size(232, 40);

            this.warehouseLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.warehouseLbl.Location = new System.Drawing.Point(3, 80);
            this.warehouseLbl.Name = "warehouseLbl";
            this.warehouseLbl.Size = new System.Drawing.Size(232, 20);
            this.warehouseLbl.Text = "Bodega Destino";

            this.warehouseCmb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.warehouseCmb.DropDownStyle = ComboBoxStyle.DropDownList;
            this.warehouseCmb.Location = new System.Drawing.Point(3, 103);
            this.warehouseCmb.Name = "warehouseCmb";
            this.warehouseCmb.Size = new System.Drawing.Size(232, 23);
            this.warehouseCmb.TabIndex = 1;

            this.loading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 236);
            this.loading.Text = "Cargando bodegas...";
            this.loading.TextAlign = ContentAlignment.TopCenter;

            this.help.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 201);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 67);
            this.help.Text = "Al cambiar la bodega se borran las ubicaciones";

            this.timer.Interval = 500;

            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);

            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));

            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";

            this.continuarBtn.ImageIndex = 1;
            this.continuarBtn.ToolTipText = "Continuar";

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "ProductWarehouse";
            this.Text = "Bodega";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public ProductWarehouse(Product product)
        {
            InitializeComponent();
            this.product = product;
            this.productLbl.Text = product.itemcode + " " + product.name;
            this.loading.Visible = true;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // The service call waits for the first timer tick instead of running inside the
            // constructor, and the overlay stays visible until LoadWarehouses hides it.
            this.operation = "loading";
            this.timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabling first makes each armed tick run once; nothing in this form re-enables the
            // timer after the constructor.
            this.timer.Enabled = false;
            switch (this.operation)
            {
                case "loading":
                    this.LoadWarehouses();
                    break;
            }
        }

        private void LoadWarehouses()
        {
            this.operation = null;
            try
            {
                List<Warehouse> warehouses = this.service.GetWarehouses();
                // With no warehouses the overlay keeps this message and the combo stays empty, so
                // Continuar can only report that nothing is selected.
                if (warehouses.Count == 0)
                {
                    this.loading.Text = "No hay bodegas disponibles";
                    return;
                }
                this.warehouseCmb.Items.Clear();
                foreach (Warehouse warehouse in warehouses)
                {
                    this.warehouseCmb.Items.Add(new ComboboxItem { Text = warehouse.code + " " + warehouse.name, Value = warehouse.code });
                    // If several codes equal the current destination, the last match stays
                    // selected; with none, the combo starts with no selection.
                    if (warehouse.code == this.product.warehouse_destination)
                    {
                        this.warehouseCmb.SelectedIndex = this.warehouseCmb.Items.Count - 1;
                    }
                }
                // Hidden only on success; both failure paths keep the overlay up with an error
                // text.
                this.loading.Visible = false;
            }
            catch (WMSConnectionException ex)
            {
                MessageBox.Show(ex.Message);
                this.loading.Text = "No lograron cargarse las bodegas";
            }
            catch (Exception ex)
            {
                this.loading.Text = "No lograron cargarse las bodegas: " + ex.Message;
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart by tooltip text, so changing either ToolTipText in
            // InitializeComponent breaks this dispatch.
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            ComboboxItem item = this.warehouseCmb.SelectedItem as ComboboxItem;
            // DropDownList style only allows listed items, so null here means nothing was chosen
            // yet.
            if (item == null)
            {
                this.help.Text = "Debes seleccionar una bodega";
                return;
            }
            try
            {
                string code = item.Value.ToString();
                // todas las filas de la linea (por ubicacion o lote) toman la bodega: el envio lee la primera
                List<Product> rows = this.service.GetProducts(this.product.document_number, this.product.document_type)
                    .Where(p => p.itemcode == this.product.itemcode && p.linenum == this.product.linenum).ToList();
                foreach (Product row in rows)
                {
                    row.warehouse_destination = code;
                    // Rows are saved one at a time; if a later call throws, earlier rows already
                    // hold the new code while the passed-in product keeps its old one.
                    this.service.AssignProductWarehouse(row);
                }
                // Updating the caller's object means whoever opened this form holds the new
                // destination after it closes.
                this.product.warehouse_destination = code;
                this.Close();
            }
            catch (WMSConnectionException ex)
            {
                // On any failure the form stays open, so the user can retry or go back.
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                this.help.Text = "No fue posible cambiar la bodega: " + ex.Message;
            }
        }
    }
}
