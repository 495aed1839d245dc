using System;
using System.IO;

namespace Filmagem.Model.BLL.Utils
{
    public static class Utils
    {

        public static string ObterCaminho(string caminho)
        {
            // caminho is appended under Program Files\filmagem\output\video.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "filmagem", "output", "video", caminho);

        }
    }
}
