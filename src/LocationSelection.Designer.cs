namespace control_inventario_ce {
    partial class LocationSelection {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocationSelection));
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.container = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.loading = new System.Windows.Forms.Label();
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.seleccionarBtn = new System.Windows.Forms.ToolBarButton();
            this.container.SuspendLayout();
            this.SuspendLayout();
            // 
            // container
            // 
            this.container.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.container.AutoScroll = true;
            this.container.BackColor = System.Drawing.Color.White;
            this.container.Controls.Add(this.title);
            this.container.Controls.Add(this.label8);
            this.container.Controls.Add(this.loading);
            this.container.Location = new System.Drawing.Point(0, 23);
            this.container.Name = "container";
            this.container.Size = new System.Drawing.Size(640, 432);
            // 
            // title
            // 
            this.title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(0, 0);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(625, 26);
            this.title.Text = "Ubicaciones";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(13, 5100);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(195, 32);
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(0, 50);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(625, 200);
            this.loading.Text = "Cargando";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.seleccionarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // seleccionarBtn
            // 
            this.seleccionarBtn.ImageIndex = 1;
            this.seleccionarBtn.ToolTipText = "Seleccionar";
            // 
            // LocationSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.container);
            this.Name = "LocationSelection";
            this.Text = "Lotes/Series";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.container.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Panel container;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton seleccionarBtn;
    }
}
