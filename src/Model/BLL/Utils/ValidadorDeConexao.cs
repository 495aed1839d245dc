/*
 * Checks whether hosts answer ICMP ping and finds this machine's IPv4 address. For a camera that
 * does not answer, it shows a tray notice and logs an error on a background task.
 * TestarTodasAsCameras runs these checks one after another, and each ping can wait up to Timeout.
 */
using Filmagem.Model.BLL.Utils;
using Filmagem.Model.DTO;
using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Filmagem.Model.BLL.Utils
{
    class ValidadorDeConexao
    {
        private readonly Ping PingSender = new Ping();
        private readonly PingOptions Options = new PingOptions();
        /// <summary>
        /// The ping payload is one byte.
        /// </summary>
        private readonly byte[] Buffer = Encoding.ASCII.GetBytes(".");
        private readonly int Timeout = FilmagemConst.Segundo;

        public void TestarCamera(string cameraIP)
        {
            if (!TestarConexaoIP(cameraIP))
            {
                TrayIconBLL.Notificar($"Câmera {cameraIP} não pode ser encontrada.");
                // Logging runs on a separate task, so the caller goes on without waiting for it.
                _ = Task.Run(async () =>
                {
                    await RegistrarErroExterno($"Câmera {cameraIP} não pode ser encontrada.");
                });
            }
        }

        /// <summary>
        /// It is declared async but has no await, so the whole body runs synchronously inside the
        /// Task.Run above.
        /// </summary>
        private async Task RegistrarErroExterno(string mensagem)
        {
            new ObterStatusErro().RegistrarErro(mensagem);
        }

        public void TestarTodasAsCameras(ConfigsDTO Configs)
        {
            foreach (var camera in Configs.pingCameraIP)
            {
                TestarCamera(camera);
            }
        }

        /// <summary>
        /// Any status other than IPStatus.Success, a timeout or a name that does not resolve
        /// included, counts as unreachable. Send blocks for up to Timeout.
        /// </summary>
        public bool TestarConexaoIP(string url)
        {
            // Options is shared by every send from this instance; DontFragment is set again on
            // each call.
            this.Options.DontFragment = true;
            try
            {
                return PingSender.Send(url, Timeout, this.Buffer, this.Options).Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }

        public string ObterMeuIP()
        {
            // Resolves the local host name and takes the first IPv4 address in list order; IPv6
            // addresses are skipped.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();                  
                }
            }
            // A host with no IPv4 address gets this text instead of an address, and Iniciar stores
            // it in settings as it is.
            return "Não Localizado";
        }
    }
}
