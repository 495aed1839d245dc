/*
 * Video request read from a status reply: which camera to send, between which start and end times.
 */
using System;

namespace Filmagem.Model.DTO
{
    public class VideoVistoriaDTO
    {
        public int CodVideo { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int Camera { get; set; }
        public string Descricao { get; set; }
    }
}
