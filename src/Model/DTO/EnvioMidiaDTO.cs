/*
 * Base record for a media upload: an id, the CodVistoria code and the media text.
 */
namespace Filmagem.Model.DTO
{
    public class EnvioMidiaDTO
    {
        public int Id { get; set; }
        public int CodVistoria { get; set; }
        public string Midia { get; set; }
    }
}
