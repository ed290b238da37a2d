/*
 * A Windows Forms screen that takes one new password and sends it to Service.ChangePassword when
 * the toolbar's continue button is pressed. Toolbar clicks are routed by the button's tooltip
 * text, and "Volver" closes the form. Empty input or input shorter than 6 characters is rejected
 * before any service call. Every outcome, including each error, is written into the help label,
 * and a WMSConnectionException is also shown in a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using control_inventario_ce.Data;
using System.ComponentModel;

namespace control_inventario_ce
{
	public class ChangePassword : Form
	{      
		private IContainer components;
        private Label title;
        private Label password1Lbl;
        private TextBox password1Txt;
        private Label help;
        private ToolBar toolbar;
        private ToolBarButton backButton;
        private ToolBarButton continuarBtn;
        private ImageList icons;

        private Service service;


		protected override void Dispose(bool disposing)
		{
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePassword));
            this.title = new System.Windows.Forms.Label();
            this.password1Lbl = new System.Windows.Forms.Label();
            this.password1Txt = new System.Windows.Forms.TextBox();
            this.help = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.icons = new System.Windows.Forms.ImageList();
            this.backButton = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();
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
            this.title.Text = "Cambio Password";
            this.title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // password1Lbl
            // 
            this.password1Lbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.password1Lbl.Location = new System.Drawing.Point(3, 41);
            this.password1Lbl.Name = "password1Lbl";
            this.password1Lbl.Size = new System.Drawing.Size(232, 20);
            this.password1Lbl.Text = "Nueva Password";
            // 
            // password1Txt
            // 
            this.password1Txt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.password1Txt.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.password1Txt.Location = new System.Drawing.Point(3, 64);
            this.password1Txt.Name = "password1Txt";
            this.password1Txt.Size = new System.Drawing.Size(232, 26);
            this.password1Txt.TabIndex = 3;
            // 
            // help
            // 
            this.help.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 189);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 106);
            this.help.Text = "Ingresa tu nueva password";
            this.help.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.backButton);
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // backButton
            // 
            this.backButton.ImageIndex = 0;
            this.backButton.ToolTipText = "Volver";
            // 
            // continuarBtn
            // 
            this.continuarBtn.ImageIndex = 1;
            this.continuarBtn.ToolTipText = "Continuar";
            // 
            // ChangePassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.help);
            this.Controls.Add(this.password1Txt);
            this.Controls.Add(this.password1Lbl);
            this.Controls.Add(this.title);
            this.Name = "ChangePassword";
            this.Text = "Password";
            this.ResumeLayout(false);
            
		}

        public ChangePassword()
        {
            this.InitializeComponent();
            this.service = new Service();
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are recognised only by their ToolTipText, so changing the tooltips set in
            // InitializeComponent silently disables the matching action.
            if(e.Button.ToolTipText == "Volver")
            {
                this.Close();
                return;
            }

            if(e.Button.ToolTipText == "Continuar")
            {
                this.OnChangePassword();
            }
        }


		private void OnChangePassword()
		{

            if( string.IsNullOrEmpty(this.password1Txt.Text))
			{
                this.help.Text = "Debes ingresar la nueva password";
                return;
            }
            
            // For example, "abc12" has length 5 and is rejected here, while "abc123" passes to the
            // service.
            if(this.password1Txt.Text.Length < 6)
            {
                this.help.Text = "Debes ingresar una password de 6 o mas caracteres";
                return;
            }

            try{

                this.service.ChangePassword(this.password1Txt.Text);
                this.help.Text = "Password modificada correctamente!";
                // The box is cleared only on success, so after a failure the user can retry
                // without retyping.
                this.password1Txt.Text = "";

            }catch(WMSConnectionException wmsex)
            {
                MessageBox.Show(wmsex.Message);

                // The new font is never reset, so every later help message on this form also uses
                // the smaller serif font.
                this.help.Font = new Font(FontFamily.GenericSerif, 8F, FontStyle.Regular);
                this.help.Text = wmsex.Message;

            }catch(Exception ex){

                // Present any error
                this.help.Text = "Fallo el cambio de password, intentalo nuevamente: " + ex.Message;
            }
        }
    }
}
