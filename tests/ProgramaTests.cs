/*
 * Starts Filmagem.exe as a separate process, through the Filmagem launcher beside the test
 * binaries, in a new temporary folder. That folder holds copies of ffmpeg, GravadorOpenCV.exe and
 * the icon. The tests then watch its settings, ports and clips, and the web service's folders,
 * from outside. Executar always kills and waits for the process, and fails the test if "Falha
 * Critica.txt" appeared.
 */
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.SAL;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Filmagem.Tests
{
    /// <summary>
    /// Runs Filmagem.exe itself, as the README's start command does, in a working directory of its
    /// own holding the stand-ins it runs from there.
    /// </summary>
    public class ProgramaTests
    {
        private static string NovaPasta(bool ativada = true)
        {
            // A GUID name keeps each run apart, so one test's settings and clips cannot reach
            // another.
            var pasta = Path.Combine(Path.GetTempPath(), "filmagem-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(pasta, "filmagem"));
            foreach (var arquivo in new[] { "ffmpeg", "GravadorOpenCV.exe", "LogoFilmagem.ico" })
                File.Copy(arquivo, Path.Combine(pasta, arquivo));
            // When ativada is false no config is written, which the first-run test relies on.
            // Otherwise the company and kit codes are set by replacing their zero entries, and
            // Replace changes nothing if that exact text is absent.
            if (ativada)
                File.WriteAllText(Path.Combine(pasta, "filmagem", "Filmagem.exe.config"), File.ReadAllText("Filmagem.exe.config")
                    .Replace("\"EmpresaCodigo\" value=\"0\"", "\"EmpresaCodigo\" value=\"1\"")
                    .Replace("\"KitCameraCodigo\" value=\"0\"", "\"KitCameraCodigo\" value=\"10\""));
            return pasta;
        }

        /// <summary>
        /// The working directory is the new folder, so the program's relative paths resolve there
        /// rather than in the test output folder.
        /// </summary>
        private static Process Iniciar(string pasta) =>
            Process.Start(new ProcessStartInfo(Path.GetFullPath("Filmagem"), "\"" + Path.GetFullPath("Filmagem.exe") + "\"") { WorkingDirectory = pasta, UseShellExecute = false });

        private static void Executar(string pasta, Action<Process> verificar)
        {
            var programa = Iniciar(pasta);
            try
            {
                verificar(programa);
                // This check comes before the kill in finally, so a crash file written during the
                // checks fails the test.
                Assert.False(File.Exists(Path.Combine(pasta, "Falha Critica.txt")));
            }
            finally
            {
                programa.Kill();
                programa.WaitForExit();
            }
        }

        private static string Ler(string arquivo) => File.Exists(arquivo) ? File.ReadAllText(arquivo) : "";

        [Fact]
        public void PrimeiraExecucaoCopiaAConfiguracaoEAbreOPainel()
        {
            var pasta = NovaPasta(ativada: false);
            Executar(pasta, programa =>
            {
                // On a first run the program should copy its config into filmagem/. Finding the
                // UrlAtivar key shows the copy was made.
                Assert.True(Apoio.Aguardar(() => Ler(Path.Combine(pasta, "filmagem", "Filmagem.exe.config")).Contains("UrlAtivar"), 30));
                // The panel waits for a choice; a panel that fails to open ends the process.
                Thread.Sleep(3000);
                Assert.False(programa.HasExited);
            });
        }

        [Fact]
        public void IniciaOControladorQueServeAImagemDaCameraEUmaSegundaCopiaSai()
        {
            var pasta = NovaPasta();
            Executar(pasta, programa =>
            {
                // Seeing cam0hd in the config shows that activation has written the kit's cameras
                // before the ports are tried.
                Assert.True(Apoio.Aguardar(() => Ler(Path.Combine(pasta, "filmagem", "Filmagem.exe.config")).Contains("rtsp://127.0.0.1:8554/cam0hd"), 30));
                // Each camera of the kit on its own port.
                foreach (var porta in new[] { 11000, 11001 })
                {
                    string base64 = null;
                    // PedirImagem gives null until the port listens, so the wait retries every
                    // half second for up to 30 s.
                    Assert.True(Apoio.Aguardar(() => (base64 = PedirImagem(porta)) != null, 30));
                    using (var imagem = Image.FromStream(new MemoryStream(Convert.FromBase64String(base64))))
                        Assert.Equal(new Size(1600, 1024), imagem.Size);
                }

                // A second start in the same folder must exit by itself with code 0 while the
                // first copy keeps running.
                var segunda = Iniciar(pasta);
                Assert.True(segunda.WaitForExit(30000));
                Assert.Equal(0, segunda.ExitCode);
            });
        }

        [Fact]
        public void CadaCameraDoKitGravaClipesDeUmMinuto()
        {
            var pasta = NovaPasta();
            string[] Clipes(int camera)
            {
                var cam = Path.Combine(pasta, "filmagem", "output", "video", "Cam" + camera);
                return Directory.Exists(cam) ? Directory.GetFiles(cam, "*.mp4", SearchOption.AllDirectories) : new string[0];
            }
            Executar(pasta, programa =>
            {
                // A second clip is begun once the first minute is over.
                Assert.True(Apoio.Aguardar(() => Clipes(0).Length > 1 && Clipes(1).Length > 1, 150));
                foreach (var camera in new[] { 0, 1 })
                    Assert.NotNull(typeof(ValidadorDeVideos).GetMethod("TestarVideo", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(new ValidadorDeVideos(), new object[] { Clipes(camera).OrderBy(File.GetLastWriteTime).First() }));
            });
        }

        [Fact]
        public void StatusReportadoTrazOPedidoQueEhEnviado()
        {
            var pasta = NovaPasta();
            Apoio.CriarClipe(Path.Combine(pasta, "filmagem", "output", "video", "Cam1", "2022", "5", "6", "10", "00.mp4"));
            // Video 41 for camera 1 at 10:00 on 2022-05-06 is queued before the program starts,
            // and it matches the one clip created above.
            new FilmagemSAL().WSPost("http://127.0.0.1:8090/fila", "{\"CodVideo\":41,\"DataInicial\":\"2022-05-06T10:00:00\",\"DataFinal\":\"2022-05-06T10:00:00\",\"Camera\":1}", "");
            Executar(pasta, programa =>
            {
                Assert.True(Apoio.Aguardar(() => Directory.Exists("servico_web/vistoria41"), 60));
                var status = Ler("servico_web/status.json");
                Assert.Contains("\"EmpresaId\": 1,", status);
                Assert.DoesNotContain("\"EspacoDisco\": \"0\"", status);
            });
        }

        /// <summary>Null while nothing listens; a connection left open fails after 20 s.</summary>
        internal static string PedirImagem(int porta)
        {
            try
            {
                using (var cliente = new TcpClient("127.0.0.1", porta) { ReceiveTimeout = 20000 })
                using (var leitor = new StreamReader(cliente.GetStream()))
                {
                    // A single newline is the request. ReadToEnd returns everything sent until the
                    // server closes the connection, or throws once the 20 s receive timeout
                    // passes.
                    cliente.GetStream().Write(new byte[] { (byte)'\n' }, 0, 1);
                    return leitor.ReadToEnd();
                }
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
