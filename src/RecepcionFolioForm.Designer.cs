namespace control_inventario_ce
{
	using System.Windows.Forms;
	using System.Drawing;

	public partial class RecepcionFolioForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolBar toolbar;
		private System.Windows.Forms.ComboBox typeCmb;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox folioTxt;
		private System.Windows.Forms.Label help;
		private System.Windows.Forms.ToolBarButton volverBtn;
		private System.Windows.Forms.ToolBarButton continuarBtn;
		private System.Windows.Forms.ImageList icons;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tasaCtxt;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecepcionFolioForm));
			this.label1 = new System.Windows.Forms.Label();
			this.toolbar = new System.Windows.Forms.ToolBar();
			this.volverBtn = new System.Windows.Forms.ToolBarButton();
			this.continuarBtn = new System.Windows.Forms.ToolBarButton();
			this.icons = new System.Windows.Forms.ImageList();
			this.typeCmb = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.folioTxt = new System.Windows.Forms.TextBox();
			this.help = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tasaCtxt = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.BackColor = System.Drawing.Color.Gainsboro;
			this.label1.Location = new System.Drawing.Point(3, 27);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 20);
			this.label1.Text = "Tipo Documento";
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
			// icons
			// 
			this.icons.Images.Clear();
			this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			// 
			// typeCmb
			// 
			this.typeCmb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.typeCmb.Location = new System.Drawing.Point(3, 50);
			this.typeCmb.Name = "typeCmb";
			this.typeCmb.Size = new System.Drawing.Size(232, 23);
			this.typeCmb.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.BackColor = System.Drawing.Color.Gainsboro;
			this.label2.Location = new System.Drawing.Point(3, 83);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(232, 20);
			this.label2.Text = "Numero Folio";
			// 
			// folioTxt
			// 
			this.folioTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.folioTxt.Location = new System.Drawing.Point(3, 106);
			this.folioTxt.Name = "folioTxt";
			this.folioTxt.Size = new System.Drawing.Size(232, 23);
			this.folioTxt.TabIndex = 4;
			// 			
			// help
			//
			this.help.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.help.BackColor = System.Drawing.Color.Gainsboro;
			this.help.Location = new System.Drawing.Point(0, 227);
			this.help.Name = "help";
			this.help.Size = new System.Drawing.Size(238, 68);
			this.help.Text = "Selecciona tipo de documento e ingresa numero de folio";
			//
			// label3 (Tasa de Cambio)
			//
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.BackColor = System.Drawing.Color.Gainsboro;
			this.label3.Location = new System.Drawing.Point(3, 140);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(232, 20);
			this.label3.Text = "(Valor Tasa de Cambio)"; // Default text
			//
			// tasaCtxt (Tasa de Cambio TextBox)
			//
			this.tasaCtxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tasaCtxt.Location = new System.Drawing.Point(3, 164);
			this.tasaCtxt.Name = "tasaCtxt";
			this.tasaCtxt.Size = new System.Drawing.Size(232, 23);
			this.tasaCtxt.TabIndex = 8;
			//
			// RecepcionFolioForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(238, 295);
			this.Controls.Add(this.tasaCtxt);
            		this.Controls.Add(this.label3);
			this.Controls.Add(this.help);
			this.Controls.Add(this.folioTxt);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.typeCmb);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.toolbar);
			this.Name = "RecepcionFolioForm";
			this.Text = "Folio";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
