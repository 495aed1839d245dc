/*
 * Collects validated recordings for a time range. It steps minute by minute from the start time to
 * the end time, both included. For each minute it builds the file path under a per-camera
 * year/month/day/hour folder, checks the file with a native validator and returns valid files as
 * Base64 text. Each missing or invalid minute adds one to the DTO's error count, and a summary log
 * is written back to the DTO.
 */
using Filmagem.Model.DTO;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Filmagem.Model.BLL.Utils
{
    class ValidadorDeVideos
    {
        [DllImport("ValidarVideo.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern bool ValidarVideo(string caminho);

        public List<string> ListarVideosValidos(VideoVistoriaDTO dadosDeVistoria, ArquivosVideoDTO arquivosVideoDTO)
        {
            var retorno = new List<string>();
            BuscarVideosNoIntervaloDeTempoSolicitado(dadosDeVistoria, arquivosVideoDTO, retorno);
            // The log uses erros as it stands after the search, including any value it had before
            // this call.
            arquivosVideoDTO.logEnvio = LogDaBusca(retorno.Count, arquivosVideoDTO.erros);
            return retorno;
        }

        private void BuscarVideosNoIntervaloDeTempoSolicitado(VideoVistoriaDTO dadosDeVistoria, ArquivosVideoDTO arquivosVideoDTO, List<string> retorno)
        {
            // Both ends are included: 10:00 to 10:02 visits 10:00, 10:01 and 10:02, which is three
            // files. If DataInicial is after DataFinal, no minute is visited and the list is
            // empty.
            for (DateTime dataVideo = dadosDeVistoria.DataInicial; dataVideo <= dadosDeVistoria.DataFinal; dataVideo = dataVideo.AddMinutes(1))
            {
                string arquivo = ObterVideoValido(dataVideo, dadosDeVistoria.Camera);
                ListarVideoEnumerarErros(arquivosVideoDTO, retorno, arquivo);
            }
        }

        private void ListarVideoEnumerarErros(ArquivosVideoDTO arquivosVideoDTO, List<string> retorno, string arquivo)
        {
            // A null or empty result counts as an error; any other string is added as Base64
            // content.
            if (!String.IsNullOrEmpty(arquivo))
                retorno.Add(arquivo);
            else
                arquivosVideoDTO.erros += 1;
        }

        public string ObterVideoValido(DateTime dataVideo, int camera)
        {
            var caminho = ObtemCaminhoArquivo(dataVideo, camera);
            return TestarVideo(caminho);
        }

        private string ObtemCaminhoArquivo(DateTime dataVideo, int camera)
        {
            // Year, month, day and hour are written without padding, and the minute is padded to
            // two digits. Camera 2 at hour 9, minute 5 gives Cam2\<year>\<month>\<day>\9\05.mp4
            // relative to Utils.ObterCaminho.
            var arquivoNome = "Cam"+camera+"\\"+dataVideo.Year+"\\"+dataVideo.Month+"\\"+dataVideo.Day+"\\"+dataVideo.Hour+"\\"+ObtemMinuto(dataVideo.Minute)+".mp4";
            return Utils.ObterCaminho(arquivoNome);
        }

        private string TestarVideo(string caminho)
        {
            try
            {
                // The file is read only after the native check accepts it. A rejected file is
                // logged and returns null.
                if (ValidarVideo(caminho)) return ObtemBase64(caminho);
                new ObterStatusErro().RegistrarErro("Video Inválido: " + caminho);
            }
            catch (Exception e)
            {
                // A missing DLL, missing file or read failure is logged here and also yields null.
                new ObterStatusErro().RegistrarErro(e.Message);
            }
            return null;
        }

        private string ObtemBase64(string caminho)
        {
            byte[] memory;
            // The whole file is copied into memory, and the Base64 text is about a third larger
            // than the file.
            FileStream fs = File.Open(caminho, FileMode.Open);
            using (MemoryStream ms = new MemoryStream())
            {
                fs.CopyTo(ms);
                memory = ms.ToArray();
            }
            fs.Close();
            return Convert.ToBase64String(memory);
        }

        private string ObtemMinuto(int minuto)
        {
            string result = Convert.ToString(minuto);
            // Minute 7 becomes "07", while minute 42 stays "42".
            if (minuto < 10)
                return "0" + result;
            return result;
        }

        private string LogDaBusca(int sucessos, int erros)
        {
            
            StringBuilder retorno = new StringBuilder();
            // The requested count is successes plus errors, which equals one per minute visited
            // when erros starts at zero.
            retorno.Append(String.Format("Foram requisitados {0} videos.", sucessos + erros));
            retorno.Append(String.Format(" Foram carregados com sucesso {0} videos.", sucessos));
            retorno.Append(String.Format(" Encontrados {0} erros.", erros));
            retorno.Append(String.Format(" Solicitação possuí {0}% de precisão.", CalcularPrecisao(sucessos,erros)));
            return retorno.ToString();
        }

        private float CalcularPrecisao(int sucesso, int erro)
        {
            int total = sucesso + erro;
            // This is the percentage of minutes found: 45 of 60 gives 75. No minute asked gives 0.
            return total == 0 ? 0 : (float)sucesso / total * 100;
        }
    }
}
