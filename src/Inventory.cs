/*
 * Shows the lines of the service's current document in a DataGrid and opens other forms to read,
 * locate, delete, split or send them. Loading is deferred: the Activated handler and the row
 * actions set the operation field to "loading" or "message" and enable the timer. On its tick the
 * timer turns itself off, then either fetches and rebinds the products or just brings the grid
 * back after a message. Toolbar visibility, grid columns and row filtering all branch on
 * document.type, and for "_transferencia_" a combo box switches the target field between the FROM
 * and TO sides. Row actions look up productsToShow by the grid's current row index, so that list
 * must stay in step with the rows GenerateTable adds, and AddStyles must use the column names
 * GenerateTable creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public partial class Inventory : Form
    {
        /// <summary>
        /// Every line of the document as last fetched from the service or as edited locally by
        /// eliminar_Click; the grid may show only part of it.
        /// </summary>
        private List<Product> products = new List<Product>();
        private Service service;
        /// <summary>
        /// State read by timer_Tick: "loading" rebuilds the grid, "message" restores it after a
        /// notice in the loading label, and null means nothing is pending.
        /// </summary>
        private string operation = null;
        /// <summary>
        /// Side of a transfer being shown, "FROM" or "TO". Only the "_transferencia_" combo box
        /// changes it, so every other type keeps "FROM".
        /// </summary>
        private string target = "FROM";
        /// <summary>
        /// Fetched once in the constructor. Every type-dependent branch in this class reads its
        /// type, and the send, undo and location actions also use its entry, number and warehouses.
        /// </summary>
        private DocumentItem document = null;
        /// <summary>
        /// Marks that AddStyles has run, so the table style is added to the grid only once per
        /// form.
        /// </summary>
        private bool Loaded = false;
        /// <summary>
        /// When true, the next "loading" tick refetches from the service instead of reusing the
        /// cached products list; the Activated handler sets it and timer_Tick clears it.
        /// </summary>
        private bool reload = false;
        /// <summary>
        /// Lines in the same order as the current grid rows, rebuilt by every GenerateTable call,
        /// so productList.CurrentRowIndex can index it directly.
        /// </summary>
        private List<Product> productsToShow = new List<Product>();
        /// <summary>
        /// Cache of transitory location codes, filled on first use by IsTransitoryLocation.
        /// </summary>
        private List<string> transitoryLocations;
        /// <summary>
        /// Builds the controls, reads the current document and sets the title and toolbar per type.
        /// It loads no products itself; the first load starts when the Activated handler enables
        /// the timer.
        /// </summary>
        public Inventory()
        {
            InitializeComponent();
            this.service = new Service();
            loading.Visible = true;
            productList.Visible = false;
            this.document = this.service.CurrentDocument();
            limpiarBtn.Visible = false;
            // A type not listed here keeps the designer defaults: every toolbar button visible
            // except limpiarBtn, which is hidden just above, and an empty title.
            switch (document.type)
            {
                // "recepcion" and "reservacion" share a title and are treated alike elsewhere, for
                // example in enviar_Click and the TOTAL column.
                case "recepcion":
                case "reservacion":
                    this.title.Text = "RECEPCION N° "+document.doc_num.ToString();
                    stockBtn.Visible = false;
                    break;
                // Only this type shows the side selector. The grid moves down 29 pixels, from y 32
                // to 61, and loses the same 29 pixels of height, from 236 to 207, so the combo box
                // at y 32 fits above it.
                case "_transferencia_":
                    this.title.Text = "TRANSFERENCIA";
                    this.productList.Location = new System.Drawing.Point(3, 61);
                    this.productList.Size = new System.Drawing.Size(232, 207);
                    this.targetProduct.Visible = true;
                    targetProduct.Items.Clear();
                    targetProduct.Items.Add(new ComboboxItem { Text = "Origen", 
                        Value = "FROM" });
                    targetProduct.Items.Add(new ComboboxItem { Text = "Destino", 
                        Value = "TO" });
                    // The index is set before the handler is attached, so selecting "Origen" here
                    // does not start a load; target already starts as "FROM" to match.
                    targetProduct.SelectedIndex = 0;
                    targetProduct.SelectedIndexChanged += new
                        EventHandler(this.targetProduct_SelectedIndexChanged);
                    bodegaBtn.Visible = false;
                    stockBtn.Visible = true;
                    cambiarBtn.Visible = false;
                    // limpiarBtn (tooltip "Deshacer") is shown only for this type, so
                    // deshacer_Click is reachable only here.
                    limpiarBtn.Visible = true;
                    break;
                case "despacho":
                    this.title.Text = "DESPACHO N° "+document.doc_num.ToString();
                    stockBtn.Visible = true;
                    break;
                case "produccion":
                    this.title.Text = "PRODUCCION N° "+document.doc_num.ToString();
                    cambiarBtn.Visible = false;
                    locationBtn.Visible = true;
                    bodegaBtn.Visible = true;
                    eliminarBtn.Visible = true;
                    stockBtn.Visible = false;
                    cambiarBtn.Visible = false;
                    loteBtn.Visible = true;
                    break;
                case "picking":
                    this.title.Text = "PICKING N° "+document.doc_num.ToString();
                    locationBtn.Visible = false;
                    bodegaBtn.Visible = false;
                    eliminarBtn.Visible = false;
                    stockBtn.Visible = false;
                    cambiarBtn.Visible = false;
                    loteBtn.Visible = false;
                    break;
                case "transferencia":
                    this.title.Text = "P. TRANSFERENCIA N° "+document.doc_num.ToString();
                    bodegaBtn.Visible = false;
                    stockBtn.Visible = true;
                    cambiarBtn.Visible = false;
                    eliminarBtn.Visible = false;
                    loteBtn.Visible = false;
                    locationBtn.Visible = false;
                    break;
                case "picking_ot":
                    this.title.Text = "PICKING OT N° "+document.doc_num.ToString();
                    locationBtn.Visible = true;
                    bodegaBtn.Visible = false;
                    eliminarBtn.Visible = true;
                    stockBtn.Visible = false;
                    cambiarBtn.Visible = false;
                    loteBtn.Visible = true;
                    break;
                case "entrada":
                    this.title.Text = "ENTRADA";
                    stockBtn.Visible = false;
                    cambiarBtn.Visible = false;
                    break;
                case "salida":
                    this.title.Text = "SALIDA";
                    stockBtn.Visible = false;
                    cambiarBtn.Visible = false;
                    break;
            }
            // The Tick handler is attached once here. Each caller sets the interval it wants
            // before enabling the timer.
            timer.Tick += new EventHandler(this.timer_Tick);
        }

        /// <summary>
        /// Switches the displayed side of a "_transferencia_" document. Reading, location,
        /// warehouse, stock, send and delete buttons stay visible only on the FROM side. A
        /// "loading" tick then rebuilds the grid; reload is not set, so the cached products are
        /// filtered again by the new target and the service is called only if the list is empty.
        /// </summary>
        private void targetProduct_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // A null SelectedItem makes this throw, and the catch below reports it in a
                // message box.
                this.target = (this.targetProduct.SelectedItem as ComboboxItem).Value.ToString();
                this.leerBtn.Visible = this.target == "FROM";
                this.locationBtn.Visible = this.target == "FROM";
                this.bodegaBtn.Visible = this.target == "FROM";
                this.stockBtn.Visible = this.target == "FROM";
                this.enviarBtn.Visible = this.target == "FROM";
                this.eliminarBtn.Visible = this.target == "FROM";
                this.operation = "loading";
                // The interval is not set here, so the tick uses whatever value the timer last
                // had.
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs one deferred step for each time the timer is enabled. Turning the timer off first
        /// makes every enable a one-shot, so no second tick arrives while the service is being
        /// called or a message box is open.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                timer.Enabled = false;
                if (this.operation == "loading")
                {
                    try
                    {
                        // The service is called only when nothing is cached or reload was
                        // requested by the Activated handler. Local edits from eliminar_Click
                        // leave reload false, so the edited list is shown as it is.
                        if (products == null || products.Count == 0 || this.reload == true)
                        {
                            this.products = this.service.GetProducts(document.doc_entry.ToString(), document.type);
                            this.reload = false;
                        }
                        // GenerateTable also refreshes productsToShow, so row lookups match the
                        // rows bound just below.
                        var dt = this.GenerateTable(this.products);
                        var dv = new DataView(dt);
                        // The style is added only on the first successful load. Later loads
                        // replace only the DataSource, and the style stays in the grid's
                        // TableStyles collection.
                        if (this.Loaded == false)
                        {
                            this.AddStyles();
                            this.Loaded = true;
                        }
                        this.productList.DataSource = dv;
                        loading.Visible = false;
                        productList.Visible = true;

                        this.operation = null;
                    }
                    catch (WMSConnectionException ex)
                    {
                        // Set before the dialog so the Activated event raised when the message box
                        // closes is skipped once, instead of starting another load that could fail
                        // the same way and show the box again.
                        _ignoreGotFocus = true;
                        MessageBox.Show(ex.Message);
                        loading.Text = "No lograron cargarse los productos del documento";
                        loading.Visible = true;
                        productList.Visible = false;
                        this.operation = null;
                    }
                    catch (Exception ex)
                    {
                        // Other failures are shown in the label rather than a dialog, so no extra
                        // activation follows and no skip flag is needed.
                        this.loading.Text = "No lograron cargarse los productos del documento: " + ex.Message;
                        this.loading.Visible = true;
                        productList.Visible = false;
                        this.operation = null;
                    }
                }
                else if (this.operation == "message")
                {
                    loading.Visible = false;
                    productList.Visible = true;
                    this.operation = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        /// <summary>
        /// Dispatches on ToolTipText, so each button's tooltip must match one of these strings
        /// exactly; limpiarBtn's tooltip is "Deshacer". Exceptions that reach this level are
        /// swallowed without notice, though most handlers catch their own.
        /// </summary>
        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            try
            {
                if (e.Button.ToolTipText == "Volver")
                {
                    this.volver_Click();
                }
                else if (e.Button.ToolTipText == "Leer")
                {
                    this.leer_Click();
                }
                else if (e.Button.ToolTipText == "Ubicacion")
                {
                    this.ubicaciones_Click();
                }
                else if (e.Button.ToolTipText == "Bodega")
                {
                    this.bodega_Click();
                }
                else if (e.Button.ToolTipText == "Stock")
                {
                    this.stock_Click();
                }
                else if (e.Button.ToolTipText == "Enviar")
                {
                    this.enviar_Click();
                }
                else if (e.Button.ToolTipText == "Eliminar")
                {
                    this.eliminar_Click();
                }
                else if (e.Button.ToolTipText == "Cambiar")
                {
                    this.cambiar_Click();
                }
                else if (e.Button.ToolTipText == "Lote")
                {
                    this.lote_Click();
                }
                else if (e.Button.ToolTipText == "Deshacer")
                {
                    this.deshacer_Click();
                }
            }
            catch
            {
            }

        }

        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Picks the reading form by document type. "_transferencia_" passes only origin-side
        /// lines, while "transferencia" and "picking" pass every line to LocationReader with the
        /// same other arguments. All other types use ReaderCodeBar. Each form is shown without
        /// blocking, and when this form is activated again the Activated handler reloads the
        /// products from the service.
        /// </summary>
        private void leer_Click()
        {
            try
            {
                if (document.type == "_transferencia_")
                {
                    // Origin-side lines are those with an empty or "FROM" location_type; lines
                    // added for the destination side carry "TO" and are left out.
                    List<Product> read = this.products.Where(p => string.IsNullOrEmpty(p.location_type) || p.location_type == "FROM").ToList();
                    LocationReader read_form = new LocationReader(read, null, null, true, new List<Product>());
                    read_form.Show();
                    return;
                }
                if (document.type == "transferencia")
                {
                    LocationReader read_form = new LocationReader(this.products, null, null, true, new List<Product>());
                    read_form.Show();
                    return;
                }
                if (document.type == "picking")
                {
                    LocationReader read_form = new LocationReader(this.products, null, null, true, new List<Product>());
                    read_form.Show();
                    return;
                }
                ReaderCodeBar read_form1 = new ReaderCodeBar(this.products, null);
                read_form1.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        /// <summary>
        /// Chooses the closing step. Reception types always go to RecepcionFolioForm. "entrada",
        /// "salida" and "_transferencia_" skip the difference check, so their list stays empty and
        /// they reach Finish. Any other type with differing lines goes to Send. With no
        /// differences, "picking" goes to PickingTarget and the rest to Finish. Example: a
        /// "despacho" with two differing lines opens Send with those two.
        /// </summary>
        private void enviar_Click()
        {
            try
            {
                List<Product> diferencia = new List<Product>();
                if (document.type == "reservacion" || document.type == "recepcion")
                {
                    RecepcionFolioForm recepcionFolio = new RecepcionFolioForm();
                    recepcionFolio.Show();
                    return;
                }
                // The service is asked only for these types; if it returns null, Count below
                // throws and the catch shows the generic error.
                if (document.type != "entrada" && document.type != "salida" && document.type != "_transferencia_")
                {
                    diferencia = this.service.GetProductsWithDifference
                        (document.doc_entry.ToString(), document.type);
                }
                if (diferencia.Count > 0 && document.type != "entrada" && 
                    document.type != "salida" && document.type != "_transferencia_")
                {
                    Send send = new Send(diferencia);
                    send.Show();
                    return;
                }
                if (document.type == "picking")
                {
                    PickingTarget target = new PickingTarget();
                    target.Show();
                    return;
                }
                Finish finish = new Finish(null);
                finish.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the warehouse form for the selected row. Transfer types return at once, since
        /// their warehouses are fixed by the document.
        /// </summary>
        private void bodega_Click()
        {
            if (document.type == "_transferencia_" || document.type == "transferencia")
            {
                return;
            }
            try
            {
                // The grid row index maps straight onto productsToShow because GenerateTable adds
                // one row per element in the same order. An index outside the list throws, and the
                // catch shows the select-a-product notice.
                Product product = productsToShow[productList.CurrentRowIndex];
                // A line whose itemcode equals the document's own itemcode is refused with the
                // notice below, and the grid returns after one second.
                if (product.itemcode == document.itemcode)
                {
                    productList.Visible = false;
                    loading.Text = "No es posible cambiar la bodega del producto de la OT";
                    loading.Visible = true;
                    this.operation = "message";
                    timer.Interval = 1000;
                    timer.Enabled = true;
                    return;
                }
                ProductWarehouse productWarehouse = new ProductWarehouse(product);
                productWarehouse.Show();
            }
            catch (Exception)
            {
                productList.Visible = false;
                loading.Text = "Debes seleccionar un producto de la lista";
                loading.Visible = true;
                this.operation = "message";
                timer.Interval = 1000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the stock form for the selected row, choosing the warehouse from which to show
        /// stock.
        /// </summary>
        private void stock_Click()
        {
            try
            {
                Product product = null;
                ProductStock productStock = null;
                if (document.type == "_transferencia_" 
                    || document.type == "transferencia")
                {
                    // On the "TO" side the destination warehouse is used, otherwise the origin.
                    // For "transferencia" the combo box is never shown, so target stays "FROM" and
                    // the origin warehouse is always used.
                    product = productsToShow[productList.CurrentRowIndex];
                    productStock = new ProductStock(product, 
                        target == "FROM" ? product.warehouse_origin 
                        : product.warehouse_destination);
                }
                else
                {
                    product = productsToShow[productList.CurrentRowIndex];
                    // Non-transfer lines carry a single warehouse in warehouse_destination, the
                    // same field GenerateTable shows as BODEGA.
                    productStock = new ProductStock(product, product.warehouse_destination);
                }
                productStock.Show();
            }
            catch (Exception)
            {
                productList.Visible = false;
                loading.Text = "Debes seleccionar un producto de la lista";
                loading.Visible = true;
                this.operation = "message";
                timer.Interval = 1000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Deletes or resets the selected line, then schedules a "loading" tick without reload, so
        /// the grid is rebuilt from the locally edited list.
        /// </summary>
        private void eliminar_Click()
        {
            if (document.type == "picking" || document.type == "transferencia")
            {
                return;
            }
            try
            {
                // "entrada" and "salida" delete one line in the service and drop the local line
                // with the same id. If no id matches, FindIndex gives -1, RemoveAt throws and the
                // catch shows its notice.
                if(document.type == "entrada" || document.type == "salida")
                {
                    Product deleteProduct = this.productsToShow[this.productList.CurrentRowIndex];
                    this.service.RemoveProductInOut(deleteProduct);
                    this.products.RemoveAt(this.products.FindIndex(p => p.id == deleteProduct.id));
                    this.productList.Visible = false;
                    this.loading.Text = "Cargando...";
                    this.loading.Visible = true;
                    this.operation = "loading";
                    timer.Interval = 1000;
                    timer.Enabled = true;
                    return;
                }
                // For "_transferencia_" the service removes the transfer line, and locally the
                // first line with the same itemcode is removed, not a match by id.
                if(document.type == "_transferencia_")
                {
                    Product deleteProduct = this.productsToShow[this.productList.CurrentRowIndex];
                    this.service.RemoveProductTransfer(deleteProduct);
                    this.products.RemoveAt(this.products.FindIndex(p => p.itemcode == deleteProduct.itemcode));
                    this.productList.Visible = false;
                    this.loading.Text = "Cargando...";
                    this.loading.Visible = true;
                    this.operation = "loading";
                    timer.Interval = 1000;
                    timer.Enabled = true;
                    return;
                }
                // Other types: every line of the selected item is deleted in the service one id at
                // a time, then a single fresh line built from the selected product is added back,
                // so the item stays listed with nothing read.
                Product product = this.productsToShow[this.productList.CurrentRowIndex];
                foreach (Product pRemove in this.products)
                {
                    if(pRemove.itemcode == product.itemcode)
                    {
                        this.service.RemoveProductInDocumentById(pRemove.id);
                    }
                }
                // Filtering into a new list after the loop keeps this.products unchanged while the
                // foreach above is enumerating it.
                this.products = this.products.Where(p => p.itemcode != product.itemcode).ToList();
                // product is the same object that was in products before the filter, so clearing
                // its read, batch and location data and adding it back leaves one line showing
                // LEIDO 0.
                product.batch_serie_expiration = null;
                product.batch_serie_number = null;
                product.batch_serie_quantity = 0;
                product.location = null;
                product.location_quantity = 0;
                // "_transferencia_" returned earlier, so on this path the type is always set to
                // "TO".
                product.location_type = document.type == "_transferencia_" ? "FROM" : "TO";
                product.stock_read = 0;
                service.AddProduct(product);
                this.products.Add(product);
                productList.Visible = false;
                loading.Text = "Cargando...";
                loading.Visible = true;
                this.operation = "loading";
                timer.Interval = 1000;
                timer.Enabled = true;

            }
            catch (Exception)
            {
                productList.Visible = false;
                loading.Text = "Debes seleccionar un producto de la lista";
                loading.Visible = true;
                this.operation = "message";
                timer.Interval = 1000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Checks a code against the transitory locations, loading the list from the service on
        /// first use and reusing the cached list afterwards.
        /// </summary>
        private bool IsTransitoryLocation(string LocationCode)
        {
            if(this.transitoryLocations == null)
            {
                this.transitoryLocations = this.service.GetTransientLocationsLocal();
            }
            return transitoryLocations.Contains(LocationCode);
        }

        /// <summary>
        /// Opens the location form once at least one line has been read; the check counts reads
        /// across all lines, not just those currently shown.
        /// </summary>
        private void ubicaciones_Click()
        {
            try
            {
                List<Product> readedProducts = new List<Product>();
                foreach (Product p1 in this.products)
                {
                    if (p1.stock_read != 0)
                    {
                        readedProducts.Add(p1);
                    }
                }
                if (readedProducts.Count == 0)
                {
                    productList.Visible = false;
                    loading.Text = "Primero debes leer stock de uno o mas productos";
                    loading.Visible = true;
                    this.operation = "message";
                    timer.Interval = 1000;
                    timer.Enabled = true;
                    return;
                }
                if (document.type == "transferencia" || document.type == "_transferencia_")
                {
                    if (document.type == "_transferencia_")
                    {
                        // For "_transferencia_", the destination-side lines are the ones to be
                        // given locations in the target warehouse.
                        List<Product> forAssignment =
                            this.products.Where(p => p.location_type == "TO").ToList();
                        // Origin lines at a transitory location are excluded when their item has a
                        // destination line with no quantity placed yet. Example: item A read from
                        // transitory location T1 with a TO line at location_quantity 0 is
                        // excluded; if that TO line had 5 placed, it would not be.
                        List<Product> excludedLocations = this.products.Where(p => 
                            p.location_type == "FROM"
                            && IsTransitoryLocation(p.location)
                            && forAssignment.Exists(x => x.itemcode == p.itemcode && x.location_quantity == 0)).ToList();
                        LocationReader location_form = new LocationReader(forAssignment,
                            document.target_warehouse, "TO", false, 
                            excludedLocations);
                        location_form.Show();
                    }
                    else
                    {
                        // "transferencia" passes only its destination-side lines, with nothing
                        // excluded.
                        List<Product> existingLocations = this.products.Where(p => p.location_type == "TO").ToList();
                        LocationReader location_form = new LocationReader(existingLocations,
                             document.target_warehouse, "TO", false,
                             new List<Product>());
                        location_form.Show();
                    }
                }
                else
                {
                    // Every other type passes all lines with no warehouse and an empty exclusion
                    // list.
                    LocationReader location_form = new LocationReader(products,
                        null, "TO", false, new List<Product>());
                    location_form.Show();
                }
            }
            catch (WMSConnectionException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the batch/series form for the selected item's read lines. "transferencia" returns
        /// at once.
        /// </summary>
        private void lote_Click()
        {
            if (document.type == "transferencia")
            {
                return;
            }
            try
            {
                Product selectedProduct = productsToShow[productList.CurrentRowIndex];
                List<Product> readedProducts = new List<Product>();
                // Collects every read line of the selected item, since one item can be split over
                // several lines by location or batch. Example: an item read into two batches gives
                // two lines here.
                foreach (Product p1 in this.products)
                {
                    if (p1.stock_read != 0 && p1.itemcode == selectedProduct.itemcode)
                    {
                        readedProducts.Add(p1);
                    }
                }
                if (readedProducts.Count == 0)
                {
                    productList.Visible = false;
                    loading.Text = "Primero debes leer stock del producto seleccionado";
                    loading.Visible = true;
                    this.operation = "message";
                    timer.Interval = 1000;
                    timer.Enabled = true;
                    return;
                }
                // The first collected line decides whether the item uses batches or series; the
                // flags are taken to be the same for all lines of one item.
                if (readedProducts[0].manage_batch == 0 && readedProducts[0].manage_serie == 0)
                {
                    productList.Visible = false;
                    loading.Text = "El producto seleccionado no es gestionado por lotes o series";
                    loading.Visible = true;
                    this.operation = "message";
                    timer.Interval = 1000;
                    timer.Enabled = true;
                    return;
                }
                BatchsSeries batchsSeries = new BatchsSeries(readedProducts);
                batchsSeries.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the alternative-product form for the selected row. Transfer and picking types
        /// return at once, matching the constructor, which hides cambiarBtn for "_transferencia_",
        /// "picking" and "transferencia".
        /// </summary>
        private void cambiar_Click()
        {
            if (document.type == "_transferencia_" || document.type=="picking" || document.type == "transferencia")
            {
                return;
            }
            try
            {
                Product product = productsToShow[productList.CurrentRowIndex];
                ProductAlternative productAlternative = new ProductAlternative(product);
                productAlternative.Show();
            }
            catch (Exception)
            {
                productList.Visible = false;
                loading.Text = "Debes seleccionar un producto de la lista";
                loading.Visible = true;
                this.operation = "message";
                timer.Interval = 1000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Asks the service to remove the whole transfer document and closes the form on success. A
        /// failure leaves the form open and shows a notice for one second.
        /// </summary>
        private void deshacer_Click()
        {
            try
            {
                productList.Visible = false;
                loading.Text = "Eliminando transferencia...";
                loading.Visible = true;
                this.service.RemoveTransfer(document);
                Close();
            }
            catch (Exception)
            {
                productList.Visible = false;
                loading.Text = "Debes seleccionar un producto de la lista";
                loading.Visible = true;
                this.operation = "message";
                timer.Interval = 1000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// One-shot flag: when set, the next activation only clears it and returns. Only the
        /// connection-error path in timer_Tick sets it.
        /// </summary>
        private bool _ignoreGotFocus = false;

        /// <summary>
        /// Wired to the form's Activated event, so it runs when the form first becomes active and
        /// every time it regains activation, for example after a child form or dialog closes. If
        /// the service reports no pending document, the form closes. Otherwise a reload is forced
        /// one second later so changes made while another form was active are fetched again.
        /// </summary>
        private void Inventory_GotFocus(object sender, EventArgs e)
        {
            try
            {
                if (_ignoreGotFocus)
                {
                    _ignoreGotFocus = false;
                    return;
                }
                if (!this.service.pendientDocument())
                {
                    this.Close();
                    return;
                }
                productList.Visible = false;
                loading.Text = "Cargando...";
                loading.Visible = true;
                this.operation = "loading";
                this.reload = true;
                timer.Interval = 1000;
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the grid's column styles. Each MappingName must match a column name created by
        /// GenerateTable for the same document type; widths are in pixels.
        /// </summary>
        private void AddStyles()
        {
            var tablestyle = new DataGridTableStyle();
            tablestyle.MappingName = "Products";
            // "picking" and "transferencia" put the location first, since those types list lines
            // by location.
            if (document.type == "picking" || document.type == "transferencia")
            {
                DataGridTextBoxColumn ubicacionColumn = new DataGridTextBoxColumn();
                ubicacionColumn.MappingName = "UBICACION";
                ubicacionColumn.HeaderText = "UBICACION";
                ubicacionColumn.Width = 350;
                tablestyle.GridColumnStyles.Add(ubicacionColumn);

                DataGridTextBoxColumn codigoColumn = new DataGridTextBoxColumn();
                codigoColumn.MappingName = "CODIGO";
                codigoColumn.HeaderText = "CODIGO";
                codigoColumn.Width = 120;
                tablestyle.GridColumnStyles.Add(codigoColumn);

                DataGridTextBoxColumn descripcionColumn = new DataGridTextBoxColumn();
                descripcionColumn.MappingName = "DESCRIPCION";
                descripcionColumn.HeaderText = "DESCRIPCION";
                descripcionColumn.Width = 300;
                tablestyle.GridColumnStyles.Add(descripcionColumn);

                DataGridTextBoxColumn documentoColumn = new DataGridTextBoxColumn();
                documentoColumn.MappingName = "DOC";
                documentoColumn.HeaderText = "DOC";
                documentoColumn.Width = 60;
                tablestyle.GridColumnStyles.Add(documentoColumn);

                DataGridTextBoxColumn leidoColumn = new DataGridTextBoxColumn();
                leidoColumn.MappingName = "LEIDO";
                leidoColumn.HeaderText = "LEIDO";
                leidoColumn.Width = 60;
                tablestyle.GridColumnStyles.Add(leidoColumn);

                DataGridTextBoxColumn managedColumn = new DataGridTextBoxColumn();
                managedColumn.MappingName = "L/S";
                managedColumn.HeaderText = "L/S";
                managedColumn.Width = 30;
                tablestyle.GridColumnStyles.Add(managedColumn);

                // Inside this branch only "transferencia" can pass this check, so "picking" gets
                // the single BODEGA column.
                if (document.type == "_transferencia_" || document.type == "transferencia")
                {
                    DataGridTextBoxColumn bodegaOriColumn = new DataGridTextBoxColumn();
                    bodegaOriColumn.MappingName = "BODEGA ORI";
                    bodegaOriColumn.HeaderText = "BODEGA ORI";
                    bodegaOriColumn.Width = 120;
                    tablestyle.GridColumnStyles.Add(bodegaOriColumn);

                    DataGridTextBoxColumn bodegaDestColumn = new DataGridTextBoxColumn();
                    bodegaDestColumn.MappingName = "BODEGA DEST";
                    bodegaDestColumn.HeaderText = "BODEGA DEST";
                    bodegaDestColumn.Width = 120;
                    tablestyle.GridColumnStyles.Add(bodegaDestColumn);
                }
                else
                {
                    DataGridTextBoxColumn bodegaColumn = new DataGridTextBoxColumn();
                    bodegaColumn.MappingName = "BODEGA";
                    bodegaColumn.HeaderText = "BODEGA";
                    bodegaColumn.Width = 120;
                    tablestyle.GridColumnStyles.Add(bodegaColumn);
                }

                DataGridTextBoxColumn loteserieColumn = new DataGridTextBoxColumn();
                loteserieColumn.MappingName = "LOTE/SERIE";
                loteserieColumn.HeaderText = "LOTE/SERIE";
                loteserieColumn.Width = 120;
                tablestyle.GridColumnStyles.Add(loteserieColumn);

                DataGridTextBoxColumn expiracionColumn = new DataGridTextBoxColumn();
                expiracionColumn.MappingName = "EXPIRACION";
                expiracionColumn.HeaderText = "EXPIRACION";
                expiracionColumn.Width = 90;
                tablestyle.GridColumnStyles.Add(expiracionColumn);

                productList.TableStyles.Add(tablestyle);
                return;
            }

            DataGridTextBoxColumn textBoxColumn = new DataGridTextBoxColumn();
            textBoxColumn.MappingName = "CODIGO";
            textBoxColumn.HeaderText = "CODIGO";
            textBoxColumn.Width = 120;
            tablestyle.GridColumnStyles.Add(textBoxColumn);

            DataGridTextBoxColumn textBoxColumn1 = new DataGridTextBoxColumn();
            textBoxColumn1.MappingName = "DESCRIPCION";
            textBoxColumn1.HeaderText = "DESCRIPCION";
            textBoxColumn1.Width = 300;
            tablestyle.GridColumnStyles.Add(textBoxColumn1);

            DataGridTextBoxColumn dataGridTextBoxColumn3 = new DataGridTextBoxColumn();
            dataGridTextBoxColumn3.MappingName = "DOC";
            dataGridTextBoxColumn3.HeaderText = "DOC";
            dataGridTextBoxColumn3.Width = 60;
            tablestyle.GridColumnStyles.Add(dataGridTextBoxColumn3);

            DataGridTextBoxColumn dataGridTextBoxColumn2 = new DataGridTextBoxColumn();
            dataGridTextBoxColumn2.MappingName = "LEIDO";
            dataGridTextBoxColumn2.HeaderText = "LEIDO";
            dataGridTextBoxColumn2.Width = 60;
            tablestyle.GridColumnStyles.Add(dataGridTextBoxColumn2);

            DataGridTextBoxColumn managedColumn1 = new DataGridTextBoxColumn();
            managedColumn1.MappingName = "L/S";
            managedColumn1.HeaderText = "L/S";
            managedColumn1.Width = 30;
            tablestyle.GridColumnStyles.Add(managedColumn1);

            // In this branch only "_transferencia_" can match, which gives it separate origin and
            // destination warehouse columns.
            if (document.type == "_transferencia_" || document.type == "transferencia")
            {
                DataGridTextBoxColumn bodegaOriColumn = new DataGridTextBoxColumn();
                bodegaOriColumn.MappingName = "BODEGA ORI";
                bodegaOriColumn.HeaderText = "BODEGA ORI";
                bodegaOriColumn.Width = 120;
                tablestyle.GridColumnStyles.Add(bodegaOriColumn);

                DataGridTextBoxColumn bodegaDestColumn = new DataGridTextBoxColumn();
                bodegaDestColumn.MappingName = "BODEGA DEST";
                bodegaDestColumn.HeaderText = "BODEGA DEST";
                bodegaDestColumn.Width = 120;
                tablestyle.GridColumnStyles.Add(bodegaDestColumn);
            }
            else
            {
                DataGridTextBoxColumn bodegaColumn = new DataGridTextBoxColumn();
                bodegaColumn.MappingName = "BODEGA";
                bodegaColumn.HeaderText = "BODEGA";
                bodegaColumn.Width = 120;
                tablestyle.GridColumnStyles.Add(bodegaColumn);
            }

            DataGridTextBoxColumn textBoxColumnYY = new DataGridTextBoxColumn();
            textBoxColumnYY.MappingName = "LOTE/SERIE";
            textBoxColumnYY.HeaderText = "LOTE/SERIE";
            textBoxColumnYY.Width = 120;
            tablestyle.GridColumnStyles.Add(textBoxColumnYY);

            DataGridTextBoxColumn textBoxColumnY = new DataGridTextBoxColumn();
            textBoxColumnY.MappingName = "EXPIRACION";
            textBoxColumnY.HeaderText = "EXPIRACION";
            textBoxColumnY.Width = 90;
            tablestyle.GridColumnStyles.Add(textBoxColumnY);

            DataGridTextBoxColumn textBoxColumn11 = new DataGridTextBoxColumn();
            textBoxColumn11.MappingName = "UBICACION";
            textBoxColumn11.HeaderText = "UBICACION";
            textBoxColumn11.Width = 350;
            tablestyle.GridColumnStyles.Add(textBoxColumn11);

            // TOTAL exists only for reception types, matching the extra column GenerateTable adds
            // for them.
            if (document.type == "recepcion" || document.type == "reservacion")
            {
                DataGridTextBoxColumn dataGridTextBoxColumn23 = new DataGridTextBoxColumn();
                dataGridTextBoxColumn23.MappingName = "TOTAL";
                dataGridTextBoxColumn23.HeaderText = "TOTAL";
                dataGridTextBoxColumn23.Width = 100;
                tablestyle.GridColumnStyles.Add(dataGridTextBoxColumn23);
            }
            this.productList.TableStyles.Add(tablestyle);
        }

        /// <summary>
        /// Builds a read-only table with the same type-dependent column layout as AddStyles, fills
        /// one row per displayed line, and records those lines in productsToShow so row indexes
        /// resolve to products.
        /// </summary>
        private DataTable GenerateTable(List<Product> products)
        {
            DataTable dataTable = new DataTable("products");
            if(document.type == "picking" || document.type == "transferencia")
            {
                var columnUbicacion = new DataColumn();
                columnUbicacion.DataType = System.Type.GetType("System.String");
                columnUbicacion.ColumnName = "UBICACION";
                columnUbicacion.Caption = "UBICACION";
                columnUbicacion.ReadOnly = true;
                dataTable.Columns.Add(columnUbicacion);

                var columnCodigo = new DataColumn();
                columnCodigo.DataType = System.Type.GetType("System.String");
                columnCodigo.ColumnName = "CODIGO";
                columnCodigo.Caption = "CODIGO";
                columnCodigo.ReadOnly = true;
                dataTable.Columns.Add(columnCodigo);

                var columnDescripcion = new DataColumn();
                columnDescripcion.DataType = System.Type.GetType("System.String");
                columnDescripcion.ColumnName = "DESCRIPCION";
                columnDescripcion.Caption = "DESCRIPCION";
                columnDescripcion.ReadOnly = true;
                dataTable.Columns.Add(columnDescripcion);

                var columnDoc = new DataColumn();
                columnDoc.DataType = System.Type.GetType("System.String");
                columnDoc.ColumnName = "DOC";
                columnDoc.Caption = "DOC";
                columnDoc.ReadOnly = true;
                dataTable.Columns.Add(columnDoc);

                // LEIDO is the only numeric column; the string "0" written to it later is
                // converted to an Int32 by the DataRow.
                var columnLeido = new DataColumn();
                columnLeido.DataType = System.Type.GetType("System.Int32");
                columnLeido.ColumnName = "LEIDO";
                columnLeido.Caption = "LEIDO";
                columnLeido.ReadOnly = true;
                dataTable.Columns.Add(columnLeido);

                var columnManaged = new DataColumn();
                columnManaged.DataType = System.Type.GetType("System.String");
                columnManaged.ColumnName = "L/S";
                columnManaged.Caption = "L/S";
                columnManaged.ReadOnly = true;
                dataTable.Columns.Add(columnManaged);

                if (document.type == "_transferencia_" || document.type == "transferencia")
                {
                    var columnBodegaOri = new DataColumn();
                    columnBodegaOri.DataType = System.Type.GetType("System.String");
                    columnBodegaOri.ColumnName = "BODEGA ORI";
                    columnBodegaOri.Caption = "BODEGA ORI";
                    columnBodegaOri.ReadOnly = true;
                    dataTable.Columns.Add(columnBodegaOri);

                    var columnBodegaDest = new DataColumn();
                    columnBodegaDest.DataType = System.Type.GetType("System.String");
                    columnBodegaDest.ColumnName = "BODEGA DEST";
                    columnBodegaDest.Caption = "BODEGA DEST";
                    columnBodegaDest.ReadOnly = true;
                    dataTable.Columns.Add(columnBodegaDest);
                }
                else
                {
                    var columnBodega = new DataColumn();
                    columnBodega.DataType = System.Type.GetType("System.String");
                    columnBodega.ColumnName = "BODEGA";
                    columnBodega.Caption = "BODEGA";
                    columnBodega.ReadOnly = true;
                    dataTable.Columns.Add(columnBodega);
                }

                var columnLoteSerie = new DataColumn();
                columnLoteSerie.DataType = System.Type.GetType("System.String");
                columnLoteSerie.ColumnName = "LOTE/SERIE";
                columnLoteSerie.Caption = "LOTE/SERIE";
                columnLoteSerie.ReadOnly = true;
                dataTable.Columns.Add(columnLoteSerie);

                var columnExpiracion = new DataColumn();
                columnExpiracion.DataType = System.Type.GetType("System.String");
                columnExpiracion.ColumnName = "EXPIRACION";
                columnExpiracion.Caption = "EXPIRACION";
                columnExpiracion.ReadOnly = true;
                dataTable.Columns.Add(columnExpiracion);

            }
            else
            {
                var columnProducto = new DataColumn();
                columnProducto.DataType = System.Type.GetType("System.String");
                columnProducto.ColumnName = "CODIGO";
                columnProducto.Caption = "CODIGO";
                columnProducto.ReadOnly = true;
                dataTable.Columns.Add(columnProducto);

                var columnDescripcion = new DataColumn();
                columnDescripcion.DataType = System.Type.GetType("System.String");
                columnDescripcion.ColumnName = "DESCRIPCION";
                columnDescripcion.Caption = "DESCRIPCION";
                columnDescripcion.ReadOnly = true;
                dataTable.Columns.Add(columnDescripcion);

                var columnDoc = new DataColumn();
                columnDoc.DataType = System.Type.GetType("System.String");
                columnDoc.ColumnName = "DOC";
                columnDoc.Caption = "DOC";
                columnDoc.ReadOnly = true;
                dataTable.Columns.Add(columnDoc);

                var columnLeido = new DataColumn();
                columnLeido.DataType = System.Type.GetType("System.Int32");
                columnLeido.ColumnName = "LEIDO";
                columnLeido.Caption = "LEIDO";
                columnLeido.ReadOnly = true;
                dataTable.Columns.Add(columnLeido);

                var columnManaged = new DataColumn();
                columnManaged.DataType = System.Type.GetType("System.String");
                columnManaged.ColumnName = "L/S";
                columnManaged.Caption = "L/S";
                columnManaged.ReadOnly = true;
                dataTable.Columns.Add(columnManaged);
                if (document.type == "_transferencia_" || document.type == "transferencia")
                {
                    var columnBodegaOri = new DataColumn();
                    columnBodegaOri.DataType = System.Type.GetType("System.String");
                    columnBodegaOri.ColumnName = "BODEGA ORI";
                    columnBodegaOri.Caption = "BODEGA ORI";
                    columnBodegaOri.ReadOnly = true;
                    dataTable.Columns.Add(columnBodegaOri);

                    var columnBodegaDest = new DataColumn();
                    columnBodegaDest.DataType = System.Type.GetType("System.String");
                    columnBodegaDest.ColumnName = "BODEGA DEST";
                    columnBodegaDest.Caption = "BODEGA DEST";
                    columnBodegaDest.ReadOnly = true;
                    dataTable.Columns.Add(columnBodegaDest);
                }
                else
                {
                    var columnBodega = new DataColumn();
                    columnBodega.DataType = System.Type.GetType("System.String");
                    columnBodega.ColumnName = "BODEGA";
                    columnBodega.Caption = "BODEGA";
                    columnBodega.ReadOnly = true;
                    dataTable.Columns.Add(columnBodega);
                }

                var columnLoteSerie = new DataColumn();
                columnLoteSerie.DataType = System.Type.GetType("System.String");
                columnLoteSerie.ColumnName = "LOTE/SERIE";
                columnLoteSerie.Caption = "LOTE/SERIE";
                columnLoteSerie.ReadOnly = true;
                dataTable.Columns.Add(columnLoteSerie);

                var columnExpiracion = new DataColumn();
                columnExpiracion.DataType = System.Type.GetType("System.String");
                columnExpiracion.ColumnName = "EXPIRACION";
                columnExpiracion.Caption = "EXPIRACION";
                columnExpiracion.ReadOnly = true;
                dataTable.Columns.Add(columnExpiracion);

                var columnUbicacion = new DataColumn();
                columnUbicacion.DataType = System.Type.GetType("System.String");
                columnUbicacion.ColumnName = "UBICACION";
                columnUbicacion.Caption = "UBICACION";
                columnUbicacion.ReadOnly = true;
                dataTable.Columns.Add(columnUbicacion);

                if (document.type == "recepcion" || document.type == "reservacion")
                {
                    var columnTotal = new DataColumn();
                    columnTotal.DataType = System.Type.GetType("System.String");
                    columnTotal.ColumnName = "TOTAL";
                    columnTotal.Caption = "TOTAL";
                    columnTotal.ReadOnly = true;
                    dataTable.Columns.Add(columnTotal);
                }
            }

            // For transfer types, the shown lines are those on the current side. Example: with
            // target "TO" only location_type "TO" lines show; with "FROM", lines with "FROM", an
            // empty value or "-" show. Other types show every line.
            List<Product> productsToShow = new List<Product>();
            if (document.type == "_transferencia_" || document.type == "transferencia")
            {
                 productsToShow = products.Where(p => 
                    p.location_type == target 
                    || (target=="FROM" && (string.IsNullOrEmpty(p.location_type) || 
                p.location_type == "-"))).ToList();
            }
            else {
                productsToShow = products;
            }

            // A copy is stored, so later changes to the products list do not reorder the rows the
            // grid is showing.
            this.productsToShow = productsToShow.ToList();
            for(var i=0; i < productsToShow.Count; i++)
            {
                var p = productsToShow[i];
                var row = dataTable.NewRow();
                row["CODIGO"] = p.itemcode;
                row["DESCRIPCION"] = p.name;
                // Additional lines, and lines with no document quantity, show "AD.". Example:
                // is_additional 0 and stock_document 12 shows "12"; stock_document 0 shows "AD.".
                row["DOC"] = p.is_additional == 1 || p.stock_document == 0 ? "AD." : p.stock_document.ToString();
                // Picks the most specific quantity read. For non-picking, non-"transferencia"
                // types, a placed location shows its location quantity and a batch number shows
                // the batch quantity. Otherwise the total read shows. Example: stock_read 10 at
                // location A-01 with location_quantity 4 shows 4 in "despacho" and 10 in
                // "picking".
                if(p.stock_read == 0)
                {
                    row["LEIDO"] = "0";
                }
                else if (!string.IsNullOrEmpty(p.location) && p.location != "-" && document.type != "picking" 
                    && document.type != "transferencia")
                {
                    row["LEIDO"] = p.location_quantity;
                }
                else if (!string.IsNullOrEmpty(p.batch_serie_number) && p.batch_serie_number != "-" 
                    && document.type != "picking" && document.type != "transferencia")
                {
                    row["LEIDO"] = p.batch_serie_quantity;
                }
                else
                {
                    row["LEIDO"] = p.stock_read;
                   
                }
                // The line is marked as managed when either its batch flag or its series flag is
                // 1.
                row["L/S"] = p.manage_serie == 1 || p.manage_batch == 1 ? "SI" : "NO";
                if (document.type == "_transferencia_" || document.type == "transferencia")
                {
                    row["BODEGA ORI"] = p.warehouse_origin;
                    row["BODEGA DEST"] = p.warehouse_destination;
                }
                else
                {
                    // An empty warehouse is shown as "-"; transfer types show both warehouses as
                    // stored.
                    row["BODEGA"] = string.IsNullOrEmpty(p.warehouse_destination) ? "-" : p.warehouse_destination;
                }
                // Managed items show "-" when their batch or expiration is still empty, while
                // unmanaged items leave both cells blank, so the two cases look different in the
                // grid.
                if (p.manage_batch == 1 || p.manage_serie == 1)
                {
                    row["LOTE/SERIE"] = string.IsNullOrEmpty(p.batch_serie_number) ? "-" : p.batch_serie_number;
                    row["EXPIRACION"] = string.IsNullOrEmpty(p.batch_serie_expiration) ? "-" : p.batch_serie_expiration;
                }
                else
                {
                    row["LOTE/SERIE"] = "";
                    row["EXPIRACION"] = "";
                }
                row["UBICACION"] = string.IsNullOrEmpty(p.location) ? "-" : p.location;
                if (document.type == "recepcion" || document.type == "reservacion")
                {
                    // Reception rows show "0" when line_total is null.
                    row["TOTAL"] = p.line_total == null ? "0" : p.line_total;
                }
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }
    }
}
