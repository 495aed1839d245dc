/*
 * Checks that a panoramic capture whose camera address cannot be opened closes the client's
 * connection without sending the older captura3.jpg left in the folder. The private accept step
 * runs once through reflection while a client on port 11003 waits.
 */
using Filmagem.Model.BLL;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace Filmagem.Tests
{
    public class CapturaPanoramicaTests
    {
        [Fact]
        public async Task CapturaQueFalhaFechaAConexao()
        {
            Apoio.Configurar("Camera3-HD", "rtsp://127.0.0.1:8554/inexistente");
            File.WriteAllText("captura3.jpg", "captura anterior");
            var captura = new CapturaPanoramicaBLL(3);
            using (var listener = captura.AbrirSocket())
            {
                // One pass of the accept loop.
                var atender = Task.Run(() => typeof(CapturaPanoramicaBLL).GetMethod("ManipularSocket", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(captura, new object[] { listener }));
                // An empty string, not null, means the connection was accepted and then closed
                // with nothing sent.
                Assert.Equal("", ProgramaTests.PedirImagem(11003));
                await atender;
            }
        }
    }
}
