/*
 * A modal dialog lets the user pick a company and then one of that company's camera kits, and
 * saves the choice as settings. The company list is loaded once, before any control exists.
 * Picking a company builds DadosBasicos from the matching entry and reloads the kits for its ID.
 * Picking a kit stores it on DadosBasicos and shows Confirmar, which hands DadosBasicos to
 * ParametrizadoBLL and closes with OK, while Cancelar closes with Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Filmagem.Model.BLL;
using Filmagem.Model.DTO;
using Filmagem.Model.DTO.Dominio;

namespace Filmagem.Controller.Formularios
{
    public class PaineldeConfiguracaoInicial : Form
    {
        #region PARAMETROS
        private List<EmpresaDTO> ListaEmpresas;
        private List<KitCameraDTO> ListaKitCamera;
        /// <summary>
        /// Stays null until a company is chosen; the kit handler and AtualizarConfigs write to or
        /// pass it, so they rely on that choice having come first.
        /// </summary>
        private EmpresaDominioDTO DadosBasicos;
        #endregion

        #region CONTROLES
        private Button btnCancelar;
        private Button btnConfirmar;
        private ComboBox dropDownEmpresa;
        private ComboBox dropDownKitCamera;
        private Label lblEmpresa;
        private Label lblKitCamera;
        private IContainer components = null;
        #endregion

        #region CONSTRUTOR
        /// <summary>
        /// PopularParametrosClasse touches no control, so it can run before InitializeComponent,
        /// but InicializarForm must come after it because it uses the dropdowns and buttons.
        /// </summary>
        public PaineldeConfiguracaoInicial()
        {
            PopularParametrosClasse();
            InitializeComponent();
            InicializarForm();
        }
        #endregion


        #region INICIALIZADORES
        public void InicializarForm()
        {
            DesativarBotaoConfirmar();
            DesativarDropDownKitCamera();
            AtivarDropDownEmpresa();
        }

        public void PopularParametrosClasse() => ListaEmpresas = new PainelConfiguracaoInicialBLL().ConsultarTodasEmpresas();
        #endregion

        #region DROPDOWN EMPRESAS
        public void AtivarDropDownEmpresa()
        {
            PopularDropDownEmpresa();
            dropDownEmpresa.Visible = true;
            lblEmpresa.Visible = true;
        }

        public void PopularDropDownEmpresa()
        {
            // Filling only an empty list keeps repeated calls from adding each company name twice.
            if (dropDownEmpresa.Items.Count != 0)
                return;

            foreach (var empresa in ListaEmpresas)
                dropDownEmpresa.Items.Add(empresa.Nome);
        }
        #endregion

        #region DROPDOWN KIT CAMERA
        public void AtivarDropDownKitCamera()
        {
            // Clearing first drops the previous company's kits and hides Confirmar, so a kit must
            // be picked again after every company change.
            DesfazerSelecaoKitCamera();
            PopularDropDownKitCamera();
            dropDownKitCamera.Visible = true;
            lblKitCamera.Visible = true;
        }

        public void PopularDropDownKitCamera()
        {
            ListaKitCamera = new PainelConfiguracaoInicialBLL().ConsultarKitsCameraPorEmpresa(DadosBasicos.EmpresaID);

            foreach (var kitCamera in ListaKitCamera)
                dropDownKitCamera.Items.Add(kitCamera.Nome);
        }

        public void DesativarDropDownKitCamera()
        {
            dropDownKitCamera.Items.Clear();
            dropDownKitCamera.Visible = false;
            lblKitCamera.Visible = false;
        }

        public void DesfazerSelecaoKitCamera()
        {
            DesativarBotaoConfirmar();
            // When a kit was selected, clearing the selection raises SelectedIndexChanged; the kit
            // handler then sees a null item and only hides Confirmar.
            dropDownKitCamera.SelectedItem = null;
            dropDownKitCamera.SelectedText = string.Empty;
            dropDownKitCamera.Items.Clear();
        }
        #endregion

        #region BOTAO CONFIRMAR
        public void DesativarBotaoConfirmar() => btnConfirmar.Visible = false;
        public void AtivarBotaoConfirmar() => btnConfirmar.Visible = true;
        #endregion

        #region DROPDOWN EVENTOS
        public void dropDownEmpresa_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var dropdown = (ComboBox)sender;

            // The lookup is by display name, so if two companies share a name the first one in
            // ListaEmpresas is used.
            PopularDadosBasicosEmpresa(ListaEmpresas.FirstOrDefault(empresa => empresa.Nome == (string)dropdown.SelectedItem));
            AtivarDropDownKitCamera();
        }

        private void PopularDadosBasicosEmpresa(EmpresaDTO empresa)
        {
             DadosBasicos = new EmpresaDominioDTO()
             {
                 EmpresaID = empresa.EmpresaID,
                 Nome = empresa.Nome,
                 CNPJ = empresa.CNPJ,
                 DataInsercao = empresa.DataInsercao,
             };
        }
        #endregion

        public void AtualizarConfigs()
        {
            new ParametrizadoBLL().AtualizarSettings(DadosBasicos);
        }

        #region DESELECIONAR DROPDOWN
        /// <summary>
        /// Returns true after hiding Confirmar when nothing is selected, telling the caller to stop
        /// before reading the selected item.
        /// </summary>
        private bool DeselecionarDropdown(ComboBox dropdown)
        {
            if (dropdown.SelectedItem == null)
            {
                DesativarBotaoConfirmar();
                return true;
            }

            return false;
        }
        #endregion

        #region DROPDOWN KIT EVENTOS
        public void dropDownKitCamera_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var dropdown = (ComboBox)sender;

            if (DeselecionarDropdown(dropdown))
                return;

            // Kits are matched by name as well, so the first kit in ListaKitCamera with that name
            // wins.
            DadosBasicos.KitCamera = ListaKitCamera.FirstOrDefault(kitCamera => kitCamera.Nome == (string)dropdown.SelectedItem);
            AtivarBotaoConfirmar();
        }
        #endregion

        #region BOTOES EVENTOS
        private void btnCancelar_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnConfirmar_Click(object sender, System.EventArgs e)
        {
            // Settings are saved before DialogResult is set, so if AtualizarConfigs throws the
            // dialog stays open and no OK result is reported.
            AtualizarConfigs();
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region DESIGNER
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed-size dialog with Confirmar at the left and Cancelar at the right of the
        /// bottom row, each dropdown under its label, and the images and icon loaded from the
        /// form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PaineldeConfiguracaoInicial));
            btnCancelar = new Button();
            btnConfirmar = new Button();
            dropDownEmpresa = new ComboBox();
            dropDownKitCamera = new ComboBox();
            lblEmpresa = new Label();
            lblKitCamera = new Label();
            SuspendLayout();

            btnCancelar.BackColor = SystemColors.ActiveCaptionText;
            btnCancelar.BackgroundImage = (Image)resources.GetObject("btnCancelar.BackgroundImage");
            btnCancelar.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancelar.ForeColor = SystemColors.Control;
            btnCancelar.Location = new Point(255, 465);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new Size(163, 54);
            btnCancelar.TabIndex = 0;
            btnCancelar.Text = "Cancelar";
            btnCancelar.UseVisualStyleBackColor = false;
            btnCancelar.Click += new EventHandler(btnCancelar_Click);

            btnConfirmar.BackColor = SystemColors.ActiveCaptionText;
            btnConfirmar.BackgroundImage = (Image)resources.GetObject("btnConfirmar.BackgroundImage");
            btnConfirmar.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnConfirmar.ForeColor = SystemColors.Control;
            btnConfirmar.Location = new Point(26, 465);
            btnConfirmar.Name = "btnConfirmar";
            btnConfirmar.Size = new Size(163, 54);
            btnConfirmar.TabIndex = 1;
            btnConfirmar.Text = "Confirmar";
            btnConfirmar.UseVisualStyleBackColor = false;
            btnConfirmar.Click += new EventHandler(btnConfirmar_Click);

            dropDownEmpresa.BackColor = SystemColors.Window;
            dropDownEmpresa.FormattingEnabled = true;
            dropDownEmpresa.Location = new Point(26, 291);
            dropDownEmpresa.Name = "dropDownEmpresa";
            dropDownEmpresa.Size = new Size(392, 21);
            dropDownEmpresa.TabIndex = 2;
            dropDownEmpresa.SelectedIndexChanged += new EventHandler(dropDownEmpresa_SelectedIndexChanged);

            dropDownKitCamera.BackColor = SystemColors.Window;
            dropDownKitCamera.FormattingEnabled = true;
            dropDownKitCamera.Location = new Point(26, 374);
            dropDownKitCamera.Name = "dropDownKitCamera";
            dropDownKitCamera.Size = new Size(392, 21);
            dropDownKitCamera.TabIndex = 3;
            dropDownKitCamera.SelectedIndexChanged += new EventHandler(dropDownKitCamera_SelectedIndexChanged);

            lblEmpresa.AutoSize = true;
            lblEmpresa.BackColor = Color.Transparent;
            lblEmpresa.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblEmpresa.Location = new Point(21, 260);
            lblEmpresa.Name = "lblEmpresa";
            lblEmpresa.Size = new Size(70, 21);
            lblEmpresa.TabIndex = 4;
            lblEmpresa.Text = "Empresa";

            lblKitCamera.AutoSize = true;
            lblKitCamera.BackColor = Color.Transparent;
            lblKitCamera.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblKitCamera.Location = new Point(21, 343);
            lblKitCamera.Name = "lblKitCamera";
            lblKitCamera.Size = new Size(86, 21);
            lblKitCamera.TabIndex = 5;
            lblKitCamera.Text = "Kit Câmera";

            AutoScaleMode = AutoScaleMode.None;
            BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new Size(443, 531);
            Controls.Add(lblKitCamera);
            Controls.Add(lblEmpresa);
            Controls.Add(dropDownKitCamera);
            Controls.Add(dropDownEmpresa);
            Controls.Add(btnConfirmar);
            Controls.Add(btnCancelar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PaineldeConfiguracaoInicial";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Filmagem V3.1.2";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
