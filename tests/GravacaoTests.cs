using Filmagem.Model.BLL;
using System.IO;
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
    }
}
