using Filmagem.Model.BLL.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Filmagem.Tests
{
    /// <summary>
    /// The tests run in the test output folder, which the README's test command lays out as the
    /// program's working directory; the web-service stand-in keeps its files in servico_web/ there.
    /// </summary>
    static class Apoio
    {
        public static void Configurar(string chave, string valor) => new AppSettingsUtil().AlterarAppSettings(chave, valor);

        public static bool Aguardar(Func<bool> condicao, int segundos)
        {
            for (var limite = DateTime.Now.AddSeconds(segundos); DateTime.Now < limite; Thread.Sleep(500))
                if (condicao())
                    return true;
            return false;
        }

        public static string Erros() => File.Exists("servico_web/erros.log") ? File.ReadAllText("servico_web/erros.log") : "";

        /// <summary>Writes a one-second clip of a test picture, as a recording would leave it.</summary>
        public static void CriarClipe(string caminho)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(caminho));
            using (var ffmpeg = Process.Start(new ProcessStartInfo("/usr/bin/ffmpeg", $"-loglevel error -y -f lavfi -i testsrc=duration=1:size=160x120:rate=5 \"{caminho}\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
        }
    }
}
