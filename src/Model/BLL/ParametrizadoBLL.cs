/*
 * Activates this installation against the service and stores what it returns. Executar reads the
 * company and kit codes from settings and posts them to 'UrlAtivar'. It then writes the company
 * data and each camera's addresses back into the app settings. It also sets
 * FilmagemConst.CamerasAtivas to the kit's camera count, which decides how many capture and
 * recording tasks FilmagemBLL starts.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO.Dominio;
using Filmagem.Model.SAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Filmagem.Model.BLL
{
    public class ParametrizadoBLL : Processo
    {
        public override void Executar()
        {
            EmpresaDominioDTO dadosBasicos = ObterDadosBasicos();
            AtualizarSettings(dadosBasicos);
        }

        private EmpresaDominioDTO ObterDadosBasicos()
        {
            var requisicaoWS = new EmpresaKitDominioDTO()
            {
                EmpresaID = Convert.ToInt32(AppSettingsUtil.ObterConfiguracao("EmpresaCodigo")),
                CodKit = Convert.ToInt32(AppSettingsUtil.ObterConfiguracao("KitCameraCodigo"))
            };
            var body = JsonConvert.SerializeObject(requisicaoWS);
            
            string resposta = new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlAtivar"), body, AppSettingsUtil.ObterConfiguracao("UrlHost"));
            return JsonConvert.DeserializeObject<EmpresaDominioDTO>(resposta);
        }

        public void AtualizarSettings(EmpresaDominioDTO dadosBasicos)
        {
            AppSettingsUtil appSettingsUtil = new AppSettingsUtil();

            // Settings are written one at a time, so if KitCamera is missing from the reply, the
            // company fields are already saved when the kit line throws.
            appSettingsUtil.AlterarAppSettings("EmpresaNome", dadosBasicos.Nome);
            appSettingsUtil.AlterarAppSettings("EmpresaCNPJ", dadosBasicos.CNPJ);
            appSettingsUtil.AlterarAppSettings("EmpresaCodigo", Convert.ToString(dadosBasicos.EmpresaID));
            appSettingsUtil.AlterarAppSettings("KitCameraCodigo", Convert.ToString(dadosBasicos.KitCamera.CodKit));
            appSettingsUtil.AlterarAppSettings("RepositorioUpdate", dadosBasicos.RepositorioUpdate);

            AtualizarCameras(dadosBasicos, appSettingsUtil);
        }

        private void AtualizarCameras(EmpresaDominioDTO dadosBasicos, AppSettingsUtil appSettingsUtil)
        {
            // Must be set before LimparIPCamerasNaoUsadas runs, because clearing starts at this
            // count.
            FilmagemConst.CamerasAtivas = dadosBasicos.KitCamera.Camera.Count;

            for (int idCamera = 0; idCamera < dadosBasicos.KitCamera.Camera.Count; idCamera++)
                EscreverCamerasNoConfig(appSettingsUtil,idCamera
                    , dadosBasicos.KitCamera.Camera[idCamera].EnderecoIp
                    , dadosBasicos.KitCamera.Camera[idCamera].StreamHD);

            LimparIPCamerasNaoUsadas(appSettingsUtil);
        }

        private void LimparIPCamerasNaoUsadas(AppSettingsUtil appSettingsUtil)
        {
            // Blanks the slots up to index 4: with 2 cameras, Camera2 through Camera4 get empty LD
            // and HD values, and with 5 or more nothing is cleared.
            for (int i = FilmagemConst.CamerasAtivas; i < 5; i++)
                EscreverCamerasNoConfig(appSettingsUtil, i, "", "");
        }

        private void EscreverCamerasNoConfig(AppSettingsUtil appSettingsUtil, int idCamera, string ipCameraLD, string ipCameraHD)
        {
            appSettingsUtil.AlterarAppSettings("Camera" + idCamera + "-LD", ipCameraLD);
            appSettingsUtil.AlterarAppSettings("Camera" + idCamera + "-HD", ipCameraHD);
        }
    }
}
