/*
 * Opens the initial configuration form without a modal loop and works its controls by name.
 * Choosing a company fills the kit list, and choosing a kit shows the confirm button. Confirming
 * stores the company name, kit code and camera addresses of the choice, while cancelling must
 * leave the settings as they were.
 */
using Filmagem.Controller.Formularios;
using Filmagem.Model.BLL.Utils;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Filmagem.Tests
{
    public class PainelTests
    {
        /// <summary>
        /// Controls[nome] searches only the form's top-level controls and gives null when no
        /// control has that name. The cast throws InvalidCastException when the control has another
        /// type.
        /// </summary>
        private static T Controle<T>(Form painel, string nome) where T : Control => (T)painel.Controls[nome];

        [Fact]
        public void EscolhaDeEmpresaEKitConfirmadaVaiParaAsConfiguracoes()
        {
            using (var painel = new PaineldeConfiguracaoInicial())
            {
                // Show is used rather than ShowDialog, so the test keeps running and can read
                // DialogResult after a button click.
                painel.Show();
                var empresas = Controle<ComboBox>(painel, "dropDownEmpresa");
                var kits = Controle<ComboBox>(painel, "dropDownKitCamera");
                var confirmar = Controle<Button>(painel, "btnConfirmar");
                Assert.Equal(new[] { "Auto Vistoria Campinas", "Vistorias São Paulo Ltda" }, empresas.Items.Cast<string>());
                Assert.False(kits.Visible);

                empresas.SelectedIndex = 1;
                Assert.Equal(new[] { "Pátio principal", "Box de vistoria" }, kits.Items.Cast<string>());
                Assert.False(confirmar.Visible);
                kits.SelectedIndex = 1;
                Assert.True(confirmar.Visible);
                // An index of -1 clears the kit choice, and the confirm button must hide again
                // until a kit is chosen.
                kits.SelectedIndex = -1;
                Assert.False(confirmar.Visible);

                kits.SelectedIndex = 1;
                confirmar.PerformClick();
                Assert.Equal(DialogResult.OK, painel.DialogResult);
                Assert.Equal("Vistorias São Paulo Ltda", AppSettingsUtil.ObterConfiguracao("EmpresaNome"));
                // The second kit of the second company must map to code 11, with its first camera
                // written as Camera0-LD.
                Assert.Equal("11", AppSettingsUtil.ObterConfiguracao("KitCameraCodigo"));
                Assert.Equal("rtsp://127.0.0.1:8554/cam2", AppSettingsUtil.ObterConfiguracao("Camera0-LD"));
            }
        }

        [Fact]
        public void CancelarFechaSemGravar()
        {
            Apoio.Configurar("EmpresaNome", "Antes do painel");
            using (var painel = new PaineldeConfiguracaoInicial())
            {
                painel.Show();
                Controle<ComboBox>(painel, "dropDownEmpresa").SelectedIndex = 0;
                Controle<ComboBox>(painel, "dropDownKitCamera").SelectedIndex = 0;
                Controle<Button>(painel, "btnCancelar").PerformClick();
                Assert.Equal(DialogResult.Cancel, painel.DialogResult);
                Assert.Equal("Antes do painel", AppSettingsUtil.ObterConfiguracao("EmpresaNome"));
            }
        }
    }
}
