/*
 * Adds video fields to EnvioMidiaDTO, so it also carries Id, CodVistoria and Midia.
 */
using System;

namespace Filmagem.Model.DTO
{
    public class EnvioVideoDTO : EnvioMidiaDTO
    {
        public int UltimoVideo { get; set; }
        public DateTime DataInicial { get; set; }
        public bool VistoriaMovel { get; set; }
        public string Descricao { get; set; }
    }
}
