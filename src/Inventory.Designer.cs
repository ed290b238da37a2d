namespace control_inventario_ce
{
    partial class Inventory
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Inventory));
            this.panel1 = new System.Windows.Forms.Panel();
            this.targetProduct = new System.Windows.Forms.ComboBox();
            this.loading = new System.Windows.Forms.Label();
            this.productList = new System.Windows.Forms.DataGrid();
            this.title = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.leerBtn = new System.Windows.Forms.ToolBarButton();
            this.bodegaBtn = new System.Windows.Forms.ToolBarButton();
            this.loteBtn = new System.Windows.Forms.ToolBarButton();
            this.locationBtn = new System.Windows.Forms.ToolBarButton();
            this.stockBtn = new System.Windows.Forms.ToolBarButton();
            this.eliminarBtn = new System.Windows.Forms.ToolBarButton();
            this.cambiarBtn = new System.Windows.Forms.ToolBarButton();
            this.limpiarBtn = new System.Windows.Forms.ToolBarButton();
            this.enviarBtn = new System.Windows.Forms.ToolBarButton();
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
            this.panel1.Controls.Add(this.targetProduct);
            this.panel1.Controls.Add(this.productList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // targetProduct
            // 
            this.targetProduct.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.targetProduct.Location = new System.Drawing.Point(3, 32);
            this.targetProduct.Name = "targetProduct";
            this.targetProduct.Size = new System.Drawing.Size(232, 23);
            this.targetProduct.TabIndex = 4;
            this.targetProduct.Visible = false;
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 236);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // productList
            // 
            this.productList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.productList.Location = new System.Drawing.Point(3, 32);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 236);
            this.productList.TabIndex = 2;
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
            this.toolbar.Buttons.Add(this.leerBtn);
            this.toolbar.Buttons.Add(this.bodegaBtn);
            this.toolbar.Buttons.Add(this.loteBtn);
            this.toolbar.Buttons.Add(this.locationBtn);
            this.toolbar.Buttons.Add(this.stockBtn);
            this.toolbar.Buttons.Add(this.eliminarBtn);
            this.toolbar.Buttons.Add(this.cambiarBtn);
            this.toolbar.Buttons.Add(this.limpiarBtn);
            this.toolbar.Buttons.Add(this.enviarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // leerBtn
            // 
            this.leerBtn.ImageIndex = 1;
            this.leerBtn.ToolTipText = "Leer";
            // 
            // bodegaBtn
            // 
            this.bodegaBtn.ImageIndex = 6;
            this.bodegaBtn.ToolTipText = "Bodega";
            // 
            // loteBtn
            // 
            this.loteBtn.ImageIndex = 9;
            this.loteBtn.ToolTipText = "Lote";
            // 
            // locationBtn
            // 
            this.locationBtn.ImageIndex = 5;
            this.locationBtn.ToolTipText = "Ubicacion";
            // 
            // stockBtn
            // 
            this.stockBtn.ImageIndex = 7;
            this.stockBtn.ToolTipText = "Stock";
            // 
            // eliminarBtn
            // 
            this.eliminarBtn.ImageIndex = 4;
            this.eliminarBtn.ToolTipText = "Eliminar";
            // 
            // cambiarBtn
            // 
            this.cambiarBtn.ImageIndex = 8;
            this.cambiarBtn.ToolTipText = "Cambiar";
            // 
            // limpiarBtn
            // 
            this.limpiarBtn.ImageIndex = 10;
            this.limpiarBtn.ToolTipText = "Deshacer";
            // 
            // enviarBtn
            // 
            this.enviarBtn.ImageIndex = 3;
            this.enviarBtn.ToolTipText = "Enviar";
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            // 
            // Inventory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "Inventory";
            this.Text = "Productos";
            this.Activated += new System.EventHandler(this.Inventory_GotFocus);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton leerBtn;
        private System.Windows.Forms.ToolBarButton enviarBtn;
        private System.Windows.Forms.ComboBox targetProduct;
        private System.Windows.Forms.ToolBarButton eliminarBtn;
        private System.Windows.Forms.ToolBarButton locationBtn;
        private System.Windows.Forms.ToolBarButton bodegaBtn;
        private System.Windows.Forms.ToolBarButton stockBtn;
        private System.Windows.Forms.ToolBarButton cambiarBtn;
        private System.Windows.Forms.ToolBarButton loteBtn;
        private System.Windows.Forms.ToolBarButton limpiarBtn;
    }
}
