/*
 * Replaces one document line's product with an alternative item chosen from a list. The
 * constructor shows the loading label and queues a "loading" step on the timer, whose tick fetches
 * the alternatives and binds them to the grid. Continuar takes the alternative at the grid's
 * current row and rewrites the stored rows sharing the line's itemcode and line number to that
 * item. It marks each of those rows as swapped, saves it and then closes the form. The
 * alternatives list and the grid rows share one order, which the selection relies on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class ProductAlternative : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label productLbl;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label help;
        /// <summary>
        /// Interval is set to 500 ms in InitializeComponent; the constructor only enables the
        /// timer.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;

        private Service service = new Service();
        /// <summary>
        /// The line being replaced. Its document number and type fetch the rows, and its itemcode
        /// and linenum pick which of those rows to change.
        /// </summary>
        private Product product;
        /// <summary>
        /// Kept in the same order as the grid rows, so the current row index selects from it.
        /// </summary>
        private List<AlternativeItem> alternatives = new List<AlternativeItem>();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductAlternative));
            this.panel1 = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
            this.productLbl = new System.Windows.Forms.Label();
            this.productList = new System.Windows.Forms.DataGrid();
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
            this.panel1.Controls.Add(this.productList);
            this.panel1.Controls.Add(this.help);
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
            this.title.Text = "Productos Alternativos";
            this.title.TextAlign = ContentAlignment.TopCenter;

            this.productLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.productLbl.Location = new System.Drawing.Point(3, 32);
            this.productLbl.Name = "productLbl";
            this.productLbl.Size = new System.Drawing.Size(232, 34);

            this.productList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.productList.Location = new System.Drawing.Point(3, 69);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 149);
            this.productList.TabIndex = 1;

            this.loading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 69);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 149);
            this.loading.Text = "Cargando productos alternativos...";
            this.loading.TextAlign = ContentAlignment.TopCenter;

            this.help.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 221);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 47);
            this.help.Text = "Selecciona el producto que reemplaza al del documento";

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
            this.Name = "ProductAlternative";
            this.Text = "Alternativos";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public ProductAlternative(Product product)
        {
            InitializeComponent();
            this.product = product;
            // The grid stays hidden behind the loading label until the alternatives are bound.
            this.productLbl.Text = product.itemcode + " " + product.name;
            this.loading.Visible = true;
            this.productList.Visible = false;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.operation = "loading";
            this.timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            // Only "loading" is handled; any other value does nothing.
            switch (this.operation)
            {
                case "loading":
                    this.LoadAlternatives();
                    break;
            }
        }

        private void LoadAlternatives()
        {
            this.operation = null;
            try
            {
                // A null result is treated as an empty list. In that case the message replaces the
                // loading text and the grid stays hidden, so Continuar finds no row to use.
                this.alternatives = this.service.GetAlternativeItems(this.product.itemcode) ?? new List<AlternativeItem>();
                if (this.alternatives.Count == 0)
                {
                    this.loading.Text = "El producto no tiene productos alternativos";
                    return;
                }
                DataTable dt = new DataTable("alternatives");
                dt.Columns.Add("CODIGO", typeof(string));
                dt.Columns.Add("DESCRIPCION", typeof(string));
                dt.Columns.Add("SKU", typeof(string));
                dt.Columns.Add("L/S", typeof(string));
                foreach (AlternativeItem alternative in this.alternatives)
                {
                    // L/S shows SI when either batch or serial management is "Y"; for example,
                    // ManageBatch "N" with ManageSerie "Y" gives SI.
                    dt.Rows.Add(alternative.ItemCode, alternative.Name, alternative.Sku, alternative.ManageBatch == "Y" || alternative.ManageSerie == "Y" ? "SI" : "NO");
                }
                // The style is added only once, and its MappingName matches the DataTable name so
                // the column widths apply.
                if (this.productList.TableStyles.Count == 0)
                {
                    DataGridTableStyle style = new DataGridTableStyle();
                    style.MappingName = "alternatives";
                    this.AddColumn(style, "CODIGO", 120);
                    this.AddColumn(style, "DESCRIPCION", 300);
                    this.AddColumn(style, "SKU", 100);
                    this.AddColumn(style, "L/S", 30);
                    this.productList.TableStyles.Add(style);
                }
                this.productList.DataSource = new DataView(dt);
                this.loading.Visible = false;
                this.productList.Visible = true;
            }
            catch (WMSConnectionException ex)
            {
                MessageBox.Show(ex.Message);
                this.loading.Text = "No lograron cargarse los productos alternativos";
            }
            catch (Exception ex)
            {
                this.loading.Text = "No lograron cargarse los productos alternativos: " + ex.Message;
            }
        }

        private void AddColumn(DataGridTableStyle style, string name, int width)
        {
            DataGridTextBoxColumn column = new DataGridTextBoxColumn();
            column.MappingName = name;
            column.HeaderText = name;
            column.Width = width;
            style.GridColumnStyles.Add(column);
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            AlternativeItem alternative;
            try
            {
                // No selection gives index -1, and in an empty list any index is out of range.
                // Either case throws and is reported as no selection.
                alternative = this.alternatives[this.productList.CurrentRowIndex];
            }
            catch (Exception)
            {
                this.help.Text = "Debes seleccionar un producto de la lista";
                return;
            }
            try
            {
                // The alternative's "Y" flags become 1 and anything else becomes 0, the form the
                // stored rows use.
                int batch = alternative.ManageBatch == "Y" ? 1 : 0;
                int serie = alternative.ManageSerie == "Y" ? 1 : 0;
                // todas las filas de la linea (por ubicacion o lote) cambian de producto, asi la linea se envia una vez
                List<Product> rows = this.service.GetProducts(this.product.document_number, this.product.document_type)
                    .Where(p => p.itemcode == this.product.itemcode && p.linenum == this.product.linenum).ToList();
                foreach (Product row in rows)
                {
                    // When batch or serial handling differs, for example a batch-managed row
                    // swapped to an item without batches, the row's batch or serial number,
                    // expiration and quantity are cleared.
                    if (row.manage_batch != batch || row.manage_serie != serie)
                    {
                        row.batch_serie_number = null;
                        row.batch_serie_expiration = null;
                        row.batch_serie_quantity = 0;
                    }
                    row.itemcode = alternative.ItemCode;
                    row.name = alternative.Name;
                    row.sku = alternative.Sku;
                    row.manage_batch = batch;
                    row.manage_serie = serie;
                    // Marks the row as holding a swapped product before it is saved.
                    row.swap = 1;
                    this.service.UpdateProduct(row);
                }
                // Closes only after every matching row is updated; on any failure the form stays
                // open.
                this.Close();
            }
            catch (WMSConnectionException ex)
            {
                // A connection error only shows the message box and leaves the help text
                // unchanged.
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                this.help.Text = "No fue posible cambiar el producto: " + ex.Message;
            }
        }
    }
}
