/*
 * Runs activation for company 1 with kit 10 and checks the company data, camera count and camera
 * addresses it writes to the settings. An unknown company code must leave the settings unchanged
 * and be logged.
 */
using Filmagem.Model.BLL;
using Filmagem.Model.BLL.Utils;
using System.Threading.Tasks;
using Xunit;

namespace Filmagem.Tests
{
    public class ParametrizadoTests
    {
        [Fact]
        public async Task AtivacaoGravaEmpresaKitECameras()
        {
            Apoio.Configurar("EmpresaCodigo", "1");
            Apoio.Configurar("KitCameraCodigo", "10");
            // This is set beforehand so the test can see that a slot beyond the kit's two cameras
            // is cleared to an empty string.
            Apoio.Configurar("Camera2-LD", "camera antiga");
            await new ParametrizadoBLL().Iniciar();

            Assert.Equal("Vistorias São Paulo Ltda", AppSettingsUtil.ObterConfiguracao("EmpresaNome"));
            Assert.Equal("12.345.678/0001-90", AppSettingsUtil.ObterConfiguracao("EmpresaCNPJ"));
            Assert.Equal(2, FilmagemConst.CamerasAtivas);
            Assert.Equal("rtsp://127.0.0.1:8554/cam1", AppSettingsUtil.ObterConfiguracao("Camera1-LD"));
            Assert.Equal("rtsp://127.0.0.1:8554/cam1hd", AppSettingsUtil.ObterConfiguracao("Camera1-HD"));
            Assert.Equal("", AppSettingsUtil.ObterConfiguracao("Camera2-LD"));
        }

        [Fact]
        public async Task EmpresaDesconhecidaNaoMudaAsConfiguracoesERegistraOErro()
        {
            Apoio.Configurar("EmpresaNome", "Antes da ativação");
            Apoio.Configurar("EmpresaCodigo", "9");
            await new ParametrizadoBLL().Iniciar();

            Assert.Equal("Antes da ativação", AppSettingsUtil.ObterConfiguracao("EmpresaNome"));
            Assert.Contains(" empresa 9 em ", Apoio.Erros());
        }
    }
}
