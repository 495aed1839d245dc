/*
 * Declares members that build and run a process from argument strings, and that build or run a
 * recording for an output file and a camera number.
 */
using System.Diagnostics;

namespace Filmagem.Model.BLL.Interface
{
    interface ICodec
    {
        ProcessStartInfo Parametrizar(string argumentos);
        void Executar(string argumentos);
        string PopularGravacao(string outputFileName, int camera);
        void ExecutarGravacao(string outputFileName, int camera);
    }
}
