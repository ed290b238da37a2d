/*
 * A Windows Forms screen that lists pending documents of one type and lets the user open a
 * selected one or release it. Each time the form is activated it sets `operation` to "loading" and
 * starts `timer`, and `timer_Tick` then does the remote work that `operation` names: "loading",
 * "free" or "error". `documents` holds the merged, sorted list and `documentsToShow` is the subset
 * after a search. Grid rows are built in `documentsToShow` order, so `CurrentRowIndex` indexes
 * that list directly. `_ignoreGotFocus` stops the reactivation that follows a `MessageBox` from
 * starting a new load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    /// <summary>
    /// One form instance serves one document type, fixed at construction. All remote calls run
    /// inside `timer_Tick` or the button handlers, always on the UI thread.
    /// </summary>
    public class Pendients : Form
    {
        /// <summary>
        /// Remote source used to read pending and available documents, to save the chosen document
        /// and to release one.
        /// </summary>
        private Service service;
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Label title;
        private DataGrid pendientsList;
        private ToolBar toolbar;
        /// <summary>
        /// Job that the next timer tick performs: "loading", "free" or "error". Null means idle,
        /// and a tick with null does nothing.
        /// </summary>
        private string operation;
        private ToolBarButton volverBtn;
        private ToolBarButton productosBtn;
        private ToolBarButton liberarBtn;
        private ImageList icons;
        private Label loading;
        /// <summary>
        /// Type key that picks what is fetched, how the list is filtered and sorted, the title and
        /// the empty-list message. `CurrentSubType` only changes behaviour when this is "recuento".
        /// </summary>
        private string CurrentType;
        private string CurrentSubType;
        /// <summary>
        /// Used as a one-shot delay. Each tick first disables it, and only the error paths re-arm
        /// it.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Guards `AddStyles` so the table style is added to the grid only on the first render.
        /// </summary>
        private bool Loaded;
        private List<DocumentItem> documents;
        /// <summary>
        /// Filtered copy of `documents` bound to the grid. Its positions match grid rows, which is
        /// why handlers index it with `CurrentRowIndex`.
        /// </summary>
        private List<DocumentItem> documentsToShow;
        private TextBox searchTxt;
        private Button searchLink;

        /// <summary>
        /// Set just before a `MessageBox` is shown. The next activation clears it instead of
        /// reloading.
        /// </summary>
        private bool _ignoreGotFocus;

        /// <summary>
        /// Starts with the loading label in front and the action buttons hidden. They appear only
        /// after a load returns at least one document.
        /// </summary>
        public Pendients(string type, string subType)
        {   
            InitializeComponent();

            service = new Service();
            CurrentType = type;
            CurrentSubType = subType;
            timer.Tick += timer_Tick;

            this.loading.Visible = true;
            this.pendientsList.Visible = false;
            productosBtn.Visible = false;
            liberarBtn.Visible = false;
        }

        /// <summary>
        /// Runs the deferred job named by `operation`. Deferring lets the "Cargando..." or
        /// "Liberando..." label paint before the blocking remote call starts.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            // Disabling first makes the tick fire once per arming. Without it, a slow remote call
            // would be re-entered every interval.
            timer.Enabled = false;

            if (operation == "free")
            {
                try
                {
                    // Reads the row before the remote call. An empty list or no selected row
                    // throws here and falls into the generic catch.
                    var pendient = documentsToShow[pendientsList.CurrentRowIndex];

                    // Releases only the selected document, identified by its doc entry and type.
                    service.UnselectDocuments(null, new List<RemoteDocumentReference> (){ new RemoteDocumentReference()
                    { 
                        DocEntry = pendient.doc_entry,
                        Type = pendient.type
                    }});


                    operation = null;
                    // Local removal happens only after the remote call returns. The item is found
                    // in `documents` by `doc_entry` because a search can leave `documentsToShow`
                    // with different positions.
                    documentsToShow.RemoveAt(pendientsList.CurrentRowIndex);
                    var index = documents.FindIndex(x => x.doc_entry == pendient.doc_entry);
                    documents.RemoveAt(index);
                    RenderTable();
                    loading.Text = "";
                    loading.Visible = false;
                    pendientsList.Visible = true;
                    operation = null;

                }
                catch (WMSConnectionException ex)
                {
                    // Set before the dialog so its closing does not trigger a full reload, and the
                    // error text stays for the 3-second "error" cycle.
                    _ignoreGotFocus = true;
                    MessageBox.Show(ex.Message);
                    loading.Text = "No logro liberarse el documento";
                    loading.Visible = true;
                    pendientsList.Visible = false;
                    operation = "error";
                    // After 3000 ms the "error" branch hides the message and shows the grid again
                    // with the unchanged list.
                    timer.Interval = 3000;
                    timer.Enabled = true;
                }
                catch (Exception ex)
                {
                    loading.Text = "No logro liberarse el documento: " + ex.Message;
                    loading.Visible = true;
                    pendientsList.Visible = false;
                    operation = "error";
                    timer.Interval = 3000;
                    timer.Enabled = true;
                }
                return;
            }


            // Ends an error display without fetching anything, and the current lists stay as they
            // were.
            if (operation == "error")
            {
                loading.Text = "";
                loading.Visible = false;
                pendientsList.Visible = true;
                operation = null;
                return;
            }

            if (operation == "loading")
            {
                // `hasFound` records that pending documents arrived, so a later failure can still
                // show them through the fallback below.
                bool hasFound = false;
                var newPendientes = new List<DocumentItem>();
                // Cleared so the null check further down can tell that `GetDocuments` never
                // assigned a list.
                documents = null;
                try
                {
                    newPendientes = service.GetPendients(CurrentType);
                    if (newPendientes.Count > 0)
                    {
                        hasFound = true;
                    }

                    documents = service.GetDocuments(CurrentType);
                    // For "recuento", drops available documents that also appear as pending with a
                    // different sub type. Example: with sub type "A", doc 5 pending as "B" is
                    // removed, doc 6 pending as "A" stays, and doc 7 not pending stays.
                    if (CurrentType == "recuento") {

                        documents = documents.Where(x => {
                            var pendient = newPendientes.Find(y => y.doc_entry == x.doc_entry);
                            if (pendient == null) return true;
                            else if (pendient.sub_type == this.CurrentSubType) return true;

                            return false;
                        }).ToList();
                    }
                    
                    // Adds pending documents not already present, matched by `doc_entry`. For
                    // "recuento", a pending item with an empty `sub_type` is still added, while
                    // one with a different non-empty `sub_type` is skipped.
                    foreach (var item in newPendientes)
                    {
                        if (documents.Find((x) => x.doc_entry == item.doc_entry) == null)
                        {
                            if (CurrentType == "recuento")
                            {
                                if (CurrentSubType != item.sub_type && item.sub_type != "")
                                {

                                }
                                else {
                                    documents.Add(item);
                                }
                            }
                            else {
                               documents.Add(item);
                            }
                            
                        }
                    }

                    if (CurrentType == "recepcion" || CurrentType == "reservacion")
                    {
                        documents = documents.OrderByDescending(order => order.doc_num).ToList();
                    }

                    else if (CurrentType == "picking" || CurrentType == "transferencia" || CurrentType == "picking_ot")
                    {
                        // Turns a "dd/mm/yyyy" text into "yyyy-mm-dd" so `DateTime.Parse` reads it
                        // regardless of culture. Sorts newest first, with ties broken by the
                        // highest `doc_entry`. A date in another shape throws into the catch
                        // below.
                        documents = documents.OrderByDescending(doc => DateTime.Parse(string.Join("-", doc.date.Split('/').Reverse().ToArray()))).ThenByDescending(doc => doc.doc_entry).ToList();
                    }

                    // Copies the list so that search filtering never removes items from
                    // `documents`.
                    documentsToShow = documents.ToList();
                }
                catch (WMSConnectionException ex)
                {
                    _ignoreGotFocus = true;
                    MessageBox.Show(ex.Message);
                    // Returns only when nothing pending was fetched. Otherwise it goes on to the
                    // fallback that shows the pending items alone.
                    if (hasFound == false)
                    {
                        loading.Text = "No lograron cargarse los documentos";
                        operation = null;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    if (hasFound == false)
                    {
                        loading.Text = "No lograron cargarse los documentos: " + ex.Message;
                        operation = null;
                        return;
                    }
                }

                // Still null here only when an exception came before `GetDocuments` assigned it.
                if (documents == null)
                {
                    documents = new List<DocumentItem>();
                }

                // Fallback when the merge produced nothing but pending items exist. It repeats the
                // same merge, sub-type rule and sort over an empty list.
                if (hasFound && documents.Count == 0)
                {
                    foreach (var item in newPendientes)
                    {
                        if (documents.Find((x) => x.doc_entry == item.doc_entry) == null)
                        {
                            if (CurrentType == "recuento")
                            {
                                if (CurrentSubType != item.sub_type && item.sub_type != "")
                                {

                                }
                                else {
                                    documents.Add(item);
                                }
                            }
                            else {
                                documents.Add(item);
                            }

                        }
                    }
                    if (CurrentType == "recepcion" || CurrentType == "reservacion")
                    {
                        documents = documents.OrderByDescending(order => order.doc_num).ToList();
                    }

                    else if (CurrentType == "picking" || CurrentType == "transferencia" || CurrentType == "picking_ot")
                    {
                        documents = documents.OrderByDescending(doc => DateTime.Parse(string.Join("-", doc.date.Split('/').Reverse().ToArray()))).ThenByDescending(doc => doc.doc_entry).ToList();
                    }
                    documentsToShow = documents.ToList();
                }

                // The grid and buttons stay hidden, and the loading label shows the message for
                // the type. "reservacion" shows the same text as "recepcion".
                if (documents.Count == 0)
                {
                    if (CurrentType == "recepcion")
                    {
                        loading.Text = "No hay recepciones disponibles";
                    }

                    if (CurrentType == "reservacion")
                    {
                        loading.Text = "No hay recepciones disponibles";
                    }


                    if (CurrentType == "recuento")
                    {
                        loading.Text = "No hay recuentos disponibles";
                    }
                    else if (CurrentType == "transferencia")
                    {
                        loading.Text = "No hay transferencias disponibles";
                    }
                    else if (CurrentType == "despacho")
                    {
                        loading.Text = "No hay despachos disponibles";
                    }
                    else if (CurrentType == "produccion")
                    {
                        loading.Text = "No hay recibos de produccion disponibles";
                    }
                    else if (CurrentType == "picking")
                    {
                        loading.Text = "No hay listas de picking disponibles";
                    }
                    else if (CurrentType == "picking_ot")
                    {
                        loading.Text = "No hay listas de picking OT disponibles";
                    }

                    operation = null;
                    return;
                }

                // A successful load swaps the label for the grid and reveals the action buttons
                // for the first time.
                this.loading.Visible = false;
                loading.Text = "";
                this.pendientsList.Visible = true;
                operation = null;
                RenderTable();
                this.productosBtn.Visible = true;
                this.liberarBtn.Visible = true;
            }
        }


        /// <summary>
        /// Dispatches on the button's `ToolTipText`, so renaming a tooltip disconnects its action.
        /// Unknown texts do nothing.
        /// </summary>
        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver") {
                volver_Click();
            }else if(e.Button.ToolTipText == "Productos"){
                productos_Click();
            }
            else if (e.Button.ToolTipText == "Confirmacion")
            {
                confirmacion_Click();
            }
            else if (e.Button.ToolTipText == "Liberar")
            {
                liberar_Click();
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Saves the selected document and then opens its work page. Any failure to pick a row
        /// shows the selection hint for 3 seconds through the "error" cycle.
        /// </summary>
        private void productos_Click()
        {
            DocumentItem pendient = null;
            try
            {
                pendient = documentsToShow[pendientsList.CurrentRowIndex];
            }
            catch
            {
                loading.Text = "Debes seleccionar un documento en la tabla. Para seleccionar un documento la fila debe estar de color azul";
                loading.Visible = true;
                pendientsList.Visible = false;
                operation = "error";
                timer.Interval = 3000;
                timer.Enabled = true;
                return;
            }

            try
            {
                // Stamps the screen's sub type on the document before saving, so the counting page
                // receives the sub type that was listed.
                if (CurrentType == "recuento") {
                    pendient.sub_type = CurrentSubType;
                }

                service.SaveDocument(pendient);
                // The page is chosen by the document's own type, not by `CurrentType`. The new
                // form is shown non-modally, and returning here reactivates this form and reloads
                // the list.
                if (pendient.type == "recuento")
                {
                    InventoryCount page = new InventoryCount(this.CurrentSubType);
                    page.Show();
                }
                else {
                    Inventory page = new Inventory();
                    page.Show();
                }
            }
            catch (WMSConnectionException ex)
            {
                _ignoreGotFocus = true;
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                loading.Text = "Fallo la seleccion del documento: " + ex.Message;
                loading.Visible = true;
                pendientsList.Visible = false;
                operation = "error";
                timer.Interval = 3000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Same selection and save steps as `productos_Click`, but it opens the confirmation page.
        /// </summary>
        private void confirmacion_Click()
        {
            DocumentItem pendient = null;
            try
            {
                pendient = documentsToShow[pendientsList.CurrentRowIndex];
            }
            catch
            {
                loading.Text = "Debes seleccionar un documento en la tabla. Para seleccionar un documento la fila debe estar de color azul";
                loading.Visible = true;
                pendientsList.Visible = false;
                operation = "error";
                timer.Interval = 3000;
                timer.Enabled = true;
                return;
            }

            try
            {
                service.SaveDocument(pendient);
                Confirmacion page = new Confirmacion();
                page.Show();
            }
            catch (WMSConnectionException ex)
            {
                _ignoreGotFocus = true;
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                loading.Text = "Fallo la seleccion del documento: " + ex.Message;
                loading.Visible = true;
                pendientsList.Visible = false;
                operation = "error";
                timer.Interval = 3000;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Only prepares the UI and arms a 1-second tick. The release itself runs in `timer_Tick`
        /// under "free".
        /// </summary>
        private void liberar_Click()
        {
            this.loading.Text = "Liberando documento...";
            this.pendientsList.Visible = false;
            this.loading.Visible = true;

            this.operation = "free";
            this.timer.Interval = 1000;
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Wired to the form's `Activated` event. Every activation reloads the list, for example
        /// when coming back from a work page, unless `_ignoreGotFocus` was set.
        /// </summary>
        private void Pendients_GotFocus(object sender, EventArgs e)
        {
            if (_ignoreGotFocus) {
                _ignoreGotFocus = false;
                return;
            }
            this.loading.Text = "Cargando documentos...";
            this.pendientsList.Visible = false;
            this.loading.Visible = true;

            this.operation = "loading";
            this.timer.Interval = 1000;
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the whole `DataTable` from `documentsToShow` on every call and rebinds it, then
        /// sets the title for the type. "recuento" has no case, so its title is left unchanged.
        /// </summary>
        private void RenderTable()
        {
            var table = GenerateTable(this.documentsToShow);
            var tableView = new DataView(table);
            if (!Loaded)
            {
                AddStyles();
                Loaded = true;
            }
            this.pendientsList.DataSource = tableView;
            switch (CurrentType)
            {
                case "recepcion":
                    this.title.Text = "Recepciones | OC";
                    break;
                case "reservacion":
                    this.title.Text = "Recepciones | Reservas";
                    break;
                case "transferencia":
                    this.title.Text = "Transferencias";
                    break;
                case "despacho":
                    this.title.Text = "Despachos";
                    break;
                case "produccion":
                    this.title.Text = "Produccion";
                    break;
                case "picking":
                    this.title.Text = "Picking";
                    break;
                case "picking_ot":
                    this.title.Text = "Picking OT";
                    break;
            }

            if (documentsToShow.Count == 0)
            {
                return;
            }

            // Selects the first row so that `CurrentRowIndex` points at a real item before any
            // button is pressed.
            this.pendientsList.Select(0);
        }

        /// <summary>
        /// Shows a single "Descripcion" column.
        /// </summary>
        private void AddStyles()
        {

            DataGridTableStyle tableStyle1 = new DataGridTableStyle();
            tableStyle1.MappingName = "Pendients";

            DataGridTextBoxColumn desccol1 = new DataGridTextBoxColumn();
            desccol1.MappingName = "Descripcion";
            desccol1.HeaderText = "Descripcion";
            // Far wider than the 232-pixel grid, so each description stays on one line and the
            // grid scrolls horizontally.
            desccol1.Width = 1000;
            
            tableStyle1.GridColumnStyles.Add(desccol1);
            this.pendientsList.TableStyles.Add(tableStyle1);
        }

        /// <summary>
        /// Builds one read-only text column and one row per item, in list order, which keeps the
        /// row-to-index match. A type not in the switch gets an empty description.
        /// </summary>
        private DataTable GenerateTable(List<DocumentItem> pendients)
        {
            // Create a new DataTable titled 'pendients'.
            DataTable dataTable = new DataTable("pendients");
            // Create the Descripcion column
            DataColumn column1 = new DataColumn();
            column1.DataType = System.Type.GetType("System.String");
            column1.ColumnName = "Descripcion";
            column1.Caption = "Descripcion";
            column1.ReadOnly = true;
            dataTable.Columns.Add(column1);

            foreach (var item in pendients)
            {
                DataRow myRow = dataTable.NewRow();
                var descripcion = "";
                switch (item.type)
                { 
                    case "recepcion":
                        // The total uses invariant culture, so the decimal separator is always
                        // '.', whatever the device locale.
                        descripcion += string.Format("Numero {0}, Fecha: {1} - Proveedor: {2} (Cod: {3}) | Total: {4}", item.doc_num, item.date, item.cardname, item.cardcode, item.doc_total.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "reservacion":
                        descripcion += string.Format("Numero {0}, Fecha: {1} - Proveedor: {2} (Cod: {3}) | Total: {4}", item.doc_num, item.date, item.cardname, item.cardcode, item.doc_total.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "recuento":
                        descripcion += string.Format("Numero {0}, Fecha: {1}", item.doc_num, item.date);
                        break;
                    case "transferencia":
                        descripcion += string.Format("Numero {0}, Fecha: {1}", item.doc_num, item.date);
                        break;
                    case "despacho":
                        descripcion += string.Format("Numero {0}, Fecha: {1} - Cliente: {2} (Cod: {3})", item.doc_num, item.date, item.cardname, item.cardcode);
                        break;
                    case "picking":
                        descripcion += string.Format("Numero {0}, Fecha: {1}", item.doc_num, item.date);
                        break;
                    case "picking_ot":
                        descripcion += string.Format("Numero {0}, Fecha: {1} - Producto: {2}", item.doc_num, item.date, item.itemcode);
                        break;
                    case "produccion":
                        descripcion += string.Format("Numero {0}, Fecha: {1} - Producto: {2}", item.doc_num, item.date, item.itemcode);
                        break;
                        
                }

                myRow["Descripcion"] = descripcion;

                dataTable.Rows.Add(myRow);
            }
            return dataTable;
        }

        /// <summary>
        /// Filters locally, with no remote call, by a case-insensitive substring of `doc_num`.
        /// Example: "12" keeps 12, 112 and 1203. Empty text restores every loaded document.
        /// </summary>
        private void searchLink_Click(object sender, EventArgs e)
        {
            if (searchTxt.Text.Length == 0)
            {
                documentsToShow = documents.Where(x => true).ToList();
                
            }
            else {
                documentsToShow = documents.Where(x => x.doc_num.ToString().ToLower().Contains(searchTxt.Text.ToLower())).ToList();
            }
            RenderTable();
            loading.Text = "";
            loading.Visible = false;
            pendientsList.Visible = true;
            // Clears any pending job, so a tick already armed for "error" does nothing when it
            // fires.
            operation = null;
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls in a 238×295 client area. The toolbar's three buttons
        /// use icon indices 0–2 of the four loaded images, and `Activated` is wired to
        /// `Pendients_GotFocus`, which drives every load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Pendients));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.searchLink = new System.Windows.Forms.Button();
            this.searchTxt = new System.Windows.Forms.TextBox();
            this.pendientsList = new System.Windows.Forms.DataGrid();
            this.title = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.productosBtn = new System.Windows.Forms.ToolBarButton();
            this.liberarBtn = new System.Windows.Forms.ToolBarButton();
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
            this.panel1.Controls.Add(this.searchLink);
            this.panel1.Controls.Add(this.searchTxt);
            this.panel1.Controls.Add(this.pendientsList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 29);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 239);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // searchLink
            // 
            this.searchLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.searchLink.Location = new System.Drawing.Point(183, 32);
            this.searchLink.Name = "searchLink";
            this.searchLink.Size = new System.Drawing.Size(52, 23);
            this.searchLink.TabIndex = 5;
            this.searchLink.Text = "Buscar";
            this.searchLink.Visible = true;
            this.searchLink.Click += new System.EventHandler(this.searchLink_Click);
            // 
            // searchTxt
            // 
            this.searchTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchTxt.Location = new System.Drawing.Point(3, 32);
            this.searchTxt.Name = "searchTxt";
            this.searchTxt.Size = new System.Drawing.Size(183, 23);
            this.searchTxt.TabIndex = 4;
            // 
            // pendientsList
            // 
            this.pendientsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pendientsList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.pendientsList.Location = new System.Drawing.Point(3, 61);
            this.pendientsList.Name = "pendientsList";
            this.pendientsList.Size = new System.Drawing.Size(232, 207);
            this.pendientsList.TabIndex = 2;
            // 
            // title
            // 
            this.title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.productosBtn);
            this.toolbar.Buttons.Add(this.liberarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // productosBtn
            // 
            this.productosBtn.ImageIndex = 1;
            this.productosBtn.ToolTipText = "Productos";
            // 
            // liberarBtn
            // 
            this.liberarBtn.ImageIndex = 2;
            this.liberarBtn.ToolTipText = "Liberar";
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            // 
            // Pendients
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "Pendients";
            this.Text = "Pendientes";
            this.Activated += new System.EventHandler(this.Pendients_GotFocus);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
