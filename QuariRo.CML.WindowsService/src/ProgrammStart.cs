/*
 * Hands a single CMLService to ServiceBase.Run, which runs it under the Windows service control
 * manager.
 */
using System.ServiceProcess;

namespace QuariRo.CML.WindowsService
{
    static class ProgrammStart
    {
        static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[]
                {
                    new CMLService()
                };
            ServiceBase.Run(servicesToRun);
        }
    }
}
