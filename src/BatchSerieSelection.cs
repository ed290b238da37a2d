/*
 * A Windows Forms dialog lets the user pick lots or serial numbers of a product in a warehouse and
 * assign a quantity to each, capped by the product quantity. The constructor shows a loading label
 * and starts a timer, and the first tick fetches the list from Service and builds one row per
 * item. Checkbox and textbox handlers keep the selected and quantities dictionaries up to date,
 * keyed by the row index parsed from each control's name. Seleccionar validates the checked rows
 * and passes them to the service before closing. Validation messages reuse the loading label and
 * the timer, with operation set to "message" so that later ticks only hide the label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class BatchSerieSelection : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Panel container;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton seleccionarBnt;

        private Service service;
        /// <summary>
        /// Empty means the next tick loads data; "message" means the tick only hides the label.
        /// </summary>
        private string operation = "";
        private Product product;
        private List<BatchSerieNumber> items = new List<BatchSerieNumber>();
        private int productQuantity;
        private string productWarehouse;
        /// <summary>
        /// Keys are the indices of checked rows; the value 1 is never read.
        /// </summary>
        private Dictionary<int, int> selected = new Dictionary<int, int>();
        /// <summary>
        /// Row index to the quantity typed in that row's textbox.
        /// </summary>
        private Dictionary<int, int> quantities = new Dictionary<int, int>();
        /// <summary>
        /// Row index to the quantity the service reported for that item when the rows were built.
        /// </summary>
        private Dictionary<int, int> availableQuantities = new Dictionary<int, int>();

        public BatchSerieSelection(Product _product, string _warehouse, int _productQuantity)
        {
            InitializeComponent();

            this.service = new Service();
            this.product = _product;
            this.productQuantity = _productQuantity;
            this.productWarehouse = _warehouse;
            this.loading.Visible = true;
            this.loading.BringToFront();
            this.loading.Text = "Cargando...";

            // The fetch runs on the first tick, not in the constructor, so the constructor returns
            // with only the loading label shown.
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Interval = 1000; // 1 segundos
            this.timer.Enabled = true;
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchSerieSelection));
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.container = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.title = new System.Windows.Forms.Label();
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.seleccionarBnt = new System.Windows.Forms.ToolBarButton();
            this.container.SuspendLayout();
            this.SuspendLayout();
            // 
            // container
            // 
            this.container.BackColor = System.Drawing.Color.White;
            this.container.Controls.Add(this.loading);
            this.container.Controls.Add(this.title);
            this.container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.container.Location = new System.Drawing.Point(0, 24);
            this.container.Name = "container";
            this.container.Size = new System.Drawing.Size(238, 271);
            // 
            // loading
            // 
            this.loading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 156);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // title
            // 
            this.title.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Lotes/Series";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            this.toolbar.Buttons.Add(this.seleccionarBnt);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // seleccionarBnt
            // 
            this.seleccionarBnt.ImageIndex = 1;
            this.seleccionarBnt.ToolTipText = "Seleccionar";
            // 
            // BatchSerieSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.container);
            this.Controls.Add(this.toolbar);
            this.Name = "BatchSerieSelection";
            this.Text = "Lotes/Series";
            this.container.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabled at once so each enable gives exactly one tick.
            this.timer.Enabled = false;

            // Operation is never reset, so once any message has been shown, later ticks only hide
            // the label and never reload the list.
            if (this.operation == "message")
            {
                this.loading.SendToBack();
                this.loading.Visible = false;
                return;
            }

            try
            {
                // A manage_batch of 1 requests "LOTE"; any other value requests "SERIE".
                this.items = this.service.GetBatchSeries(this.product.itemcode, this.productWarehouse, (this.product.manage_batch == 1 ? "LOTE" : "SERIE"));

                if (this.items.Count == 0)
                {
                    this.loading.Text = "El producto no tiene lotes/series disponibles";
                    this.loading.Visible = true;
                    this.loading.BringToFront();
                    return;
                }

                this.loading.Visible = false;
                this.loading.SendToBack();
                this.LoadPanels();
            }
            catch (WMSConnectionException wmsex)
            {
                MessageBox.Show(wmsex.Message);
                this.loading.Text = "Fallo la carga del listado de lotes/series";
                this.loading.Visible = true;
                this.loading.BringToFront();
            }
            catch (Exception ex)
            {
                this.loading.Text = "Fallo la carga del listado de lotes/series: " + ex.Message;
                this.loading.Visible = true;
                this.loading.BringToFront();
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart by their tooltip text, so changing ToolTipText in
            // InitializeComponent breaks this dispatch.
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Seleccionar") this.seleccionar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void seleccionar_Click()
        {
            // Set before validation so the next tick hides whichever message below is shown, three
            // seconds later.
            this.operation = "message";

            if (this.selected.Keys.Count == 0)
            {
                this.loading.Text = "Debes seleccionar uno o mas lotes";
                this.loading.Visible = true;
                this.loading.BringToFront();
                this.timer.Interval = 3000; // 3 segundos
                this.timer.Enabled = true;
                return;
            }

            List<BatchSerieNumber> selectedItems = new List<BatchSerieNumber>();

            int sumq = 0;
            BatchSerieNumber item;
            foreach (int index in this.selected.Keys)
            {
                // Index is the row index from LoadPanels, which matches the position in items
                // because rows are built in list order.
                item = this.items[index];
                item.quantity = this.quantities[index];

                // Zero, negative or empty entries are rejected, and the loop stops at the first
                // row that fails.
                if (item.quantity <= 0)
                {
                    this.loading.Text = "Debes indicar una cantidad para el lote " + item.number;
                    this.loading.Visible = true;
                    this.loading.BringToFront();
                    this.timer.Interval = 3000; // 3 segundos
                    this.timer.Enabled = true;
                    return;
                }

                if (item.quantity > this.availableQuantities[index])
                {
                    this.loading.Text = "La cantidad del lote " + item.number + " no puede ser mayor a " + this.availableQuantities[index];
                    this.loading.Visible = true;
                    this.loading.BringToFront();
                    this.timer.Interval = 3000; // 3 segundos
                    this.timer.Enabled = true;
                    return;
                }

                sumq += item.quantity;
                selectedItems.Add(item);
            }

            // Only exceeding the product quantity is refused; a smaller total is accepted.
            // Example: with a product quantity of 5, rows of 3 and 3 sum to 6 and are rejected.
            if (sumq > this.productQuantity)
            {
                this.loading.Text = "La suma de la cantidad de los lotes o series seleccionados no puede ser mayor a " + this.productQuantity;
                this.loading.Visible = true;
                this.loading.BringToFront();
                this.timer.Interval = 3000; // 3 segundos
                this.timer.Enabled = true;
                return;
            }

            // Reached only when every checked row passed both checks and the total fits.
            this.service.SetBatchSerieTemp(selectedItems);
            this.Close();
        }

        private void LoadPanels()
        {
            // Rows are pre-filled greedily from qleft. Example: with a product quantity of 5 and
            // items holding 3 and 4, row 0 is checked with 3 (qleft becomes 2). Row 1 is checked
            // with min(4, 2) = 2 (qleft becomes 0). Any later rows are left unchecked with 0.
            int qleft = this.productQuantity;
            int i = 0;
            int y_position = 32; // posicion de inicio para el primer panel    

            Panel panel;
            CheckBox check;
            TextBox text;
            Label available;

            foreach (BatchSerieNumber item in this.items)
            {
                panel = new Panel();
                panel.BackColor = Color.LightGray;
                panel.Anchor = AnchorStyles.Right | AnchorStyles.Left;
                panel.Location = new Point(3, y_position);
                panel.Name = "panel" + i;
                panel.Size = new Size(this.Size.Width - 6, 22);

                // checkbox
                check = new CheckBox();
                // Attached before Checked is set below, so pre-checking a row runs the handler and
                // records it in selected.
                check.CheckedChanged += new EventHandler(this.check_CheckStateChanged);
                check.Location = new Point(3, 0);
                check.Anchor = AnchorStyles.Left;
                check.Name = "check" + i;
                check.Size = new Size(138, 22);
                check.TabIndex = 0;
                check.Text = item.number;

                if (qleft > 0)
                {
                    check.Checked = true;
                }

                // campo cantidad
                text = new TextBox();
                text.Location = new Point(147, 0);
                text.Anchor = AnchorStyles.Right | AnchorStyles.Left;
                text.Name = "text" + i;

                if (qleft > 0)
                {
                    // Takes the smaller of the item's quantity and what is still left.
                    text.Text = (item.quantity < qleft ? item.quantity : qleft).ToString();
                    qleft -= Convert.ToInt32(text.Text);
                }
                else
                {
                    text.Text = "0";
                }

                text.Size = new Size(23, 22);
                text.TabIndex = 5;
                // Attached only after the initial Text is set. If it fired earlier, its indexer
                // write would create the key, and the Add below would throw on the duplicate.
                text.TextChanged += new EventHandler(this.text_TextChanged);

                // cantidad disponible
                available = new Label();
                available.Location = new Point(175, 0);
                available.Anchor = AnchorStyles.Right | AnchorStyles.Left;
                available.Name = "available" + i;
                available.Text = item.quantity.ToString();
                available.Size = new Size(23, 22);
                available.TabIndex = 10;

                // agregamos los controles al panel
                panel.Controls.Add(check);
                panel.Controls.Add(text);
                panel.Controls.Add(available);

                // Keys use the same i as the control name suffix, which the handlers parse back.
                this.quantities.Add(i, Convert.ToInt32(text.Text));
                this.availableQuantities.Add(i, item.quantity);

                // agregamos el panel al container
                this.container.Controls.Add(panel);

                // calculo del nuevo espacio donde ira el siguiente panel
                y_position += 23 + 2;

                i += 1;
            }
        }

        private void text_TextChanged(object sender, EventArgs e)
        {
            TextBox textbox = sender as TextBox;
            // A name such as "text3" gives id 3.
            int id = Convert.ToInt32(textbox.Name.Replace("text", ""));

            // An empty box counts as 0, so seleccionar rejects it if the row is checked.
            if (string.IsNullOrEmpty(textbox.Text))
            {
                this.quantities[id] = 0;
                return;
            }

            int number = 0;

            try
            {
                number = Convert.ToInt32(textbox.Text);
            }
            catch (Exception)
            {
                // Unparseable or out-of-range text, such as "abc", throws and is replaced with
                // "1". Setting Text re-enters this handler, which also stores 1.
                textbox.Text = "1";
                number = 1;
            }

            this.quantities[id] = number;
        }

        private void check_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBox check = sender as CheckBox;
            // A name such as "check2" gives row 2.
            int select = Convert.ToInt32(check.Name.Replace("check", ""));
            if (check.Checked)
            {
                // Add throws on a duplicate key, so this depends on CheckedChanged alternating
                // between checked and unchecked for each box.
                this.selected.Add(select, 1);
                return;
            }
            this.selected.Remove(select);
        }
    }
}
