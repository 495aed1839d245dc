/*
 * Fetches the lists the initial setup needs: all companies, sorted by name, and the camera kits of
 * one company. Both are requested by POST to URLs read from settings, and the replies are parsed
 * as JSON.
 */
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using Filmagem.Model.SAL;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Filmagem.Model.BLL
{
    class PainelConfiguracaoInicialBLL
    {
        public List<EmpresaDTO> ConsultarTodasEmpresas()
        {
            // The company list is requested with an empty body; the service is expected to reply
            // with a JSON array.
            string empresas = new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlListarEmpresas"), "", AppSettingsUtil.ObterConfiguracao("UrlHost"));

            // A reply that is not a JSON array, such as an error message returned by WSPost, makes
            // deserialization throw.
            List<EmpresaDTO> empresasDTO = JsonConvert.DeserializeObject<List<EmpresaDTO>>(empresas);
            return empresasDTO.OrderBy(x => x.Nome).ToList();
        }

        public List<KitCameraDTO> ConsultarKitsCameraPorEmpresa(int codEmpresa)
        {
            // Only the company id is sent; CodKit keeps its default of 0.
            var requisicaoWS = new Filmagem.Model.DTO.Dominio.EmpresaKitDominioDTO()
                { EmpresaID = codEmpresa };
            string body = JsonConvert.SerializeObject(requisicaoWS);
            string kits = new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlListarKitCameraPorEmpresa"), body, AppSettingsUtil.ObterConfiguracao("UrlHost"));
            return JsonConvert.DeserializeObject<List<KitCameraDTO>>(kits);
        }
    }
}
