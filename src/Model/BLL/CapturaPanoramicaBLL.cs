/*
 * Serves one still image per TCP connection for one camera. Executar binds a listener once and
 * gives ManipularSocket to the inherited ExecutaLoop. Each call to ManipularSocket accepts one
 * client and reads the first chunk of its request into the shared buffer. It then captures a frame
 * from the camera's HD setting through FFMPEGBLL and sends the base64 text back before closing. An
 * exception in one pass goes to RegistrarErro on a background task and does not leave
 * ManipularSocket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;

namespace Filmagem.Model.BLL
{
    class CapturaPanoramicaBLL : Processo
    {
        /// <summary>
        /// Reused by every connection; one Receive reads at most 1024 bytes of a request.
        /// </summary>
        private readonly byte[] BufferDeLeitura;
        private readonly int Camera;
        /// <summary>
        /// The camera number chooses the port, the 'Camera{n}-HD' setting and the capture file:
        /// camera 2 uses port 11002 and captura2.jpg.
        /// </summary>
        public CapturaPanoramicaBLL(int camera)
        {
            Camera = camera;
            BufferDeLeitura = new byte[1024];
        }

        public override void Executar()
        {
            var listener = AbrirSocket();
            ExecutaLoop(() =>
            {
                ManipularSocket(listener);
            });
        }

        public Socket AbrirSocket()
        {
            var ip = IPAddress.Parse(AppSettingsUtil.ObterConfiguracao("Socket"));
            // Each camera has its own port, 11000 plus its number: camera 0 on 11000, camera 1 on
            // 11001. The address comes from the "Socket" setting and must parse as an IP.
            IPEndPoint localEndPoint = new IPEndPoint(ip, 11000 + Camera);

            Socket listener = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(localEndPoint);
            // A backlog of 10 lets up to ten clients wait in the queue while one is being served.
            listener.Listen(10);
            return listener;
        }

        private void ManipularSocket(Socket listener)
        {
            try
            {
                // The request content is not interpreted. Every connection gets one image and is
                // then closed, also when the capture or the send fails.
                using (var socket = OuvirPortaIP(listener))
                    if (socket != null) ResponderPortaIP(socket, CapturarImagem());
            }
            catch (Exception ex)
            {
                // RegistrarErro runs on a pool thread, so logging does not delay the next Accept.
                Task.Run(async () => await RegistrarErro(ex.Message));
            }
        }

        private void ResponderPortaIP(Socket handler, string base64)
        {
            byte[] msg = Encoding.ASCII.GetBytes(base64);
            handler.Send(msg);
            // Shutting down both directions before Close tells the client that the whole image has
            // been sent.
            handler.Shutdown(SocketShutdown.Both);
            handler.Close();
        }

        private Socket OuvirPortaIP(Socket listener)
        {
            // Blocks until a client connects; the loop cannot serve anyone else until this
            // connection is answered.
            Socket handler = listener.Accept();
            try
            {
                handler.Receive(BufferDeLeitura);
            }
            catch
            {
                // The accepted socket is closed here before rethrowing, because ManipularSocket's
                // using never receives it when Receive throws.
                handler.Close();
                throw;
            }
            return handler;
        }

        private string CapturarImagem()
        {
            // GetFullPath("./") resolves to the process's current directory, so each camera keeps
            // one capture file there.
            string caminhoDaCaptura = Path.Combine(Path.GetFullPath("./"), "captura" + Camera + ".jpg");

            return new FFMPEGBLL().ObterBase64(AppSettingsUtil.ObterConfiguracao("Camera" + Camera + "-HD"), caminhoDaCaptura);
        }

        private async Task RegistrarErro(string erro)
        {
            new ObterStatusErro().RegistrarErro(erro);
        }
    }
}
