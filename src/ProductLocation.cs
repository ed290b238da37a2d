/*
 * Lets the user spread a product's read quantity across the storage locations of one warehouse,
 * for one side of a movement given by the target value ("FROM" or "TO"). The constructor reads
 * item code, name and batch/serie handling from the first row of the product list. It then starts
 * a timer whose tick queries locations from the service and draws the grid. Adding and removing
 * locations edit the product rows and lower or raise a remaining-quantity counter, which is a
 * single number or a per batch/serie dictionary. Saving is allowed only when that counter reaches
 * zero, and it sends the rows that have a location to the service. Picking documents get a
 * read-only grid.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class ProductLocation : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton guardarBtn;
        private System.Windows.Forms.ToolBarButton agregarBtn;
        private System.Windows.Forms.ToolBarButton eliminarBtn;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.DataGrid itemList;
        private System.Windows.Forms.TextBox quantityText;
        private System.Windows.Forms.Label quantityLabel;
        private System.Windows.Forms.Label productLabel;
        private System.Windows.Forms.ComboBox productList;
        private System.Windows.Forms.ComboBox locationList;
        private Service service = null;
        private DocumentItem document = null;
        private bool Loaded = false;
        /// <summary>
        /// The caller's list itself, not a copy: rows added, edited or removed here are visible to
        /// whoever passed it in.
        /// </summary>
        List<Product> product = null;
        string warehouse = null;
        string target = null;
        /// <summary>
        /// Locations returned by the last timer tick; replaced on every tick, so edits to its
        /// entries last only until the next reload.
        /// </summary>
        private List<StockLocation> items;
        private bool WAIT = false;
        private string productItemcode = null;
        private string productItemname = null;
        /// <summary>
        /// Quantity still without a location for products without batch/serie handling; saving
        /// needs it to be zero.
        /// </summary>
        private int productQuantity = 0;
        private bool manageBatchOrSerie = false;
        /// <summary>
        /// Quantity still without a location per batch/serie number, built lazily by
        /// renderProductList; a number whose remaining quantity reaches zero is removed, so an
        /// empty dictionary means everything is placed.
        /// </summary>
        private Dictionary<string, int> batchSerieQuantities = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductLocation));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.itemList = new System.Windows.Forms.DataGrid();
            this.quantityText = new System.Windows.Forms.TextBox();
            this.quantityLabel = new System.Windows.Forms.Label();
            this.title = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.guardarBtn = new System.Windows.Forms.ToolBarButton();
            this.agregarBtn = new System.Windows.Forms.ToolBarButton();
            this.eliminarBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.locationList = new System.Windows.Forms.ComboBox();
            this.productList = new System.Windows.Forms.ComboBox();
            this.productLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.productLabel);
            this.panel1.Controls.Add(this.productList);
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.itemList);
            this.panel1.Controls.Add(this.quantityText);
            this.panel1.Controls.Add(this.quantityLabel);
            this.panel1.Controls.Add(this.locationList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            //
            // loading
            //
            this.loading.Anchor = (System.Windows.Forms.AnchorStyles.Top)
            | (System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right);
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 108);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 160);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // itemList
            //
            this.itemList.Anchor = (System.Windows.Forms.AnchorStyles.Top)
            | (System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right);
            this.itemList.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.itemList.Location = new System.Drawing.Point(3, 108);
            this.itemList.Name = "itemList";
            this.itemList.Size = new System.Drawing.Size(232, 160);
            this.itemList.TabIndex = 6;
            //
            // quantityText
            //
            this.quantityText.Location = new System.Drawing.Point(109, 82);
            this.quantityText.Name = "quantityText";
            this.quantityText.Size = new System.Drawing.Size(126, 23);
            this.quantityText.TabIndex = 5;
            //
            // quantityLabel
            //
            this.quantityLabel.BackColor = System.Drawing.Color.Gainsboro;
            this.quantityLabel.Location = new System.Drawing.Point(3, 82);
            this.quantityLabel.Name = "quantityLabel";
            this.quantityLabel.Size = new System.Drawing.Size(100, 23);
            this.quantityLabel.Text = "Cantidad";
            //
            // title
            //
            this.title.Anchor = (System.Windows.Forms.AnchorStyles.Top)
            | (System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right);
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Ubicaciones";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // toolbar
            //
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.guardarBtn);
            this.toolbar.Buttons.Add(this.agregarBtn);
            this.toolbar.Buttons.Add(this.eliminarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            //
            // volverBtn
            //
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            //
            // guardarBtn
            //
            this.guardarBtn.ImageIndex = 1;
            this.guardarBtn.ToolTipText = "Guardar";
            //
            // agregarBtn
            //
            this.agregarBtn.ImageIndex = 2;
            this.agregarBtn.ToolTipText = "Agregar";
            //
            // eliminarBtn
            //
            this.eliminarBtn.ImageIndex = 3;
            this.eliminarBtn.ToolTipText = "Eliminar";
            //
            // icons
            //
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            //
            // locationList
            //
            this.locationList.Anchor = (System.Windows.Forms.AnchorStyles.Top)
            | (System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right);
            this.locationList.Location = new System.Drawing.Point(3, 56);
            this.locationList.Name = "locationList";
            this.locationList.Size = new System.Drawing.Size(232, 23);
            this.locationList.TabIndex = 3;
            //
            // productList
            //
            this.productList.Location = new System.Drawing.Point(3, 32);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 23);
            this.productList.TabIndex = 9;
            this.productList.Visible = false;
            //
            // productLabel
            //
            this.productLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top)
            | (System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right);
            this.productLabel.Location = new System.Drawing.Point(3, 33);
            this.productLabel.Name = "productLabel";
            this.productLabel.Size = new System.Drawing.Size(232, 22);
            this.productLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.productLabel.Visible = false;
            //
            // ProductLocation
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "ProductLocation";
            this.Text = "Ubicaciones";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Remaining quantity is the first row's stock_read minus location_quantity of every row.
        /// For example, stock_read 10 with rows holding 4 and 3 gives 3. Needs a non-empty list.
        /// </summary>
        private int SumQuantityByProduct()
        {
            var quantity = product[0].stock_read;
            foreach (var item in product)
            {
                quantity -= item.location_quantity;
            }

            return quantity;
        }
        /// <summary>
        /// Requires currentProduct to have at least one row, since its first row supplies item
        /// code, name and the batch/serie flags.
        /// </summary>
        public ProductLocation(List<Product> currentProduct, string selectedWarehouse, string positionsTarget)
        {
            InitializeComponent();
            service = new Service();
            document = service.CurrentDocument();
            product = currentProduct;
            warehouse = selectedWarehouse;
            target = positionsTarget;
            productItemcode = currentProduct[0].itemcode;
            productItemname = currentProduct[0].name;
            manageBatchOrSerie = currentProduct[0].manage_batch == 1 || currentProduct[0].manage_serie == 1;

            if (document.type != "picking")
            {
                guardarBtn.Visible = true;
                agregarBtn.Visible = true;
                eliminarBtn.Visible = true;

                // Products without batch/serie show one label with the unassigned total.
                // Batch/serie products instead get a combo listing each number with its own
                // remainder.
                if (!manageBatchOrSerie)
                {
                    productQuantity = SumQuantityByProduct();
                    productLabel.Text = productItemcode + ": " + productQuantity;
                    productLabel.Visible = true;
                }
                else
                {
                    renderProductList();
                    productList.Visible = true;
                }
            }
            else
            {
                guardarBtn.Visible = false;
                agregarBtn.Visible = false;
                eliminarBtn.Visible = false;
            }

            // Loading is deferred to the first tick so it runs from the message loop instead of
            // inside the constructor; the same timer is re-armed later to clear status messages.
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }
        /// <summary>
        /// Builds the per-number counters only on the first call; later calls reuse the dictionary
        /// that agregar_Click and eliminar_Click keep up to date and just refill the combo.
        /// </summary>
        private void renderProductList()
        {
            if (batchSerieQuantities == null)
            {
                batchSerieQuantities = new Dictionary<string, int>();

                foreach (var item in product)
                {
                    // A number's starting value is the batch_serie_quantity of the first row seen
                    // with it; each row then subtracts what it already has placed. Example: rows
                    // for L1 with quantity 5 and placed 2 and 3 leave 3, then 0, and L1 is
                    // dropped.
                    if (!batchSerieQuantities.ContainsKey(item.batch_serie_number))
                    {
                        batchSerieQuantities[item.batch_serie_number] = item.batch_serie_quantity;
                    }

                    batchSerieQuantities[item.batch_serie_number] = batchSerieQuantities[item.batch_serie_number] - item.location_quantity;

                    if (batchSerieQuantities[item.batch_serie_number] == 0)
                    {
                        batchSerieQuantities.Remove(item.batch_serie_number);
                    }
                }
            }

            productList.Items.Clear();
            foreach (var item in batchSerieQuantities.Keys)
            {
                // Shown as "L1 (3)" with the bare number as Value, which agregar_Click reads back.
                productList.Items.Add(new ComboboxItem { Text = item + " (" + batchSerieQuantities[item] + ")", Value = item });
            }
        }
        /// <summary>
        /// Runs once per enabling because it switches the timer off first. It fires at startup and
        /// again 3 seconds after any validation message, so each message is replaced by a fresh
        /// reload of locations and grid.
        /// </summary>
        private void timer_Tick(Object sender, EventArgs e)
        {
            timer.Enabled = false;

            try
            {
                // Picking only shows the existing assignments; no locations are queried and the
                // inputs are hidden.
                if (document.type == "picking")
                {
                    loading.Visible = false;
                    itemList.Visible = false;
                    locationList.Visible = false;
                    quantityLabel.Visible = false;
                    quantityText.Visible = false;
                    itemList.Visible = true;
                    RenderTable();
                    return;
                }

                // Incoming documents and the destination side of a transfer list every location in
                // the warehouse, while the other cases list only locations tied to this item code.
                if (document.type == "recepcion" || document.type == "entrada" || (document.type == "_transferencia_" && target == "TO"))
                {
                    items = service.GetLocationsByWarehouse(warehouse, null);
                }
                else
                {
                    items = service.GetLocationsByWarehouse(warehouse, productItemcode);
                }

                // With no locations the grid is hidden behind the message label, and the timer is
                // not re-armed.
                if (items.Count == 0)
                {
                    loading.Text = "La bodega no tiene ubicaciones disponibles";
                    loading.Visible = true;
                    itemList.Visible = false;
                    return;
                }

                itemList.Enabled = false;
                locationList.Items.Clear();

                foreach (var item in items)
                {
                    // Entries read like "(STK: 7) A-01" and carry the position as Value, which
                    // agregar_Click uses to find the matching entry in items.
                    locationList.Items.Add(new ComboboxItem { Text = "(STK: " + item.stock + ") " + item.position, Value = item.position });
                }

                loading.Visible = false;
                itemList.Enabled = true;
                itemList.Visible = true;
                RenderTable();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fallo la preparacion del listado de ubicaciones. Error: " + ex.Message);
                loading.Text = "Fallo la preparacion del listado de ubicaciones";
                loading.Visible = true;
                itemList.Visible = false;
            }
        }
        /// <summary>
        /// Buttons are told apart by their tooltip text, so renaming a tooltip silently disconnects
        /// its action.
        /// </summary>
        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver")
            {
                volver_Click();
                return;
            }

            if (e.Button.ToolTipText == "Guardar")
            {
                guardar_Click();
                return;
            }

            if (e.Button.ToolTipText == "Agregar")
            {
                agregar_Click();
                return;
            }

            if (e.Button.ToolTipText == "Eliminar")
            {
                eliminar_Click();
                return;
            }
        }
        private void volver_Click()
        {
            this.Close();
        }
        private void guardar_Click()
        {
            try
            {
                var valid = false;

                // Batch/serie products are complete when every number has been removed from the
                // dictionary; the others when the single counter is zero.
                if (manageBatchOrSerie)
                {
                    valid = batchSerieQuantities.Count == 0;
                }
                else
                {
                    valid = productQuantity == 0;
                }

                if (!valid)
                {
                    loading.Text = "La suma de la cantidad indicada en las ubicaciones debe ser igual a la cantidad leida del producto";
                    loading.Visible = true;
                    itemList.Visible = false;
                    // The message stays 3 seconds, then timer_Tick hides it and reloads the list.
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    return;
                }

                // Sends every row with a real location, "-" counting as none, whatever its
                // location_type; the form closes only if the call does not throw.
                service.AssignProductLocations(product.Where(p => !string.IsNullOrEmpty(p.location) && p.location != "-").ToList());

                this.Close();
            }
            catch (Exception err)
            {
                MessageBox.Show("Error:" + err.Message);
            }
        }
        private void agregar_Click()
        {
            try
            {

                // With no location selected, the cast gives null and the property access throws,
                // which ends in the outer error box.
                string position = (locationList.SelectedItem as ComboboxItem).Value.ToString();

                // A position not found in the current list makes the click do nothing.
                var positionSelected = items.Find(i => i.position == position);


                if (positionSelected == null)
                {
                    return;
                }

                var quantity = quantityText.Text;

                if (quantity.Length == 0)
                {
                    loading.Text = "Debes ingresar la cantidad";
                    loading.Visible = true;
                    itemList.Visible = false;
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    return;
                }

                try
                {
                    // Round-tripping through int normalises the box, for example " 007" becomes
                    // "7"; text that is not an integer shows the message instead.
                    int converted = Convert.ToInt32(quantity);
                    quantityText.Text = converted.ToString();
                }
                catch (Exception)
                {
                    loading.Text = "La cantidad debe ser un numero";
                    loading.Visible = true;
                    itemList.Visible = false;
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    return;
                }

                // The entered amount is stored in the location entry's stock field and used from
                // here on as the quantity to assign.
                positionSelected.stock = Convert.ToInt32(quantityText.Text);
                positionSelected.warehouse = warehouse;

                if (manageBatchOrSerie)
                {
                    // Needs a batch/serie to be selected in productList, otherwise the cast yields
                    // null and the call throws into the outer catch.
                    string batchSerie = (productList.SelectedItem as ComboboxItem).Value.ToString();

                    // Looks for a row of this number already at this position, or one with no
                    // location yet, so repeated adds to the same place accumulate on one row.
                    Product productBatchSerie = product.Find(p => p.batch_serie_number == batchSerie && (p.location == positionSelected.position || string.IsNullOrEmpty(p.location)));

                    // Amounts below zero or above the number's remainder are ignored without a
                    // message; zero passes and changes no quantities.
                    if (positionSelected.stock < 0 || positionSelected.stock > batchSerieQuantities[batchSerie])
                    {
                        return;
                    }

                    if (productBatchSerie != null)
                    {
                        var index = product.FindIndex(p => p.id == productBatchSerie.id);

                        product[index].location = positionSelected.position;
                        product[index].location_quantity += positionSelected.stock;
                        product[index].location_type = target;
                    }
                    else
                    {
                        // No reusable row: a new row is cloned from the first row of this number
                        // with a fresh id and linenum 0, placing just this amount.
                        var val = product.Find(p => p.batch_serie_number == batchSerie);
                        product.Add(new Product
                        {
                            id = Guid.NewGuid().ToString(),
                            batch_serie_expiration = val.batch_serie_expiration,
                            batch_serie_number = val.batch_serie_number,
                            batch_serie_quantity = val.batch_serie_quantity,
                            document_number = val.document_number,
                            document_type = val.document_type,
                            itemcode = val.itemcode,
                            linenum = 0,
                            location = positionSelected.position,
                            location_quantity = positionSelected.stock,
                            location_type = target,
                            manage_batch = val.manage_batch,
                            manage_serie = val.manage_serie,
                            name = val.name,
                            reference_number = val.reference_number,
                            sku = val.sku,
                            stock_document = val.stock_document,
                            stock_read = val.stock_read,
                            warehouse_destination = val.warehouse_destination,
                            warehouse_origin = val.warehouse_origin,
                            swap = val.swap
                        });
                    }

                    // Example: L1 has 5 left and 2 are placed, so it drops to 3 and the combo
                    // shows "L1 (3)". Reaching 0 removes L1 from the combo.
                    batchSerieQuantities[batchSerie] = batchSerieQuantities[batchSerie] - positionSelected.stock;

                    if (batchSerieQuantities[batchSerie] <= 0)
                    {
                        batchSerieQuantities.Remove(batchSerie);
                    }

                    renderProductList();
                }
                else
                {
                    // Takes the first row either at this position or without a location, so the
                    // first add fills the original unassigned row.
                    Product productPosition = product.Find(p => p.location == positionSelected.position || string.IsNullOrEmpty(p.location));

                    // Same silent bounds check as for batches, against the single remaining total.
                    if (positionSelected.stock < 0 || positionSelected.stock > productQuantity)
                    {
                        return;
                    }

                    if (productPosition != null)
                    {

                        var index = product.FindIndex(p => p.id == productPosition.id);

                        product[index].location = positionSelected.position;
                        product[index].location_quantity += positionSelected.stock;
                        product[index].location_type = target;
                    }
                    else
                    {
                        // Clones from the first row, so the new row inherits its item, document
                        // and warehouse fields.
                        var val = product[0];
                        product.Add(new Product
                        {
                            id = Guid.NewGuid().ToString(),
                            batch_serie_expiration = val.batch_serie_expiration,
                            batch_serie_number = val.batch_serie_number,
                            batch_serie_quantity = val.batch_serie_quantity,
                            document_number = val.document_number,
                            document_type = val.document_type,
                            itemcode = val.itemcode,
                            linenum = 0,
                            location = positionSelected.position,
                            location_quantity = positionSelected.stock,
                            location_type = target,
                            manage_batch = val.manage_batch,
                            manage_serie = val.manage_serie,
                            name = val.name,
                            reference_number = val.reference_number,
                            sku = val.sku,
                            stock_document = val.stock_document,
                            stock_read = val.stock_read,
                            warehouse_destination = val.warehouse_destination,
                            warehouse_origin = val.warehouse_origin,
                            swap = val.swap
                        });
                    }

                    // Example: 10 left and 4 added gives a label of "ITEM: 4"-style text with 6,
                    // that is item code followed by ": 6".
                    productQuantity -= positionSelected.stock;
                    productLabel.Text = productItemcode + ": " + productQuantity;
                }

                RenderTable();
            }
            catch (Exception err)
            {
                MessageBox.Show("Error:" + err.Message);
            }
        }
        private void eliminar_Click()
        {
            try
            {
                // Repeats GenerateTable's row filter and order so the grid's current row index
                // points at the same product row; the two filters must stay identical.
                var shownRows = product.Where(p => !string.IsNullOrEmpty(p.location) && p.location != "-" && p.location_type == target).ToList();
                Product productSelected = shownRows[itemList.CurrentRowIndex];

                if (manageBatchOrSerie)
                {
                    // A number already fully placed was dropped from the dictionary, so it is
                    // re-created at 0 before the quantity is handed back.
                    if (!batchSerieQuantities.ContainsKey(productSelected.batch_serie_number))
                    {
                        batchSerieQuantities[productSelected.batch_serie_number] = 0;
                    }

                    batchSerieQuantities[productSelected.batch_serie_number] = batchSerieQuantities[productSelected.batch_serie_number] + productSelected.location_quantity;

                    renderProductList();
                }
                else
                {
                    productQuantity += productSelected.location_quantity;
                    productLabel.Text = productItemcode + ": " + productQuantity;
                }

                // The row loses its location and quantity, which hides it from the grid and makes
                // it reusable by agregar_Click as an unassigned row.
                var index = product.FindIndex(p => p.id == productSelected.id);

                product[index].location = null;
                product[index].location_quantity = 0;

                // The row is deleted only if another row shares its batch/serie number, so one
                // cleared row per number is kept for later adds.
                if (product.Where(p => p.batch_serie_number == productSelected.batch_serie_number).Count() > 1)
                {
                    product.RemoveAt(index);
                }

                RenderTable();
            }
            catch (Exception err)
            {
                MessageBox.Show("Error:" + err.Message);
            }
        }
        /// <summary>
        /// A new table is built on each call from the current product rows; the column style is
        /// attached only on the first render, tracked by Loaded.
        /// </summary>
        private void RenderTable()
        {
            DataTable table = GenerateTable();
            DataView view = new DataView(table);

            if (!Loaded)
            {
                AddStyles();
                Loaded = true;
            }

            itemList.DataSource = view;
        }
        /// <summary>
        /// Gives column order and widths; the LOTE/SERIE column appears only when batch/serie is
        /// handled, as in GenerateTable.
        /// </summary>
        private void AddStyles()
        {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "Locations";

            if (manageBatchOrSerie)
            {
                DataGridTextBoxColumn iloteSerie = new DataGridTextBoxColumn();
                iloteSerie.MappingName = "LOTE/SERIE";
                iloteSerie.HeaderText = "LOTE/SERIE";
                iloteSerie.Width = 150;
                tableStyle.GridColumnStyles.Add(iloteSerie);
            }

            DataGridTextBoxColumn iQuantity = new DataGridTextBoxColumn();
            iQuantity.MappingName = "QTY";
            iQuantity.HeaderText = "QTY";
            iQuantity.Width = 90;
            tableStyle.GridColumnStyles.Add(iQuantity);

            DataGridTextBoxColumn iLocation = new DataGridTextBoxColumn();
            iLocation.MappingName = "UBICACION";
            iLocation.HeaderText = "UBICACION";
            iLocation.Width = 200;
            tableStyle.GridColumnStyles.Add(iLocation);

            DataGridTextBoxColumn iWarehouse = new DataGridTextBoxColumn();
            iWarehouse.MappingName = "BODEGA";
            iWarehouse.HeaderText = "BODEGA";
            iWarehouse.Width = 120;
            tableStyle.GridColumnStyles.Add(iWarehouse);

            itemList.TableStyles.Add(tableStyle);
        }
        /// <summary>
        /// All columns are read-only strings, so the grid only displays values and edits go through
        /// the toolbar buttons.
        /// </summary>
        private DataTable GenerateTable()
        {
            DataTable table = new DataTable("locations");

            if (manageBatchOrSerie)
            {
                DataColumn cLoteSerie = new DataColumn();
                cLoteSerie.DataType = System.Type.GetType("System.String");
                cLoteSerie.ColumnName = "LOTE/SERIE";
                cLoteSerie.Caption = "LOTE/SERIE";
                cLoteSerie.ReadOnly = true;
                table.Columns.Add(cLoteSerie);
            }

            DataColumn cQuantity = new DataColumn();
            cQuantity.DataType = System.Type.GetType("System.String");
            cQuantity.ColumnName = "QTY";
            cQuantity.Caption = "QTY";
            cQuantity.ReadOnly = true;
            table.Columns.Add(cQuantity);

            DataColumn cLocation = new DataColumn();
            cLocation.DataType = System.Type.GetType("System.String");
            cLocation.ColumnName = "UBICACION";
            cLocation.Caption = "UBICACION";
            cLocation.ReadOnly = true;
            table.Columns.Add(cLocation);

            DataColumn cWarehouse = new DataColumn();
            cWarehouse.DataType = System.Type.GetType("System.String");
            cWarehouse.ColumnName = "BODEGA";
            cWarehouse.Caption = "BODEGA";
            cWarehouse.ReadOnly = true;
            table.Columns.Add(cWarehouse);

            foreach (var item in product)
            {
                // Shows rows that have a real location and belong to this form's side of the
                // movement.
                if (!string.IsNullOrEmpty(item.location) && item.location != "-" && item.location_type == target)
                {
                    DataRow row = table.NewRow();

                    if (manageBatchOrSerie)
                    {
                        row["LOTE/SERIE"] = item.batch_serie_number;
                    }

                    row["QTY"] = item.location_quantity.ToString();
                    row["UBICACION"] = item.location;
                    // The origin warehouse is shown for "FROM"; any other target shows the
                    // destination warehouse.
                    row["BODEGA"] = target == "FROM" ? item.warehouse_origin : item.warehouse_destination;
                    table.Rows.Add(row);
                }

            }

            return table;
        }
    }
}
