/*
 * Base class for workers. A subclass supplies Executar, and Iniciar runs it once, turning any
 * exception into a tray notification and an error record. ExecutaLoop repeats an action forever
 * with the same reporting.
 */
using Filmagem.Model.BLL.Utils;
using System;
using System.Threading.Tasks;

namespace Filmagem.Model.BLL.Interface
{
    public abstract class Processo
    {
        public abstract void Executar();
        
        protected void ExecutaLoop(Action metodo)
        {
            while(true)
            {
                try
                {
                    metodo.Invoke();
                }
                catch (Exception e)
                {
                    try
                    {
                        // Errors raised while reporting are swallowed, so the loop keeps running.
                        TrayIconBLL.Notificar("Erro," + e.Message);
                        new ObterStatusErro().RegistrarErro(e.Message);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// There is no await, so Executar runs synchronously on the caller's thread and the
        /// returned task is already complete.
        /// </summary>
        public virtual async Task Iniciar()
        {
            try
            {
                Executar();
            }
            catch (Exception ex)
            {
                TrayIconBLL.Notificar($"Erro,{ex.Message}");
                new ObterStatusErro().RegistrarErro(ex.Message);
            }
        }
    }
}
