/*
 * Tracks a video upload for one idVistoria: the files still to send, an error count that starts at
 * zero, and a send log.
 */
using System.Collections.Generic;

namespace Filmagem.Model.DTO
{
    public class ArquivosVideoDTO
    {
        public string logEnvio { get; set; }
        public int erros { get; set; }
        public int idVistoria { get; set; }
        public List<string> videosParaEnvio { get; set; }

        public ArquivosVideoDTO()
        {
            videosParaEnvio = new List<string>();
            erros = 0;
        }
    }
}
