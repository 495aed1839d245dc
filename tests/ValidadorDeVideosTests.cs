/*
 * Checks that ListarVideosValidos, for camera 4 from 05:00 to 05:02, returns only the playable
 * clip as Base64. The other minutes must count as errors, and the unreadable file must be logged.
 */
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using System;
using System.IO;
using Xunit;

namespace Filmagem.Tests
{
    public class ValidadorDeVideosTests
    {
        [Fact]
        public void SoClipesValidosSaoListadosEOsOutrosContamComoErro()
        {
            var data = new DateTime(2021, 3, 4, 5, 0, 0);
            var valido = Utils.ObterCaminho("Cam4\\2021\\3\\4\\5\\00.mp4");
            Apoio.CriarClipe(valido);
            File.WriteAllText(Utils.ObterCaminho("Cam4\\2021\\3\\4\\5\\01.mp4"), "não é um vídeo");
            var arquivos = new ArquivosVideoDTO();

            var videos = new ValidadorDeVideos().ListarVideosValidos(new VideoVistoriaDTO { Camera = 4, DataInicial = data, DataFinal = data.AddMinutes(2) }, arquivos);

            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(valido)), Assert.Single(videos));
            // Two errors are expected: the text file at minute 01, and minute 02, which has no
            // file at all.
            Assert.Equal(2, arquivos.erros);
            Assert.Contains("Video Inválido: " + Utils.ObterCaminho("Cam4\\2021\\3\\4\\5\\01.mp4"), Apoio.Erros());
        }
    }
}
