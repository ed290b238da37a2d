/*
 * Asks for a bin location code, scanned or typed, and routes it to the next step of the current
 * document's workflow. The constructor sets the title from the location type, shows a loading
 * label and starts a timer. The first tick either opens a recommendation form, or loads the
 * warehouses, picks those that fit the products and shows the input only if at least one of them
 * manages bins. A code reaches continuar_Click through the Continuar button or, for automatic
 * reads, through the timer; it is checked against the service and then opens a stock, selection or
 * barcode form, or is stored in service.ReadLocation. Whenever a follow-up form is opened WAIT is
 * set, and the Activated handler closes this form when it regains focus.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using control_inventario_ce.Data;
using System.Text.RegularExpressions;

namespace control_inventario_ce
{
    public class LocationReader : System.Windows.Forms.Form
    {
        private control_inventario_ce.Service service;
        private control_inventario_ce.Data.DocumentItem document;
        private List<control_inventario_ce.Data.Product> product;
        /// <summary>
        /// When non-empty, the first timer tick opens the recommendation form instead of the code
        /// input.
        /// </summary>
        private List<control_inventario_ce.Data.Product> recomendationProduct = new List<Product>();
        private List<control_inventario_ce.Data.Warehouse> invWarehouses = new List<Warehouse>();
        /// <summary>
        /// Set just before a follow-up form is shown; once set, the next activation of this form
        /// closes it.
        /// </summary>
        private bool WAIT;
        /// <summary>
        /// Mirrors resetCheck and is passed on to LocationSelection.
        /// </summary>
        private bool Reset;
        /// <summary>
        /// Null until something happens: read means a scanned code is waiting for the timer, and
        /// any other non-empty value, such as empty, makes later ticks return without doing
        /// anything.
        /// </summary>
        private string operation;
        private string Warehouse;
        /// <summary>
        /// FROM or TO; a null type together with an empty warehouse and null products means a plain
        /// location lookup.
        /// </summary>
        private string LocationType;
        private bool ForRead;
        /// <summary>
        /// Mirrors manualCheck; while true, typing never triggers the automatic read.
        /// </summary>
        private bool manual;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel panel1;

        private System.Windows.Forms.ImageList icons;

        private System.Windows.Forms.ToolBar toolbar;

        private System.Windows.Forms.Label title;

        private System.Windows.Forms.ToolBarButton volverBtn;

        private System.Windows.Forms.ToolBarButton continuarBtn;

        private System.Windows.Forms.TextBox codeTxt;

        private System.Windows.Forms.Timer timer;

        private System.Windows.Forms.CheckBox resetCheck;

        private System.Windows.Forms.Label loading;

        private System.Windows.Forms.Label help;

        private System.Windows.Forms.CheckBox manualCheck;

        public LocationReader(List<control_inventario_ce.Data.Product> currentProduct, string selectedWarehouse, string positionsTarget, bool forRead, List<control_inventario_ce.Data.Product> forRecomendation)
        {
            this.InitializeComponent();
            this.service = new control_inventario_ce.Service();
            this.document = this.service.CurrentDocument();
            this.product = currentProduct;
            this.recomendationProduct = forRecomendation;
            this.Warehouse = selectedWarehouse;
            this.LocationType = positionsTarget;
            this.ForRead = forRead;
            // For reads an empty type defaults to FROM; outside reads an empty type only makes the
            // title show the destination text.
            if ((this.ForRead && string.IsNullOrEmpty(this.LocationType)))
            {
                this.LocationType = "FROM";
            }
            if ((this.ForRead && (this.LocationType == "FROM")))
            {
                this.title.Text = "Ubicacion Origen";
            }
            // With ForRead and FROM this test is false, so the else branch runs and sets the
            // origin title again, giving the same result.
            if ((this.ForRead && (this.LocationType == "TO")))
            {
                this.title.Text = "Ubicacion Destino";
            }
            else
            {
                if ((this.LocationType == "FROM"))
                {
                    this.title.Text = "Ubicacion Origen";
                }
                else
                {
                    if (((this.LocationType == "TO") 
                                || string.IsNullOrEmpty(this.LocationType)))
                    {
                        this.title.Text = "Ubicacion Destino";
                    }
                }
            }
            this.loading.Visible = true;
            this.help.Visible = false;
            this.codeTxt.Visible = false;
            this.resetCheck.Visible = false;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // The interval set here replaces the designer value, so the first tick, which does the
            // loading, comes half a second after the timer starts.
            this.timer.Enabled = true;
            this.timer.Interval = 500;
            // Activated fires again when a child form closes and focus returns here, which is what
            // lets WAIT close this form.
            this.Activated += new System.EventHandler(this.LocationReader_GotFocus);
            this.resetCheck.CheckStateChanged += new System.EventHandler(this.resetCheck_CheckStateChanged);
            this.manualCheck.CheckStateChanged += new System.EventHandler(this.manualCheck_CheckStateChanged);
            this.codeTxt.TextChanged += new System.EventHandler(this.codeTxt_TextChanged);
        }
        
        private void manualCheck_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.manual = this.manualCheck.Checked;
        }
        
        private void codeTxt_TextChanged(object sender, System.EventArgs e)
        {
            // Seven or more characters count as a complete scan, e.g. 01-A1-1; the timer then
            // calls continuar_Click on its next tick rather than this handler calling it directly.
            if (((this.codeTxt.Text.Length > 6) 
                        && !this.manual))
            {
                this.operation = "read";
                this.timer.Enabled = true;
            }
        }
        
        private void resetCheck_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.Reset = this.resetCheck.Checked;
        }
        
        private void LoadAll()
        {
            this.invWarehouses = this.service.GetWarehouses();
        }
        
        private void timer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // Stopped at once, so each tick runs a single time unless a branch below turns the
                // timer back on.
                this.timer.Enabled = false;
                if ((this.recomendationProduct.Count > 0))
                {
                    // Takes products with no location type or the current one and stamps the
                    // current type on them; these are the Product objects the caller passed in, so
                    // the caller sees the stamp.
                    List<control_inventario_ce.Data.Product> items = this.product.Where(p => ((string.IsNullOrEmpty(p.location_type) 
                                    || (p.location_type == this.LocationType)))).ToList();
                    for (int i = 0; (i < items.Count); i++)
                    {
                        items[i].location_type = this.LocationType;
                    }
                    WAIT = true;
                    control_inventario_ce.LocationRecomendation recomendation = new control_inventario_ce.LocationRecomendation(items, this.recomendationProduct);
                    recomendation.Show();
                    return;
                }
                if ((this.operation == "read"))
                {
                    this.continuar_Click();
                    return;
                }
                // An empty operation means the first load; any other value has already been
                // handled.
                if (!string.IsNullOrEmpty(this.operation))
                {
                    return;
                }
                LoadAll();
                List<string> locationWarehouses = new List<string>();
                // Every bin-managed warehouse is offered for a plain lookup, for any read, and for
                // a transfer destination when no warehouse was chosen.
                if ((string.IsNullOrEmpty(this.Warehouse) 
                            && ((this.product == null) 
                            && (this.LocationType == null)) 
                            || (this.ForRead || (string.IsNullOrEmpty(this.Warehouse) 
                            && ((this.document.type == "_transferencia_") 
                            && (this.LocationType == "TO"))))))
                {
                    foreach (control_inventario_ce.Data.Warehouse whs in this.invWarehouses)
                    {
                        if ((whs.manage_bin == 1))
                        {
                            locationWarehouses.Add(whs.code);
                        }
                    }
                }
                else
                {
                    // Without a chosen warehouse the candidates are the distinct destination
                    // warehouses for TO, otherwise the distinct origin warehouses; dictionary keys
                    // drop the repeats.
                    if (string.IsNullOrEmpty(this.Warehouse))
                    {
                        Dictionary<string, string> uniqueWarehouses = new Dictionary<string, string>();
                        foreach (control_inventario_ce.Data.Product product in this.product)
                        {
                            if ((this.LocationType == "TO"))
                            {
                                uniqueWarehouses[product.warehouse_destination] = null;
                            }
                            else
                            {
                                uniqueWarehouses[product.warehouse_origin] = null;
                            }
                        }
                        locationWarehouses = uniqueWarehouses.Keys.ToList();
                    }
                    else
                    {
                        locationWarehouses.Add(this.Warehouse);
                    }
                }
                // Each candidate is looked up in the loaded warehouse list; a code that is not
                // there makes Find return null, and the resulting exception lands in the catch
                // below, which closes the form.
                int mngCount = locationWarehouses.Where(whs => ((this.invWarehouses.Find(w => (w.code == whs)).manage_bin == 1))).Count();
                if ((mngCount == 0))
                {
                    // Leaves the timer running with a non-empty operation, so the next tick
                    // returns early and stops it.
                    this.operation = "empty";
                    this.loading.Visible = true;
                    this.loading.Text = "Las bodegas asignadas a los productos no tienen las ubicaciones activadas";
                    this.help.Visible = false;
                    this.codeTxt.Visible = false;
                    this.resetCheck.Visible = false;
                    continuarBtn.Visible = false;
                    timer.Enabled = true;
                    return;
                }
                this.loading.Visible = false;
                this.help.Visible = true;
                this.codeTxt.Visible = true;
                this.resetCheck.Visible = true;
                this.codeTxt.Focus();
                // The reset option is kept hidden for a plain location lookup.
                if ((string.IsNullOrEmpty(this.Warehouse) 
                            && ((this.product == null) 
                            && (this.LocationType == null))))
                {
                    this.resetCheck.Visible = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fallo la preparacion del listado de ubicaciones. Error: " + ex.Message);
                this.Close();
            }
        }
        
        private void LocationReader_GotFocus(object sender, System.EventArgs e)
        {
            // Closes only after a follow-up form has been opened; activations before that leave
            // the form open.
            if (WAIT)
            {
                this.Close();
            }
        }
        
        private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if ((e.Button.ToolTipText == "Volver"))
            {
                this.volver_Click();
            }
            else
            {
                if ((e.Button.ToolTipText == "Continuar"))
                {
                    this.continuar_Click();
                }
            }
        }
        
        private void volver_Click()
        {
            this.Close();
        }
        
        /// <summary>
        /// Checks the entered code and routes it by mode: a plain lookup goes to stock, non-read
        /// modes go to selection, and reads either continue to barcode reading or return the code.
        /// </summary>
        private void continuar_Click()
        {
            try
            {
                string LocationCode = null;
                // Any non-empty text counts as manual, so every non-empty code goes through the
                // format and existence checks.
                bool isManualRead = false;
                if (!string.IsNullOrEmpty(this.codeTxt.Text))
                {
                    LocationCode = this.codeTxt.Text;
                    isManualRead = true;
                }
                if (string.IsNullOrEmpty(LocationCode))
                {
                    this.help.Text = "Debes leer o ingresar manualmente el codigo de la ubicacion";
                    return;
                }
                // In codes containing DE-SISTEMA, every question mark becomes Ó before the checks
                // run.
                if ((LocationCode.Contains("DE-SISTEMA") 
                            && LocationCode.Contains("?")))
                {
                    LocationCode = LocationCode.Replace("?", "Ó");
                }
                Boolean isExistentLocation = true;
                try
                {
                    if (isManualRead)
                    {
                        // Needs word characters, a hyphen and at least one more character: 01-A1
                        // passes and A1 fails. The match is not anchored, so it may occur anywhere
                        // in the text.
                        Regex locRegex = new Regex("\\w+-.+");
                        if (!locRegex.IsMatch(LocationCode))
                        {
                            this.help.Text = "La ubicacion no tiene un formato valido";
                            this.codeTxt.Text = string.Empty;
                            this.codeTxt.Focus();
                            return;
                        }
                        isExistentLocation = this.service.ValidateLocationLocal(LocationCode);
                    }
                }
                catch (control_inventario_ce.WMSConnectionException ex)
                {
                    MessageBox.Show(ex.Message);
                    this.help.Text = "Fallo la validacion de la ubicacion";
                    this.codeTxt.Text = string.Empty;
                    this.codeTxt.Focus();
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    this.help.Text = "Fallo la validacion de la ubicacion: " + ex.Message;
                    this.codeTxt.Text = string.Empty;
                    this.codeTxt.Focus();
                    return;
                }
                if (!isExistentLocation)
                {
                    this.help.Text = "La ubicacion no se encuentra registrada en SAP";
                    this.codeTxt.Text = string.Empty;
                    this.codeTxt.Focus();
                    return;
                }
                // The warehouse is the text before the first hyphen, e.g. 01-A1-3 gives 01.
                string locationWarehouse = LocationCode.Split('-')[0];
                if ((string.IsNullOrEmpty(this.Warehouse) 
                            && ((this.product == null) 
                            && (this.LocationType == null))))
                {
                    WAIT = true;
                    control_inventario_ce.LocationStock locationStock = new control_inventario_ce.LocationStock(locationWarehouse, LocationCode);
                    locationStock.Show();
                    return;
                }
                if (!this.ForRead)
                {
                    // Transfers take every untyped or same-type product and stamp the type on
                    // them; other documents only take products whose destination warehouse equals
                    // the scanned one and leave their type unchanged.
                    if ((this.document.type == "_transferencia_"))
                    {
                        List<control_inventario_ce.Data.Product> items = this.product.Where(p => ((string.IsNullOrEmpty(p.location_type) 
                                        || (p.location_type == this.LocationType)))).ToList();
                        for (int i = 0; (i < items.Count); i++)
                        {
                            items[i].location_type = this.LocationType;
                        }
                        WAIT = true;
                        control_inventario_ce.LocationSelection locationSelection = new control_inventario_ce.LocationSelection(items, locationWarehouse, LocationCode, this.Reset);
                        locationSelection.Show();
                    }
                    else
                    {
                        List<control_inventario_ce.Data.Product> items = this.product.Where(p => ((string.IsNullOrEmpty(p.location_type) 
                                        || (p.location_type == this.LocationType)) 
                                        && (p.warehouse_destination == locationWarehouse))).ToList();
                        WAIT = true;
                        control_inventario_ce.LocationSelection locationSelection = new control_inventario_ce.LocationSelection(items, locationWarehouse, LocationCode, this.Reset);
                        locationSelection.Show();
                    }
                }
                else
                {
                    // Picking and transferencia documents, spelled without underscores unlike the
                    // check above, require some product whose location equals the code.
                    if (((this.document.type == "picking") 
                                || (this.document.type == "transferencia")))
                    {
                        int exists = this.product.Where(x => (x.location == LocationCode)).Count();
                        if ((exists == 0))
                        {
                            this.help.Text = "La ubicacion no corresponde a los productos indicados en el picking";
                            this.codeTxt.Text = string.Empty;
                            this.codeTxt.Focus();
                            return;
                        }
                    }
                    // Origin reads continue to barcode reading for that location; destination
                    // reads store the code in service.ReadLocation and close without setting WAIT.
                    if ((this.LocationType == "FROM"))
                    {
                        WAIT = true;
                        control_inventario_ce.ReaderCodeBar reader = new control_inventario_ce.ReaderCodeBar(this.product, LocationCode);
                        reader.Show();
                    }
                    else
                    {
                        this.service.ReadLocation = LocationCode;
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The loading label fills the panel until the first tick hides it. The two toolbar images
        /// line up with ImageIndex 0 and 1 of the buttons. The timer is created in components so
        /// Dispose releases it, and its interval here is replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(control_inventario_ce.LocationReader));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Label();
            this.resetCheck = new System.Windows.Forms.CheckBox();
            this.codeTxt = new System.Windows.Forms.TextBox();
            this.title = new System.Windows.Forms.Label();
            this.manualCheck = new System.Windows.Forms.CheckBox();
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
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
            this.panel1.Controls.Add(this.resetCheck);
            this.panel1.Controls.Add(this.codeTxt);
            this.panel1.Controls.Add(this.title);
            this.panel1.Controls.Add(this.manualCheck);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // loading
            // 
            this.loading.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 0);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 268);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // help
            // 
            this.help.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 207);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 38);
            this.help.Text = "Lee o ingresa manualmente el codigo de una ubicacion";
            // 
            // resetCheck
            // 
            this.resetCheck.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.resetCheck.Location = new System.Drawing.Point(3, 248);
            this.resetCheck.Name = "resetCheck";
            this.resetCheck.Size = new System.Drawing.Size(117, 20);
            this.resetCheck.TabIndex = 15;
            this.resetCheck.Text = "Resetear";
            // 
            // codeTxt
            // 
            this.codeTxt.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.codeTxt.Location = new System.Drawing.Point(3, 32);
            this.codeTxt.Name = "codeTxt";
            this.codeTxt.Size = new System.Drawing.Size(232, 23);
            this.codeTxt.TabIndex = 7;
            // 
            // title
            // 
            this.title.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Ubicaciones";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // manualCheck
            // 
            this.manualCheck.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.manualCheck.Location = new System.Drawing.Point(126, 248);
            this.manualCheck.Name = "manualCheck";
            this.manualCheck.Size = new System.Drawing.Size(109, 20);
            this.manualCheck.TabIndex = 21;
            this.manualCheck.Text = "Manual";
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
            // timer
            // 
            this.timer.Interval = 1000;
            // 
            // LocationReader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "LocationReader";
            this.Text = "Ubicaciones";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
