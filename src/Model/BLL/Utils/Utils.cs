using System;
using System.IO;

namespace Filmagem.Model.BLL.Utils
{
    public static class Utils
    {

        public static string ObterCaminho(string caminho)
        {
            // caminho is appended under Program Files\filmagem\output\video. Its backslashes become
            // this system's separator, so the same folders are found under Mono.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "filmagem", "output", "video", caminho.Replace('\\', Path.DirectorySeparatorChar));

        }
    }
}
