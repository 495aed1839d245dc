/*
 * Uploads the clips of one requested inspection video and then asks the server to process them.
 * The constructor widens the requested time window. Executar gets the valid clips from
 * ValidadorDeVideos and posts each one, in list order, as a JSON EnvioVideoDTO to UrlEnviar. It
 * posts the release to UrlProcessar only when every clip was accepted. The sent and failed
 * counters and the last server response pass through the upload methods by ref, and the clip list
 * is emptied and dropped at the end.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using Filmagem.Model.SAL;
using Newtonsoft.Json;
using System;
using System.Threading;

namespace Filmagem.Model.BLL
{
    class EnviarVideoBLL : Processo
    {
        /// <summary>
        /// Holds the request after AjustarMargemDeGravacao has widened its window, and feeds
        /// CodVideo and DataInicial into every upload descriptor.
        /// </summary>
        private VideoVistoriaDTO VideoSolicitado;

        public EnviarVideoBLL(VideoVistoriaDTO videoVistoriaDTO)
        {
            // For example, with MargemDeTempo 5 a window of 10:00 to 10:30 becomes 9:55 to 10:35.
            VideoSolicitado = AjustarMargemDeGravacao(videoVistoriaDTO);
        }

        public override void Executar()
        {
            ArquivosVideoDTO arquivosVideoDTO = new ArquivosVideoDTO();
            // The order of this list sets the upload order and the Id of each descriptor.
            arquivosVideoDTO.videosParaEnvio = new ValidadorDeVideos().ListarVideosValidos(VideoSolicitado, arquivosVideoDTO);

            // The release must run before LimparArquivosDTO, because it reads videosParaEnvio and
            // that method sets it to null. It is sent only once every clip is sent, so an empty
            // selection or an upload stopped by failures is not processed.
            if (TentarEnviarTodosOsVideos(arquivosVideoDTO))
                LiberarVideoParaProcessamento(arquivosVideoDTO);
            LimparArquivosDTO(arquivosVideoDTO);
            ForcarGarbageCollector();
        }

        private void LiberarVideoParaProcessamento(ArquivosVideoDTO arquivosVideoDTO)
        {
            // The release request reuses the descriptor of the last clip (index Count - 1).
            string arquivoParaEnvio = JsonConvert.SerializeObject(ObterArquivoParaEnvio(arquivosVideoDTO, (arquivosVideoDTO.videosParaEnvio.Count - 1)));
            // The body is the serialized EnvioVideoDTO, and UrlHost is passed as the third
            // argument, the same way the uploads pass it.
            string resultadoProcessado = new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlProcessar"), arquivoParaEnvio, AppSettingsUtil.ObterConfiguracao("UrlHost"));

            // Only a "Falha" response is reported here. A failed release does not change what
            // Executar does next.
            if (resultadoProcessado.Contains("Falha"))
                new ObterStatusErro().RegistrarErro(resultadoProcessado);
        }

        /// <summary>
        /// Returns true only when at least one clip exists and all were sent. An empty list skips
        /// the loop and returns false.
        /// </summary>
        private bool TentarEnviarTodosOsVideos(ArquivosVideoDTO arquivosVideoDTO)
        {
            int enviados = 0;
            int falhas = 0;
            string resultadoUltimoEnvio = "";
            RealizarEnvioDosArquivosSelecionados(arquivosVideoDTO, ref enviados, ref falhas, ref resultadoUltimoEnvio);
            VerificarLimiteDeFalhas(falhas, resultadoUltimoEnvio);
            return enviados > 0 && enviados == arquivosVideoDTO.videosParaEnvio.Count;
        }

        private void RealizarEnvioDosArquivosSelecionados(ArquivosVideoDTO arquivosVideoDTO, ref int enviados, ref int falhas, ref string resultadoUltimoEnvio)
        {
            // Failures count across the whole batch, not per clip. For example, clip 0 sent and
            // then three failures on clip 1 ends the loop with enviados at 1.
            while (enviados < arquivosVideoDTO.videosParaEnvio.Count && falhas < 3)
            {
                RealizarTentativaDeEnvio(arquivosVideoDTO, ref enviados, ref falhas, ref resultadoUltimoEnvio);
            }
        }

        private void RealizarTentativaDeEnvio(ArquivosVideoDTO arquivosVideoDTO, ref int enviados, ref int falhas, ref string resultadoUltimoEnvio)
        {
            // enviados is both the sent count and the index of the next clip, so a failed attempt
            // retries the same clip.
            EnvioVideoDTO arquivoParaEnvio = ObterArquivoParaEnvio(arquivosVideoDTO, enviados);

            if (TentarEnviarVideo(JsonConvert.SerializeObject(arquivoParaEnvio), ref resultadoUltimoEnvio))
                enviados++;
            else
                falhas++;
        }

        private void VerificarLimiteDeFalhas(int falhas, string resultadoUltimoEnvio)
        {
            // Reports only when the failure limit stopped the loop, using the response of the last
            // attempt.
            if (falhas >= 3)
                RegistrarErroDeEnvio(resultadoUltimoEnvio);
        }

        private void RegistrarErroDeEnvio(string resultadoEnvio)
        {
            // An empty response becomes a no-response message, a response containing "Error"
            // becomes a recording-directory message, and any other response is reported as it is.
            if (string.IsNullOrEmpty(resultadoEnvio))
                resultadoEnvio = "WS de Arquivos não Respondeu";
            if (resultadoEnvio.Contains("Error"))
                resultadoEnvio = "Erro no diretório de Gravação";
            new ObterStatusErro().RegistrarErro(resultadoEnvio);
        }

        public bool TentarEnviarVideo(string arquivoParaEnvio, ref string resultadoUltimoEnvio)
        {
            // The response is written back through ref so the caller can report the last one if
            // the limit is reached.
            resultadoUltimoEnvio = new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlEnviar"), arquivoParaEnvio, AppSettingsUtil.ObterConfiguracao("UrlHost"));
            return AnalisarRetornoEnvio(resultadoUltimoEnvio);
        }

        private bool AnalisarRetornoEnvio(string resultadoUltimoEnvio)
        {
            // An attempt fails when the response contains "Falha" or "Error" or is empty.
            if (resultadoUltimoEnvio.Contains("Falha") || resultadoUltimoEnvio.Contains("Error") || string.IsNullOrEmpty(resultadoUltimoEnvio))
            {
                // Segundo is in milliseconds, so this waits 5000 ms before the next attempt.
                Thread.Sleep(FilmagemConst.Segundo * 5);
                return false;
            }

            return true;
        }

        private EnvioVideoDTO ObterArquivoParaEnvio(ArquivosVideoDTO arquivosVideoDTO, int enviados)
        {
            EnvioVideoDTO arquivoParaEnvio = new EnvioVideoDTO();
            // Id is the zero-based position of the clip. UltimoVideo carries the clip count, so a
            // three-clip batch sends Ids 0 to 2, each with UltimoVideo 3.
            arquivoParaEnvio.Id = enviados;
            arquivoParaEnvio.CodVistoria = VideoSolicitado.CodVideo;
            arquivoParaEnvio.Midia = arquivosVideoDTO.videosParaEnvio[enviados];
            arquivoParaEnvio.UltimoVideo = arquivosVideoDTO.videosParaEnvio.Count;
            arquivoParaEnvio.DataInicial = VideoSolicitado.DataInicial;
            arquivoParaEnvio.VistoriaMovel = false;

            return arquivoParaEnvio;
        }

        private VideoVistoriaDTO AjustarMargemDeGravacao(VideoVistoriaDTO videoVistoriaDTO)
        {
            // MargemDeTempo must parse as an integer number of minutes, or Convert throws
            // FormatException.
            var margem = Convert.ToInt32(AppSettingsUtil.ObterConfiguracao("MargemDeTempo"));

            videoVistoriaDTO.DataInicial = videoVistoriaDTO.DataInicial.AddMinutes(-margem);
            videoVistoriaDTO.DataFinal = videoVistoriaDTO.DataFinal.AddMinutes(margem);

            return videoVistoriaDTO;
        }

        private void LimparArquivosDTO(ArquivosVideoDTO arquivosVideoDTO)
        {
            // Clears the list before dropping the reference, so any other holder of the same list
            // also sees it empty.
            arquivosVideoDTO.videosParaEnvio.Clear();
            arquivosVideoDTO.videosParaEnvio = null;
        }

        public void ForcarGarbageCollector()
        {
            // Collects, waits for finalizers to run, and collects again, so objects released by
            // those finalizers are reclaimed as well.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
