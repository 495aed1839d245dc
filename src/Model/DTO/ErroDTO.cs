/*
 * One error record: the company and computer, the program version, the message text and when the
 * error happened.
 */
using System;

namespace Filmagem.Model.DTO
{
    public class ErroDTO
    {
        public int ErroID { get; set; }
        public int EmpresaId { get; set; }
        public string NomeComputador { get; set; }
        public string VersaoFilmagem { get; set; }
        public string Descricao { get; set; }
        public DateTime DataHora { get; set; }
    }
}
