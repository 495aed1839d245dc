/*
 * Entry point of the program. When InicializarConfig returns true, the setup dialog is shown
 * first. An endless loop then shows or hides the console, exits if another process with the same
 * name is running, calls LimparInstanciasFFMPEG, and runs FilmagemController's task synchronously.
 * Any exception ends that pass, is written to 'Falha Critica.txt', and the loop starts again after
 * 10 seconds.
 */
using Filmagem.Controller;
using Filmagem.Controller.Formularios;
using Filmagem.Model.BLL;
using Filmagem.Model.BLL.Utils;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Filmagem
{
  class Program : Form
  {
    /// <summary>
    /// Win32 imports used to find this process's console window and change whether it is visible.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    static void Main(string[] args)
    {
      // The dialog's result is not checked; the main loop starts whether or not the dialog was
      // confirmed.
      if (AppSettingsUtil.InicializarConfig())
        ExecutarPainelDeRegistro();

      while (true)
      {
        try
        {
          AtivarDesativarJanela();
          Startup();
        }
        catch (Exception ex)
        {
          RegistrarFalhaCriticaDeExecucao(ex);
          Thread.Sleep(10000);
        }
      }
    }

    private static bool ExecutarPainelDeRegistro()
    {
      PaineldeConfiguracaoInicial paineldeConfiguracaoInicial = new PaineldeConfiguracaoInicial
      {
        Text = "Filmagem V" + Assembly.GetExecutingAssembly().GetName().Version.ToString()
      };
      return paineldeConfiguracaoInicial.ShowDialog() == DialogResult.OK;
    }

    private static void RegistrarFalhaCriticaDeExecucao(System.Exception ex)
    {
      // A StreamWriter created from a path alone overwrites the file, so it holds only the latest
      // failure.
      using (StreamWriter writer = new StreamWriter("Falha Critica.txt"))
      {
        string message = DateTime.Now.ToString() + " Erro: " + ex.Message;
        writer.WriteLine(message);
        writer.WriteLine("FIM");
        writer.WriteLine();
        writer.WriteLine();
        writer.WriteLine();
        writer.Close();
      }
    }

    private static void AtivarDesativarJanela()
    {
      var debug = ConfigurationManager.AppSettings["DebugMode"];
      // ShowWindow command 5 shows the window and 0 hides it; only the exact text 'True' shows the
      // console.
      int debugEnabled = debug == "True" ? 5 : 0;
      ShowWindow(GetConsoleWindow(), debugEnabled);
    }

    private static void Startup()
    {
      ValidarExecucaoDuplicada();
	  
      LimpadorBLL limpadorBLL = new LimpadorBLL();
      limpadorBLL.LimparInstanciasFFMPEG();

      FilmagemController filmagemController = new FilmagemController();
      // Startup returns only when the controller's task ends, and the main loop then calls Startup
      // again.
      filmagemController.Iniciar().RunSynchronously();
    }

    private static void ValidarExecucaoDuplicada()
    {
      var currentProcess = Process.GetCurrentProcess();
      // Matches by process name, so any other running copy with the same executable name, compared
      // by Id, makes this copy exit with code 0.
      var isAlreadyStarted = Process.GetProcessesByName(currentProcess.ProcessName).Any(p => p.Id != currentProcess.Id);
      if (isAlreadyStarted)
        Environment.Exit(0);
    }

    /// <summary>
    /// Método utilizado pelo construtor do formulário para
    /// inicializar os componentes. Este método é sempre gerado pelo editor des form (Designer), que
    /// pode ser utilizado livrimente no final do processo de desenvolvimento para ajuste manual
    /// dos componentes.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Program));
      this.SuspendLayout();
      // 
      // Program
      // 
      this.ClientSize = new System.Drawing.Size(278, 244);
      this.ControlBox = false;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Program";
      this.Opacity = 0D;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
      this.ResumeLayout(false);

    }
  }
}
