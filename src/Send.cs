/*
 * A Windows Forms screen listing the products it is given with their read and document quantities,
 * letting the user go back or send anyway. The constructor shows a loading label and starts a 500
 * ms timer; the first tick stops the timer and, because operation is "loading", builds a DataTable
 * and binds it to the grid. Continuing sets WAIT and opens a picking or finish screen depending on
 * the current document's type. When this form is activated again with WAIT set, it closes itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class Send : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;

        private Service service = new Service();
        private List<Product> products;
        /// <summary>
        /// Names the work the next timer tick should do; LoadProducts clears it, so a later tick
        /// does nothing.
        /// </summary>
        private string operation;
        /// <summary>
        /// Set by continuar_Click; once true, the next Activated event closes this form.
        /// </summary>
        private bool WAIT;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Send));
            this.panel1 = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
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
            this.title.Text = "Diferencias";
            this.title.TextAlign = ContentAlignment.TopCenter;

            this.productList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.productList.Location = new System.Drawing.Point(3, 32);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 166);
            this.productList.TabIndex = 1;

            this.loading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 166);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = ContentAlignment.TopCenter;

            this.help.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 201);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 67);
            this.help.Text = "Hay productos con diferencias entre lo solicitado y lo leido. Continuar envia igual";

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
            this.Name = "Send";
            this.Text = "Diferencias";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public Send(List<Product> productsWithDifference)
        {
            InitializeComponent();
            this.products = productsWithDifference;
            this.loading.Visible = true;
            this.productList.Visible = false;
            // Loading runs on the first timer tick, after the constructor returns, so the loading
            // label is what the form first shows.
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // Activated fires each time the form becomes active again, which Send_GotFocus
            // combines with WAIT.
            this.Activated += new EventHandler(this.Send_GotFocus);
            this.operation = "loading";
            this.timer.Enabled = true;
        }

        private void Send_GotFocus(object sender, EventArgs e)
        {
            if (this.WAIT)
            {
                this.Close();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick runs once; nothing re-enables it.
            this.timer.Enabled = false;
            switch (this.operation)
            {
                case "loading":
                    this.LoadProducts();
                    break;
            }
        }

        private void LoadProducts()
        {
            // Cleared up front, so even when building the table throws, no later tick repeats the
            // load.
            this.operation = null;
            try
            {
                DataTable dt = new DataTable("products");
                dt.Columns.Add("CODIGO", typeof(string));
                dt.Columns.Add("DOC", typeof(string));
                dt.Columns.Add("LEIDO", typeof(int));
                dt.Columns.Add("DIF", typeof(int));
                foreach (Product p in this.products)
                {
                    DataRow row = dt.NewRow();
                    row["CODIGO"] = p.itemcode;
                    // A document quantity of 0 is shown as "AD."; any other value as its number.
                    row["DOC"] = p.stock_document == 0 ? "AD." : p.stock_document.ToString();
                    row["LEIDO"] = p.stock_read;
                    // Read minus document: read 7 against document 10 gives -3; read 5 against 0
                    // gives 5, with DOC shown as "AD.".
                    row["DIF"] = p.stock_read - p.stock_document;
                    dt.Rows.Add(row);
                }
                // Added once; MappingName "products" must equal the DataTable name for the grid to
                // apply these columns and widths.
                if (this.productList.TableStyles.Count == 0)
                {
                    DataGridTableStyle style = new DataGridTableStyle();
                    style.MappingName = "products";
                    this.AddColumn(style, "CODIGO", 80);
                    this.AddColumn(style, "DOC", 35);
                    this.AddColumn(style, "LEIDO", 45);
                    this.AddColumn(style, "DIF", 35);
                    this.productList.TableStyles.Add(style);
                }
                // The grid is shown only after binding succeeds; on failure the loading label
                // stays up and carries the error text instead.
                this.productList.DataSource = new DataView(dt);
                this.loading.Visible = false;
                this.productList.Visible = true;
            }
            catch (Exception ex)
            {
                this.loading.Text = "No lograron mostrarse las diferencias: " + ex.Message;
                this.loading.Visible = true;
                this.productList.Visible = false;
            }
        }

        private void AddColumn(DataGridTableStyle style, string name, int width)
        {
            DataGridTextBoxColumn column = new DataGridTextBoxColumn();
            column.MappingName = name;
            // Header equals the column name; the four widths given by LoadProducts sum to 195
            // pixels inside the 232-pixel grid.
            column.HeaderText = name;
            column.Width = width;
            style.GridColumnStyles.Add(column);
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // As in the other toolbar, buttons are matched only by tooltip text.
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            // Set before opening the next screen; this form stays open and closes itself the next
            // time it is activated.
            this.WAIT = true;
            // A "picking" document leads to PickingTarget; any other type, including null, to
            // Finish with a null argument.
            if (this.service.CurrentDocument().type == "picking")
            {
                new PickingTarget().Show();
            }
            else
            {
                new Finish(null).Show();
            }
        }
    }
}
