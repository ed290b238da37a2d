namespace control_inventario_ce {
    public partial class ProductStock {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.DataGrid stockList;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Panel panel1;

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(control_inventario_ce.ProductStock));
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.title = new System.Windows.Forms.Label();
            this.stockList = new System.Windows.Forms.DataGrid();
            this.loading = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            // 			
            // title
            //
            this.title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Stock Producto";	
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // stockList
            // 
            this.stockList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.stockList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.stockList.Location = new System.Drawing.Point(3, 32);
            this.stockList.Name = "stockList";
            this.stockList.Size = new System.Drawing.Size(232, 236);
            this.stockList.TabIndex = 7;
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 172);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.stockList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // ProductStock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "ProductStock";
            this.Text = "Ubicacion";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
