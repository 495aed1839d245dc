/*
 * One camera of a kit; ParametrizadoBLL stores EnderecoIp as its LD address and StreamHD as its HD
 * address.
 */
namespace Filmagem.Model.DTO
{
    public class CameraDTO
    {
        public string EnderecoIp { get; set; }
        public string StreamHD { get; set; }
        public string Descricao { get; set; }
    }
}
