/*
 * Builds ffmpeg command lines and runs ./ffmpeg synchronously for three jobs. The first records an
 * RTSP camera for 60 s. The second post-processes a "_temp" file: it rescales it, optionally burns
 * in a subtitle file, and sets the bitrate. The third grabs one frame and returns it as base64.
 * Each Popular method appends option pieces that each begin with a space, and their order matters
 * to ffmpeg. Options before -i apply to the input, and those after it apply to the output file,
 * which is always last.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Filmagem.Model.BLL
{
    public class FFMPEGBLL : ICodec
    {
        #region ICodec
        /// <summary>
        /// The input URL comes from the setting "Camera{n}-LD", so camera 2 reads "Camera2-LD".
        /// </summary>
        public void ExecutarGravacao(string outputFileName, int camera)
        {
            Executar(PopularGravacao(outputFileName, camera));
        }

        /// <summary>
        /// There is no await, so all the work runs on the caller's thread before the returned task
        /// completes.
        /// </summary>
        public async Task ProcessarVideo(string fileName, string tarja)
        {
            // Every "_temp" in the path is removed, so "05_temp.mp4" is written as "05.mp4".
            string outputFileName = fileName.Replace("_temp", "");

            // Any ffmpeg process running for at least LimiteDeTempoParaExecucao minutes is killed
            // first. A recording takes 60 s plus up to 20 s to connect, so it is left to finish.
            FecharTodasInstanciasFFMPEG();

            Executar(PopularPosProcessamento(fileName, outputFileName, tarja));

            // Deletes the source and the subtitle file after ffmpeg exits, whether or not the
            // conversion succeeded.
            RemoverArquivosTemporarios(fileName, tarja);
        }

        /// <summary>
        /// Preenche o arquivo de saida e recupera o base64 
        /// </summary>
        /// <param name="fileName">Câmera a ser capturado o frame</param>
        /// <param name="outputFileName">Arquivo de saída da imagem capturada</param>
        /// <returns></returns>
        public string ObterBase64(string fileName, string outputFileName)
        {
            // An earlier capture is removed first, so a failed one is not answered with it.
            File.Delete(outputFileName);
            // Executar does not check the exit code. If no image was written, ReadAllBytes throws
            // FileNotFoundException instead of returning an empty or earlier image.
            Executar(PopularCaptura(fileName, outputFileName));
            return ConverterImagemParaBase64(outputFileName);
        }
        #endregion

        /// <summary>
        /// Blocks with no timeout until ffmpeg exits, and the process is disposed afterwards.
        /// </summary>
        public void Executar(string argumentos)
        {
            using (Process process = new Process())
            {
                process.StartInfo = Parametrizar(argumentos);
                process.Start();
                process.WaitForExit();
            }
        }

        public ProcessStartInfo Parametrizar(string argumentos)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // The relative path resolves against the current working directory, not the
            // executable's folder.
            startInfo.FileName = Path.GetFullPath("./ffmpeg");
            startInfo.Arguments = argumentos;
            // With UseShellExecute off, the executable is started directly and the arguments are
            // passed unchanged.
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            return startInfo;
        }

        protected string ConverterImagemParaBase64(string caminho)
        {
            //Convertendo a imagem do diretório para base64
            return Convert.ToBase64String(File.ReadAllBytes(caminho));
        }

        /// <summary>
        /// Example result: -y -rtsp_transport tcp -stimeout 20000000 -re -i "url" -acodec copy -an
        /// -vcodec libx264 -t 60 "file". The timeout is 20 s times 1000000 µs.
        /// </summary>
        public string PopularGravacao(string outputFileName, int camera)
        {
            var stringBuilder = new StringBuilder();

            DefinirProtocolo(stringBuilder);
            DefinirTimeoutDeConexao(stringBuilder, FilmagemConst.SegundoEmMicrosegundos * 20);
            DefinirLeituraEmTempoReal(stringBuilder);
            DefinirFonte(stringBuilder, AppSettingsUtil.ObterConfiguracao("Camera" + camera.ToString() + "-LD"));//InputFileName
            DefinirCodecDeAudio(stringBuilder); //Audio
            DefinirCodecDeVideo(stringBuilder); //Vídeo
            DefinirTempoDeGravacao(stringBuilder, FilmagemConst.Minuto); //60 Segundos
            DefinirArquivoDeSaida(stringBuilder, outputFileName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Example result: -i "in" -r fps -vf " scale=W:H,subtitles="tarja"" -an -b:v Qk -bufsize
        /// Qk "out". The width, height, rate and quality come from configuration.
        /// </summary>
        protected string PopularPosProcessamento(string inputFileName, string outputFileName, string tarja)
        {
            var stringBuilder = new StringBuilder();

            DefinirFonte(stringBuilder, inputFileName);
            DefinirFrameRate(stringBuilder);
            ComporFiltro(stringBuilder, tarja);
            DefinirQualidade(stringBuilder);
            DefinirArquivoDeSaida(stringBuilder, outputFileName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Uses a 10 s connect timeout, a fixed 1600:1024 scale with no subtitle, and -vframes 1 to
        /// stop after one frame.
        /// </summary>
        protected string PopularCaptura(string inputFileName, string outputFileName)
        {
            var stringBuilder = new StringBuilder();

            DefinirProtocolo(stringBuilder);
            DefinirTimeoutDeConexao(stringBuilder, FilmagemConst.SegundoEmMicrosegundos * 10); //10 Segundos
            DefinirFonte(stringBuilder, inputFileName);
            ComporFiltro(stringBuilder, null, true);
            DefinirFrames(stringBuilder);
            DefinirArquivoDeSaida(stringBuilder, outputFileName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The subtitle filter follows the scale after a comma, so the text is drawn on the already
        /// resized frame.
        /// </summary>
        private void ComporFiltro(StringBuilder stringBuilder, string tarja, bool captura = false)
        {
            AbrirFiltroComposto(stringBuilder);
            DefinirResolucao(stringBuilder, captura);
            if (!string.IsNullOrEmpty(tarja))
                DefinirArquivoDeLegenda(stringBuilder, tarja);
            FecharFiltroComposto(stringBuilder);
        }

        private void FecharTodasInstanciasFFMPEG()
        {
            Process[] instanciasFFMPEG = Process.GetProcessesByName("ffmpeg");

            foreach (var instancia in instanciasFFMPEG)
            {
                using (instancia)
                {
                    try
                    {
                        TimeSpan tempoExecucao = DateTime.Now - instancia.StartTime;

                        // DateTime.Now and StartTime are both local times. With a limit of 2, a
                        // process started 2 minutes or more ago is killed.
                        if (tempoExecucao >= TimeSpan.FromMinutes(FilmagemConst.LimiteDeTempoParaExecucao))
                            instancia.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // It exited after it was listed.
                    }
                }
            }
        }

        private static void RemoverArquivosTemporarios(string fileName, string tarja)
        {
            // File.Exists returns false for a null or empty path, so a call without a subtitle
            // file deletes only the video.
            if (File.Exists(fileName))
                File.Delete(fileName);

            if (File.Exists(tarja))
                File.Delete(tarja);
        }

        private void AbrirFiltroComposto(StringBuilder stringBuilder)
        {
            // Opens a quoted filter argument that FecharFiltroComposto must close. Everything
            // appended in between is one -vf value.
            stringBuilder.Append(" -vf \"");
        }

        private void FecharFiltroComposto(StringBuilder stringBuilder)
        {
            stringBuilder.Append("\"");
        }

        private void DefinirTimeoutDeConexao(StringBuilder stringBuilder, int microSegundosDeTimeOut)
        {
            // ffmpeg reads -stimeout in microseconds, which is why callers multiply by
            // SegundoEmMicrosegundos.
            stringBuilder.Append(" -stimeout " + microSegundosDeTimeOut.ToString());
        }

        private void DefinirTempoDeGravacao(StringBuilder stringBuilder, int segundosDeGravacao)
        {
            stringBuilder.Append(" -t " + segundosDeGravacao.ToString());
        }

        private void DefinirCodecDeVideo(StringBuilder stringBuilder)
        {
            stringBuilder.Append(" -vcodec libx264");
        }

        private void DefinirCodecDeAudio(StringBuilder stringBuilder)
        {
            // -an drops the audio stream, so the copy codec has nothing to carry.
            stringBuilder.Append(" -acodec copy -an");
        }

        private void DefinirLeituraEmTempoReal(StringBuilder stringBuilder)
        {
            stringBuilder.Append(" -re");
        }

        private void DefinirProtocolo(StringBuilder stringBuilder)
        {
            // -y overwrites an existing output without prompting, and the RTSP stream is read over
            // TCP.
            stringBuilder.Append(" -y -rtsp_transport tcp");
        }

        private void DefinirFrames(StringBuilder stringBuilder)
        {
            stringBuilder.Append(" -vframes 1");
        }

        private void DefinirArquivoDeSaida(StringBuilder stringBuilder, string outputFileName)
        {
            stringBuilder.Append(" \"");
            stringBuilder.Append(outputFileName);
            stringBuilder.Append("\"");
        }

        private void DefinirQualidade(StringBuilder stringBuilder)
        {
            // The same Qualidade value sets both the bitrate and the buffer size, so "800" gives
            // -b:v 800k -bufsize 800k.
            stringBuilder.Append(" -an -b:v ");
            stringBuilder.Append(AppSettingsUtil.ObterConfiguracao("Qualidade"));
            stringBuilder.Append("k -bufsize ");
            stringBuilder.Append(AppSettingsUtil.ObterConfiguracao("Qualidade"));
            stringBuilder.Append("k");
        }

        private void DefinirArquivoDeLegenda(StringBuilder stringBuilder, string tarja)
        {
            stringBuilder.Append(",subtitles=\"");
            stringBuilder.Append(tarja);
            stringBuilder.Append("\"");
        }

        private void DefinirResolucao(StringBuilder stringBuilder, bool captura = false)
        {
            System.Drawing.Size resolucao = ObterResolucaoDoVideo(captura);
            AplicarAjusteDeResolucao(stringBuilder, resolucao);
        }

        private System.Drawing.Size ObterResolucaoDoVideo(bool captura)
        {
            return new System.Drawing.Size
            {
                Width = Convert.ToInt16(captura ? "1600" : AppSettingsUtil.ObterConfiguracao("LarguraVideo")),
                Height = Convert.ToInt16(captura ? "1024" : AppSettingsUtil.ObterConfiguracao("AlturaVideo"))
            };
        }

        private static void AplicarAjusteDeResolucao(StringBuilder stringBuilder, System.Drawing.Size resolucao)
        {
            // The leading space falls just inside the quote opened by AbrirFiltroComposto.
            stringBuilder.Append(" scale=");
            stringBuilder.Append(resolucao.Width);
            stringBuilder.Append(":");
            stringBuilder.Append(resolucao.Height);
        }

        private void DefinirFrameRate(StringBuilder stringBuilder)
        {
            // An output option, so the -vf that follows does not replace it as -filter:v fps would.
            stringBuilder.Append(" -r ");
            stringBuilder.Append(AppSettingsUtil.ObterConfiguracao("TaxaDeQuadros"));
        }

        private static void DefinirFonte(StringBuilder stringBuilder, string inputFileName)
        {
            stringBuilder.Append(" -i \"");
            stringBuilder.Append(inputFileName);
            stringBuilder.Append("\"");
        }
    }
}
