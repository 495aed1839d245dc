/*
 * Reports status to the web service in a repeated cycle and acts on each reply. Each pass
 * serializes the status built by ObterStatusErro and posts it to 'UrlReportar'. A non-empty reply
 * that is not the 404 page is read as a VideoVistoriaDTO and handed to EnviarVideoBLL. Other
 * replies pause the loop. Iniciar waits 10 seconds before starting the base process.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using Filmagem.Model.SAL;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Filmagem.Model.BLL
{
    class ComunicarStatusBLL : Processo
    {
        public override void Executar()
        {
            ExecutaLoop(() =>
            {
                string json = JsonConvert.SerializeObject(new ObterStatusErro().NovoStatus(DateTime.Now));
                string retornoWS = new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlReportar"), json, AppSettingsUtil.ObterConfiguracao("UrlHost"));

                AnalisarRetorno(retornoWS);
            });
        }

        private void AnalisarRetorno(string retornoWS)
        {
            // VerificarErro runs only for non-empty replies and sleeps by itself on a 404. That
            // case waits 180 s there and then 67 s in the else branch, 247 s in all.
            if (!string.IsNullOrEmpty(retornoWS) && !VerificarErro(retornoWS))
                EnviarVideoSolicitado(retornoWS);
            else
                Thread.Sleep(67000);//Hardcode
        }

        private static void EnviarVideoSolicitado(string retornoWS)
        {
            var videoVistoriaDTO = JsonConvert.DeserializeObject<VideoVistoriaDTO>(retornoWS);
            // With any value other than exactly 'True', the loop blocks until the upload ends.
            // With 'True', the upload runs in the background and the next status post starts at
            // once.
            if (AppSettingsUtil.ObterConfiguracao("EnvioSimulataneo") != "True")
                Task.Run(async () => await new EnviarVideoBLL(videoVistoriaDTO).Iniciar()).Wait();
            else
                Task.Run(async () => await new EnviarVideoBLL(videoVistoriaDTO).Iniciar());
        }

        public bool VerificarErro(string retorno)
        {
            // Only this exact page text counts as an error; any other non-empty reply is treated
            // as a video request.
            if (retorno.Contains("404 - File or directory not found."))
            {
                return RealizarNotificacaoDeErroComDelay();
            }
            return false;
        }

        private static bool RealizarNotificacaoDeErroComDelay()
        {
            TrayIconBLL.Notificar("Falha na conexão, verifique se seu computador está online. Se o problema persistir, por favor entre em contato com o suporte da Calnonex.");
            Thread.Sleep(180000);
            return true;
        }

        public override Task Iniciar()
        {
            Thread.Sleep(10000);
            return base.Iniciar();
        }
    }
}
