/*
 * Covers two recording steps. OpenCVBLL must log an error when its camera stream cannot be opened.
 * FFMPEGBLL must re-encode a temporary clip at the TaxaDeQuadros setting, which is read back with
 * ffprobe.
 */
using Filmagem.Model.BLL;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Filmagem.Tests
{
    public class GravacaoTests
    {
        [Fact]
        public void ErroDoGravadorEhRegistrado()
        {
            Apoio.Configurar("Camera4-LD", "rtsp://127.0.0.1:8554/inexistente");
            new OpenCVBLL().ExecutarGravacao(Path.GetFullPath("erro.mp4"), 4);
            Assert.Contains("Erro: rtsp://127.0.0.1:8554/inexistente", Apoio.Erros());
        }

        [Fact]
        public async Task PosProcessamentoAplicaATaxaDeQuadros()
        {
            Apoio.Configurar("TaxaDeQuadros", "2");
            // The output is deleted first, so an old legendado.mp4 cannot pass the check;
            // ProcessarVideo must write a new one from legendado_temp.mp4.
            File.Delete("legendado.mp4");
            Apoio.CriarClipe(Path.GetFullPath("legendado_temp.mp4"));
            await new FFMPEGBLL().ProcessarVideo(Path.GetFullPath("legendado_temp.mp4"), null);
            using (var ffprobe = Process.Start(new ProcessStartInfo("/usr/bin/ffprobe", "-v error -show_entries stream=r_frame_rate -of csv=p=0 legendado.mp4") { UseShellExecute = false, RedirectStandardOutput = true }))
                Assert.Equal("2/1", ffprobe.StandardOutput.ReadToEnd().Trim());
        }
    }
}
