/*
 * Shows the active user's details in a small form. The constructor shows a loading label and arms
 * a one-second timer. The first tick fills the disabled text boxes from the service's active user
 * and hides the label. The toolbar's one button, matched by its tooltip text, closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace control_inventario_ce
{
	public class Config : Form
	{
		public Config()
		{
			InitializeComponent();
			service = new Service();
			loading.Visible = true;
			timer.Tick += timer_Tick;
			timer.Interval = 1000;
			timer.Enabled = true;
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Disabling the timer first makes this a one-shot load, so ActiveUser is read once, a
			// second after construction.
			timer.Enabled = false;
			Data.User activeUser = service.ActiveUser;
			rutText.Text = "Rut: " + activeUser.rut;
			nombreText.Text = "Nombre: " + activeUser.first_name + " " + activeUser.last_name;
			areaText.Text = "Area: " + activeUser.area;
			positionText.Text = "Cargo: " + activeUser.position;
			phoneText.Text = "Telefono: " + activeUser.phone;
			loading.Text = "";
			loading.Visible = false;
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons are told apart by tooltip text, so changing "Volver" in InitializeComponent
			// stops this dispatch from matching.
			if (e.Button.ToolTipText == "Volver")
			{
				volver_Click();
			}
		}

		private void volver_Click()
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(Config));
			panel1 = new System.Windows.Forms.Panel();
			loading = new System.Windows.Forms.Label();
			phoneText = new System.Windows.Forms.TextBox();
			positionText = new System.Windows.Forms.TextBox();
			areaText = new System.Windows.Forms.TextBox();
			nombreText = new System.Windows.Forms.TextBox();
			rutText = new System.Windows.Forms.TextBox();
			title = new System.Windows.Forms.Label();
			toolbar = new System.Windows.Forms.ToolBar();
			volverBtn = new System.Windows.Forms.ToolBarButton();
			icons = new System.Windows.Forms.ImageList();
			components = new System.ComponentModel.Container();
			timer = new System.Windows.Forms.Timer(components);
			panel1.SuspendLayout();
			SuspendLayout();
			panel1.BackColor = Color.White;
			panel1.Controls.Add(loading);
			panel1.Controls.Add(phoneText);
			panel1.Controls.Add(positionText);
			panel1.Controls.Add(areaText);
			panel1.Controls.Add(nombreText);
			panel1.Controls.Add(rutText);
			panel1.Controls.Add(title);
			panel1.Dock = DockStyle.Fill;
			panel1.Location = new Point(0, 24);
			panel1.Name = "panel1";
			panel1.Size = new Size(238, 271);
			loading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			loading.BackColor = Color.Gainsboro;
			loading.Location = new Point(3, 32);
			loading.Name = "loading";
			loading.Size = new Size(232, 154);
			loading.Text = "Cargando...";
			loading.TextAlign = ContentAlignment.TopCenter;
			phoneText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			phoneText.Enabled = false;
			phoneText.Location = new Point(3, 148);
			phoneText.Name = "phoneText";
			phoneText.Size = new Size(232, 23);
			phoneText.TabIndex = 6;
			positionText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			positionText.Enabled = false;
			positionText.Location = new Point(3, 119);
			positionText.Name = "positionText";
			positionText.Size = new Size(232, 23);
			positionText.TabIndex = 5;
			areaText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			areaText.Enabled = false;
			areaText.Location = new Point(3, 90);
			areaText.Name = "areaText";
			areaText.Size = new Size(232, 23);
			areaText.TabIndex = 4;
			nombreText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			nombreText.Enabled = false;
			nombreText.Location = new Point(3, 61);
			nombreText.Name = "nombreText";
			nombreText.Size = new Size(232, 23);
			nombreText.TabIndex = 3;
			rutText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			rutText.Enabled = false;
			rutText.Location = new Point(3, 32);
			rutText.Name = "rutText";
			rutText.Size = new Size(232, 23);
			rutText.TabIndex = 2;
			title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			title.BackColor = Color.Gainsboro;
			title.Font = new Font("Tahoma", 12f, FontStyle.Bold);
			title.Location = new Point(3, 3);
			title.Name = "title";
			title.Size = new Size(232, 26);
			title.Text = "Configuracion";
			title.TextAlign = ContentAlignment.TopCenter;
			toolbar.Buttons.Add(volverBtn);
			toolbar.ImageList = icons;
			toolbar.Name = "toolbar";
			toolbar.ButtonClick += new ToolBarButtonClickEventHandler(toolbar_ButtonClick);
			volverBtn.ImageIndex = 0;
			volverBtn.ToolTipText = "Volver";
			icons.Images.Clear();
			icons.Images.Add((Image)componentResourceManager.GetObject("resource"));
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			BackColor = Color.White;
			ClientSize = new Size(238, 295);
			Controls.Add(panel1);
			Controls.Add(toolbar);
			Name = "Config";
			Text = "Ajustes";
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}

		private Service service;

		private IContainer components;

		private Panel panel1;

		private ToolBar toolbar;

		private TextBox rutText;

		private Label title;

		private TextBox phoneText;

		private TextBox positionText;

		private TextBox areaText;

		private TextBox nombreText;

		private Label loading;

		private System.Windows.Forms.Timer timer;

		private ToolBarButton volverBtn;

		private ImageList icons;
	}
}
