/*
 * Drives EnviarVideoBLL by writing clips into the per-camera folder tree, starting an upload, and
 * then reading what the web service saved under servico_web/ or appended to its erros.log. The
 * failure cases point UrlEnviar elsewhere and then restore it for later tests.
 */
using Filmagem.Model.BLL;
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Filmagem.Tests
{
    public class EnvioTests
    {
        /// <summary>
        /// Minutes are padded to two digits, so camera 2 at 10:02 on 2022-07-08 gives
        /// Cam2\2022\7\8\10\02.mp4.
        /// </summary>
        private static string Clipe(int camera, DateTime data) =>
            Utils.ObterCaminho($"Cam{camera}\\{data.Year}\\{data.Month}\\{data.Day}\\{data.Hour}\\{data.Minute:00}.mp4");

        private static string[] Recebidos(int vistoria) =>
            Directory.Exists("servico_web/vistoria" + vistoria) ? Directory.GetFiles("servico_web/vistoria" + vistoria) : new string[0];

        [Fact]
        public async Task EnviaOsClipesDaJanelaComMargemELibera()
        {
            Apoio.Configurar("MargemDeTempo", "1");
            var data = new DateTime(2022, 7, 8, 10, 0, 0);
            // A one-minute margin widens the 10:00 to 10:01 window to 09:59 to 10:02. The clips at
            // minutes -1, 0 and 2 should therefore arrive as 0.mp4, 1.mp4 and 2.mp4, in time
            // order.
            foreach (var minuto in new[] { -1, 0, 2 })
                Apoio.CriarClipe(Clipe(2, data.AddMinutes(minuto)));

            await new EnviarVideoBLL(new VideoVistoriaDTO { CodVideo = 42, Camera = 2, DataInicial = data, DataFinal = data.AddMinutes(1) }).Iniciar();

            Assert.Equal(new[] { -1, 0, 2 }.Select(minuto => File.ReadAllBytes(Clipe(2, data.AddMinutes(minuto)))),
                Enumerable.Range(0, 3).Select(id => File.ReadAllBytes($"servico_web/vistoria42/{id}.mp4")));
            Assert.DoesNotContain("vistoria 42", Apoio.Erros());
        }

        private static string EnviarComFalha(string urlEnviar, int vistoria)
        {
            var data = new DateTime(2022, 9, 10, 11, 0, 0);
            Apoio.CriarClipe(Clipe(3, data));
            // Only log text written after this offset is returned, so entries from earlier tests
            // are not counted.
            var antes = Apoio.Erros().Length;
            Apoio.Configurar("UrlEnviar", urlEnviar);
            try
            {
                new EnviarVideoBLL(new VideoVistoriaDTO { CodVideo = vistoria, Camera = 3, DataInicial = data, DataFinal = data }).Iniciar().Wait();
            }
            finally
            {
                // This runs in finally, so an exception thrown by Wait still leaves the normal
                // send address for later tests.
                Apoio.Configurar("UrlEnviar", "http://127.0.0.1:8090/video/enviar");
            }
            return Apoio.Erros().Substring(antes);
        }

        [Fact]
        public async Task JanelaSemClipesSoRegistraOsMinutosQueFaltam()
        {
            var antes = Apoio.Erros().Length;
            var data = new DateTime(2022, 11, 12, 13, 0, 0);
            await new EnviarVideoBLL(new VideoVistoriaDTO { CodVideo = 45, Camera = 3, DataInicial = data, DataFinal = data }).Iniciar();
            // No clip exists for 13:00. Every new log line must be a "Video Inválido" entry, and
            // no upload error may appear.
            Assert.All(Apoio.Erros().Substring(antes).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), linha => Assert.Contains("Video Inválido", linha));
        }

        [Fact]
        public void TresEnviosSemRespostaParamERegistramOErro()
        {
            var erros = EnviarComFalha("http://127.0.0.1:9/video/enviar", 43);
            Assert.Contains("WS de Arquivos não Respondeu", erros);
            Assert.Empty(Recebidos(43));
        }

        [Fact]
        public void FalhaRespondidaPeloServicoEhARegistrada()
        {
            // The release URL answers every send with a "Falha" naming the clips it lacks; after the
            // three failures the upload is not released.
            var erros = EnviarComFalha("http://127.0.0.1:8090/video/processar", 44);
            Assert.DoesNotContain("WS de Arquivos não Respondeu", erros);
            // Exactly one matching line is expected: the missing clip is logged once, not once per
            // failed attempt.
            Assert.Equal(1, erros.Split('\n').Count(linha => linha.Contains("Falha: vistoria 44 sem os vídeos 0")));
        }
    }
}
