/*
 * Collects products and label counts to print. Agregar validates the code and quantity, then
 * queues an "add" step on a 500 ms timer so the loading label shows before the SAP lookup runs.
 * The tick looks the code up, merges the count into an existing entry with the same itemcode or
 * appends a new one, and rebuilds the grid from the list. Eliminar removes the selected row by
 * index, and Continuar hands the list to PrintProductForm. The grid is regenerated from products
 * after every change, so list order and grid row order match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class PrintProduct : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label codeLbl;
        private System.Windows.Forms.TextBox codeTxt;
        private System.Windows.Forms.Label qtyLbl;
        private System.Windows.Forms.TextBox qtyTxt;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton agregarBtn;
        private System.Windows.Forms.ToolBarButton eliminarBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Timer timer;

        private Service service = new Service();
        /// <summary>
        /// Step for the next timer tick; only "add" is handled.
        /// </summary>
        private string operation;
        // id lleva la cantidad de etiquetas de cada producto (PrintProductForm la lee como LabelQuantity)
        private List<Product> products = new List<Product>();
        /// <summary>
        /// Parsed by agregar_Click and read by the tick it queues, so it holds the validated count
        /// between them.
        /// </summary>
        private int quantity;
        /// <summary>
        /// Guards AddStyles so the table style is added to the grid only once.
        /// </summary>
        private bool Loaded;
        private const string HELP = "Ingresa o lee el codigo del producto, la cantidad de etiquetas y presiona Agregar";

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintProduct));
            this.panel1 = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
            this.codeLbl = new System.Windows.Forms.Label();
            this.codeTxt = new System.Windows.Forms.TextBox();
            this.qtyLbl = new System.Windows.Forms.Label();
            this.qtyTxt = new System.Windows.Forms.TextBox();
            this.productList = new System.Windows.Forms.DataGrid();
            this.help = new System.Windows.Forms.Label();
            this.loading = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.agregarBtn = new System.Windows.Forms.ToolBarButton();
            this.eliminarBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.productList);
            this.panel1.Controls.Add(this.qtyTxt);
            this.panel1.Controls.Add(this.qtyLbl);
            this.panel1.Controls.Add(this.codeTxt);
            this.panel1.Controls.Add(this.codeLbl);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // title
            // 
            this.title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Imprimir Productos";
            this.title.TextAlign = ContentAlignment.TopCenter;
            // 
            // codeLbl
            // 
            this.codeLbl.Location = new System.Drawing.Point(3, 32);
            this.codeLbl.Name = "codeLbl";
            this.codeLbl.Size = new System.Drawing.Size(160, 18);
            this.codeLbl.Text = "Codigo";
            // 
            // codeTxt
            // 
            this.codeTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.codeTxt.Location = new System.Drawing.Point(3, 50);
            this.codeTxt.Name = "codeTxt";
            this.codeTxt.Size = new System.Drawing.Size(160, 23);
            this.codeTxt.TabIndex = 1;
            // 
            // qtyLbl
            // 
            this.qtyLbl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.qtyLbl.Location = new System.Drawing.Point(166, 32);
            this.qtyLbl.Name = "qtyLbl";
            this.qtyLbl.Size = new System.Drawing.Size(69, 18);
            this.qtyLbl.Text = "Cantidad";
            // 
            // qtyTxt
            // 
            this.qtyTxt.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.qtyTxt.Location = new System.Drawing.Point(166, 50);
            this.qtyTxt.Name = "qtyTxt";
            this.qtyTxt.Size = new System.Drawing.Size(69, 23);
            this.qtyTxt.TabIndex = 2;
            this.qtyTxt.Text = "1";
            // 
            // productList
            // 
            this.productList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.productList.Location = new System.Drawing.Point(3, 79);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 131);
            this.productList.TabIndex = 3;
            // 
            // help
            // 
            this.help.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 213);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 55);
            this.help.Text = HELP;
            // 
            // loading
            // 
            this.loading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 79);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 131);
            this.loading.Text = "Buscando producto...";
            this.loading.TextAlign = ContentAlignment.TopCenter;
            this.loading.Visible = false;
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.agregarBtn);
            this.toolbar.Buttons.Add(this.eliminarBtn);
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // agregarBtn
            // 
            this.agregarBtn.ImageIndex = 1;
            this.agregarBtn.ToolTipText = "Agregar";
            // 
            // eliminarBtn
            // 
            this.eliminarBtn.ImageIndex = 2;
            this.eliminarBtn.ToolTipText = "Eliminar";
            // 
            // continuarBtn
            // 
            this.continuarBtn.ImageIndex = 3;
            this.continuarBtn.ToolTipText = "Continuar";
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // PrintProduct
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "PrintProduct";
            this.Text = "Imprimir";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public PrintProduct()
        {
            InitializeComponent();
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // Renders the empty list so the grid shows its columns from the start.
            this.RenderTable();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopped first so that one click triggers one lookup.
            this.timer.Enabled = false;

            if (this.operation == "add")
            {
                this.operation = null;
                try
                {
                    string code = this.codeTxt.Text.Trim();
                    // The trimmed code is passed as both of the first two arguments.
                    Product product = this.service.GetProductInSap(code, code, null);
                    if (product == null)
                    {
                        this.help.Text = "El producto no existe en SAP";
                    }
                    else
                    {
                        // Entries are merged by itemcode, with the id field holding the running
                        // count as a string. An entry with id "3" plus a quantity of 2 becomes
                        // "5".
                        Product added = this.products.Find(p => p.itemcode == product.itemcode);
                        if (added != null)
                        {
                            added.id = (Convert.ToInt32(added.id) + this.quantity).ToString();
                        }
                        else
                        {
                            product.id = this.quantity.ToString();
                            this.products.Add(product);
                        }
                        this.RenderTable();
                        // Inputs reset only on success; after a failure the code stays in place
                        // for another try.
                        this.codeTxt.Text = "";
                        this.qtyTxt.Text = "1";
                        this.help.Text = HELP;
                    }
                }
                catch (WMSConnectionException ex)
                {
                    MessageBox.Show(ex.Message);
                    this.help.Text = "Fallo la busqueda del producto";
                }
                catch (Exception ex)
                {
                    this.help.Text = "Fallo la busqueda del producto: " + ex.Message;
                }
                // Runs after every outcome. Focus returns to the code box, ready for the next
                // entry.
                this.loading.Visible = false;
                this.codeTxt.Focus();
            }
        }

        /// <summary>
        /// Buttons are told apart by ToolTipText, so changing a tooltip also changes which action
        /// runs.
        /// </summary>
        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
            }
            else if (e.Button.ToolTipText == "Agregar")
            {
                this.agregar_Click();
            }
            else if (e.Button.ToolTipText == "Eliminar")
            {
                this.eliminar_Click();
            }
            else if (e.Button.ToolTipText == "Continuar")
            {
                this.continuar_Click();
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void agregar_Click()
        {
            if (this.codeTxt.Text.Trim().Length == 0)
            {
                this.help.Text = "Debes ingresar o leer el codigo del producto";
                return;
            }
            // Rejects text that is not an integer and any count of zero or less. For example,
            // "abc" and "0" fail, while "5" passes and is kept in quantity.
            if (!int.TryParse(this.qtyTxt.Text.Trim(), out this.quantity) || this.quantity <= 0)
            {
                this.help.Text = "La cantidad ingresada debe ser un numero entero mayor a 0";
                return;
            }

            this.loading.Text = "Buscando producto...";
            this.loading.Visible = true;
            this.operation = "add";
            this.timer.Interval = 500;
            this.timer.Enabled = true;
        }

        private void eliminar_Click()
        {
            // Grid rows are generated from products in list order, so the row index is used as the
            // list index. The range check covers -1 for no selection and an empty list.
            int row = this.productList.CurrentRowIndex;
            if (row < 0 || row >= this.products.Count)
            {
                this.help.Text = "Debes seleccionar un producto de la lista";
                return;
            }
            this.products.RemoveAt(row);
            this.RenderTable();
        }

        private void continuar_Click()
        {
            if (this.products.Count == 0)
            {
                this.help.Text = "Debes agregar al menos un producto";
                return;
            }
            // Receives the collected list, with each entry's id holding its label count.
            PrintProductForm print = new PrintProductForm(this.products);
            print.Show();
        }

        /// <summary>
        /// Styles are attached on the first call. Each call then binds a freshly built table, with
        /// AllowNew off so the grid shows no row for new entries.
        /// </summary>
        private void RenderTable()
        {
            if (!this.Loaded)
            {
                this.AddStyles();
                this.Loaded = true;
            }
            this.productList.DataSource = new DataView(this.GenerateTable()) { AllowNew = false };
        }

        private void AddStyles()
        {
            // MappingName must equal the DataTable name set in GenerateTable, or the columns and
            // widths below are not applied.
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "products";
            string[] columns = { "CODIGO", "DESCRIPCION", "CANTIDAD" };
            // Widths per column, 195 in total for the 232-wide grid.
            int[] widths = { 50, 85, 60 };
            for (int i = 0; i < columns.Length; i++)
            {
                DataGridTextBoxColumn column = new DataGridTextBoxColumn();
                column.MappingName = columns[i];
                column.HeaderText = columns[i];
                column.Width = widths[i];
                tableStyle.GridColumnStyles.Add(column);
            }
            this.productList.TableStyles.Add(tableStyle);
        }

        private DataTable GenerateTable()
        {
            // Builds read-only string columns and one row per product; CANTIDAD shows the id
            // field, which carries the count.
            DataTable table = new DataTable("products");
            foreach (string name in new string[] { "CODIGO", "DESCRIPCION", "CANTIDAD" })
            {
                DataColumn column = new DataColumn(name, typeof(string));
                column.ReadOnly = true;
                table.Columns.Add(column);
            }
            foreach (Product product in this.products)
            {
                DataRow row = table.NewRow();
                row["CODIGO"] = product.itemcode;
                row["DESCRIPCION"] = product.name;
                row["CANTIDAD"] = product.id;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
