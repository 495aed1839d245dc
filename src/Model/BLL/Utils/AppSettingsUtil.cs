/*
 * Reads and writes appSettings in Filmagem.exe.config under Program Files\filmagem instead of the
 * executable's own config file. When that file is missing, InicializarConfig writes the
 * executable's current configuration there and returns true. Otherwise it returns false.
 */
using System;
using System.Configuration;
using static System.Configuration.ConfigurationManager;
using System.IO;

namespace Filmagem.Model.BLL.Utils
{
    class AppSettingsUtil
    {
        public static bool InicializarConfig()
        {
            if (File.Exists(ObterCaminhoDoConfig()) == false)
            {
                Configuration config = OpenExeConfiguration(ConfigurationUserLevel.None);
                config.SaveAs(ObterCaminhoDoConfig(), ConfigurationSaveMode.Full);
                config.Save(ConfigurationSaveMode.Full);
                RefreshSection("appSettings");
                return true;
            }
            return false;
        }

        public void AlterarAppSettings(string key, string value)
        {
            try
            {
                var configFile = ObterConfig();
                var settings = configFile.AppSettings.Settings;
                // Adds the key when it is absent, otherwise replaces its value, then saves the
                // whole file.
                if (settings[key] == null)
                    settings.Add(key, value);
                else
                    settings[key].Value = value;
                configFile.Save(ConfigurationSaveMode.Full);
                RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (Exception)
            {
                // A failure is reported and not rethrown.
                new ObterStatusErro().RegistrarErro("Erro ao alterar as Configurações do Aplicativos");
            }
        }

        static string ObterCaminhoDoConfig()
        {
            //Program Files (x86) se for pc 64 bits //Program Files ser for pc 32 bits
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "filmagem", "Filmagem.exe.config");
        }

        public static Configuration ObterConfig()
        {
            ExeConfigurationFileMap exeFile = new ExeConfigurationFileMap();
            exeFile.ExeConfigFilename = ObterCaminhoDoConfig();
            return OpenMappedExeConfiguration(exeFile, ConfigurationUserLevel.None);
        }

        public static string ObterConfiguracao(string valor)
        {
            // For a missing key the indexer returns null, so .Value throws NullReferenceException.
            return ObterConfig().AppSettings.Settings[valor].Value;
        }
    }
}
