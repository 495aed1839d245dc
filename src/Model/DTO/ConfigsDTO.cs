/*
 * Groups company name and CNPJ, video size, bitrate and format, camera address lists, a recorder
 * name and a socket address into one object with no logic. Its lower-case names are used as they
 * stand.
 */
using System.Collections.Generic;

namespace Filmagem.Model.DTO
{
    public class ConfigsDTO
    {
        public string empresa { get; set; }
        public string cnpj { get; set; }
        public int preview { get; set; }
        public int altura { get; set; }
        public int largura { get; set; }
        public int bitrate { get; set; }
        public string formato { get; set; }
        public List<string> camerasIP { get; set; }
        public List<string> pingCameraIP { get; set; }
        public string empresaID { get; set; }
        public string gravador { get; set; }
        public int canaisTunelados { get; set; }
        public string socketIP { get; set; }
    }
}
