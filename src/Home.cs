/*
 * Runs the sign-in screen. A 500 ms timer defers each slow step, so the event handler can return
 * and the loading label can show before the service call runs. The constructor queues "init",
 * which closes every open form that is not a Home and then either forwards an existing session or
 * loads the company list. Continuar validates the inputs and queues "login". timer_Tick reads and
 * clears the shared operation field, then dispatches to Init, LoadCompanies or Authenticate. A
 * successful login sets WAIT and opens the next form, and the next Activated event on this form
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class Home : Form
    {
        /// <summary>
        /// Owns the timer, so Dispose releases the timer together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label companyLbl;
        private System.Windows.Forms.ComboBox companyCmb;
        private System.Windows.Forms.Label rutLbl;
        private System.Windows.Forms.TextBox rutTxt;
        private System.Windows.Forms.Label passwordLbl;
        private System.Windows.Forms.TextBox passwordTxt;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton continuarBtn;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Timer timer;

        /// <summary>
        /// Shared by every step: Authenticate changes its company and token, and Init and Forward
        /// query it.
        /// </summary>
        private Service service = new Service();
        /// <summary>
        /// Name of the step the next timer tick runs. It is set when the timer is enabled and
        /// cleared by timer_Tick.
        /// </summary>
        private string operation;
        /// <summary>
        /// Stays false until Forward runs; once it is true, the next activation of this form closes
        /// it.
        /// </summary>
        private bool WAIT;
        private const string HELP = "Selecciona la empresa, ingresa tu rut y password y presiona Continuar";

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Home));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.panel1 = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
            this.companyLbl = new System.Windows.Forms.Label();
            this.companyCmb = new System.Windows.Forms.ComboBox();
            this.rutLbl = new System.Windows.Forms.Label();
            this.rutTxt = new System.Windows.Forms.TextBox();
            this.passwordLbl = new System.Windows.Forms.Label();
            this.passwordTxt = new System.Windows.Forms.TextBox();
            this.help = new System.Windows.Forms.Label();
            this.loading = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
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
            this.panel1.Controls.Add(this.passwordTxt);
            this.panel1.Controls.Add(this.passwordLbl);
            this.panel1.Controls.Add(this.rutTxt);
            this.panel1.Controls.Add(this.rutLbl);
            this.panel1.Controls.Add(this.companyCmb);
            this.panel1.Controls.Add(this.companyLbl);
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
            this.title.Text = "Inicio de Sesion";
            this.title.TextAlign = ContentAlignment.TopCenter;
            // 
            // companyLbl
            // 
            this.companyLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.companyLbl.Location = new System.Drawing.Point(3, 32);
            this.companyLbl.Name = "companyLbl";
            this.companyLbl.Size = new System.Drawing.Size(232, 20);
            this.companyLbl.Text = "Empresa";
            // 
            // companyCmb
            // 
            this.companyCmb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.companyCmb.DropDownStyle = ComboBoxStyle.DropDownList;
            this.companyCmb.Location = new System.Drawing.Point(3, 50);
            this.companyCmb.Name = "companyCmb";
            this.companyCmb.Size = new System.Drawing.Size(232, 23);
            this.companyCmb.TabIndex = 1;
            // 
            // rutLbl
            // 
            this.rutLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.rutLbl.Location = new System.Drawing.Point(3, 76);
            this.rutLbl.Name = "rutLbl";
            this.rutLbl.Size = new System.Drawing.Size(232, 20);
            this.rutLbl.Text = "Rut";
            // 
            // rutTxt
            // 
            this.rutTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.rutTxt.Location = new System.Drawing.Point(3, 94);
            this.rutTxt.Name = "rutTxt";
            this.rutTxt.Size = new System.Drawing.Size(232, 23);
            this.rutTxt.TabIndex = 2;
            // 
            // passwordLbl
            // 
            this.passwordLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.passwordLbl.Location = new System.Drawing.Point(3, 120);
            this.passwordLbl.Name = "passwordLbl";
            this.passwordLbl.Size = new System.Drawing.Size(232, 20);
            this.passwordLbl.Text = "Password";
            // 
            // passwordTxt
            // 
            this.passwordTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.passwordTxt.Location = new System.Drawing.Point(3, 138);
            this.passwordTxt.Name = "passwordTxt";
            this.passwordTxt.PasswordChar = '*';
            this.passwordTxt.Size = new System.Drawing.Size(232, 23);
            this.passwordTxt.TabIndex = 3;
            // 
            // help
            // 
            this.help.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 167);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 64);
            this.help.Text = HELP;
            // 
            // loading
            // 
            this.loading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 236);
            this.loading.Text = "Cargando empresas...";
            this.loading.TextAlign = ContentAlignment.TopCenter;
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // continuarBtn
            // 
            this.continuarBtn.ImageIndex = 0;
            this.continuarBtn.ToolTipText = "Continuar";
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            // 
            // Home
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Menu = this.mainMenu;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "Home";
            // un Home abierto por Logout cubre al primero, que espera detras para cerrar la aplicacion
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Control Inventario";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public Home()
        {
            InitializeComponent();

            // The Salir menu item is added after InitializeComponent and only closes the form.
            MenuItem salir = new MenuItem();
            salir.Text = "Salir";
            salir.Click += new EventHandler(this.salirMenu_Click);
            this.mainMenu.MenuItems.Add(salir);

            // The loading label covers the fields until the first company load finishes, because
            // LoadCompanies hides it in every path.
            this.loading.Visible = true;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.Activated += new EventHandler(this.Home_GotFocus);

            this.operation = "init";
            this.timer.Interval = 500;
            this.timer.Enabled = true;
        }

        // Home queda detras de la sesion (es el formulario principal): al cerrarse la sesion termina la aplicacion
        private void Home_GotFocus(object sender, EventArgs e)
        {
            if (this.WAIT)
            {
                this.Close();
            }
        }

        private void salirMenu_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and the operation cleared before the step runs, so each queued
            // step runs once; a later click queues the next one.
            this.timer.Enabled = false;
            string current = this.operation;
            this.operation = null;

            switch (current)
            {
                case "init":
                    this.Init();
                    break;
                case "companies":
                    this.LoadCompanies();
                    break;
                case "login":
                    // Only AUTHORIZED moves on and leaves the loading label up. UNAUTHORIZED and
                    // AUTH_ERROR both hide it so the fields can be edited again, with the help
                    // text already set by Authenticate.
                    if (this.Authenticate() == Login.AUTHORIZED)
                    {
                        this.Forward();
                    }
                    else
                    {
                        this.loading.Visible = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs from the constructor's first tick. The open forms are copied with ToList before any
        /// is closed, so closing them does not change the collection being enumerated; every Home
        /// instance is kept open.
        /// </summary>
        private void Init()
        {
            // despues de Logout los formularios de la sesion anterior siguen abiertos detras de este Home
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!(form is Home))
                {
                    form.Close();
                }
            }

            // A stored session skips the login fields; otherwise the company list is loaded.
            if (this.service.IsAuth())
            {
                this.Forward();
                return;
            }
            this.LoadCompanies();
        }

        /// <summary>
        /// Each company becomes a ComboboxItem holding the name as Text and the code as Value,
        /// which Authenticate reads back. The loading label is hidden after the try in every
        /// outcome.
        /// </summary>
        private void LoadCompanies()
        {
            try
            {
                List<CompanyItem> companies = this.service.GetCompanies();
                this.companyCmb.Items.Clear();
                foreach (CompanyItem company in companies)
                {
                    this.companyCmb.Items.Add(new ComboboxItem { Text = company.Name, Value = company.Code });
                }

                // With zero companies the combo stays empty, so Continuar reloads the list instead
                // of logging in. With exactly one company it is preselected and needs no tap.
                this.help.Text = companies.Count == 0 ? "No hay empresas disponibles" : HELP;
                if (companies.Count == 1)
                {
                    this.companyCmb.SelectedIndex = 0;
                }
            }
            catch (WMSConnectionException ex)
            {
                // A connection failure also shows a message box; other errors only go to the help
                // label with their message.
                MessageBox.Show(ex.Message);
                this.help.Text = "No lograron cargarse las empresas";
            }
            catch (Exception ex)
            {
                this.help.Text = "No lograron cargarse las empresas: " + ex.Message;
            }
            this.loading.Visible = false;
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Continuar")
            {
                this.continuar_Click();
            }
        }

        private void continuar_Click()
        {
            // An empty combo means the company load failed or returned nothing, so Continuar
            // retries that load instead of validating.
            if (this.companyCmb.Items.Count == 0)
            {
                this.loading.Text = "Cargando empresas...";
                this.loading.Visible = true;
                this.operation = "companies";
                this.timer.Interval = 500;
                this.timer.Enabled = true;
                return;
            }
            if (this.companyCmb.SelectedItem == null)
            {
                this.help.Text = "Debes seleccionar una empresa";
                return;
            }
            // The rut is checked and later sent trimmed, while the password is checked and
            // compared exactly as typed.
            if (this.rutTxt.Text.Trim().Length == 0)
            {
                this.help.Text = "Debes ingresar tu rut";
                return;
            }
            if (this.passwordTxt.Text.Length == 0)
            {
                this.help.Text = "Debes ingresar tu password";
                return;
            }

            this.loading.Text = "Validando usuario...";
            this.loading.Visible = true;
            this.operation = "login";
            this.timer.Interval = 500;
            this.timer.Enabled = true;
        }

        // Valida el rut y password ingresados contra el usuario de la empresa y lo guarda como usuario activo
        private Login Authenticate()
        {
            // Stays UNAUTHORIZED for a wrong password, an inactive user, a missing user or a
            // server rejection. Save, connection and other failures give AUTH_ERROR, and
            // timer_Tick treats both non-authorized results the same.
            Login result = Login.UNAUTHORIZED;
            try
            {
                // Company and token are cleared, then the selected company code is set before
                // RemoteLogin is called.
                this.service.SetCompany(null);
                this.service.SetToken(null);
                this.service.SetCompany((this.companyCmb.SelectedItem as ComboboxItem).Value.ToString());

                User user = this.service.RemoteLogin(this.rutTxt.Text.Trim());
                // Checks run in order: an exact password match, then an active flag equal to 1,
                // then SaveUser returning Result.OK. Only passing all three gives AUTHORIZED.
                if (user.password != this.passwordTxt.Text)
                {
                    this.help.Text = "Rut o password incorrectos";
                }
                else if (user.active != 1)
                {
                    this.help.Text = "Usuario inactivo";
                }
                else if (this.service.SaveUser(user) != Result.OK)
                {
                    this.help.Text = "No fue posible guardar el usuario";
                    result = Login.AUTH_ERROR;
                }
                else
                {
                    result = Login.AUTHORIZED;
                }
            }
            catch (WMSConnectionException ex)
            {
                MessageBox.Show(ex.Message);
                this.help.Text = "No fue posible iniciar sesion";
                result = Login.AUTH_ERROR;
            }
            catch (NullReferenceException)
            {
                this.help.Text = "Usuario no encontrado";
            }
            catch (ServerApiException ex)
            {
                // el servidor rechazo (p. ej. 404 "Usuario no encontrado"): se muestra su MessageResponse
                string message = ex.Message;
                // The exception message is tried as a serialized response. If parsing fails or
                // MessageResponse is null, the raw message is shown.
                try { message = this.service.DeserializeResponse<object>(ex.Message).MessageResponse ?? message; } catch { }
                this.help.Text = message;
            }
            catch (Exception ex)
            {
                this.help.Text = "No fue posible iniciar sesion: " + ex.Message;
                result = Login.AUTH_ERROR;
            }

            // Any outcome but AUTHORIZED clears company and token again, so no partial session
            // stays on the service.
            if (result != Login.AUTHORIZED)
            {
                this.service.SetCompany(null);
                this.service.SetToken(null);
            }
            return result;
        }

        private void Forward()
        {
            // Set before the next form is shown, so that when that form closes and this one is
            // activated again, Home_GotFocus closes it.
            this.WAIT = true;
            // The initial load form opens until the service reports the load finished; after that
            // Document opens directly.
            Form next = this.service.IsInitialLoadFinished() ? (Form)new Document() : new InitialLoad();
            next.Show();
        }
    }
}
