using System;

namespace QuariRo.CML.WindowsService.Enums
{
    /// <summary>
    /// Enum для отправки события «Команда: СОБЫТИЕ ...»
    /// </summary>
    public enum CommandSystemEventEnum : int
    {
       /// <summary>
       /// Values are explicit integers and must be kept stable.
       /// </summary>
       ZZUH=0,

       ZZUI=1,

       ZZUJ=2,

       ZZUK=3

    }
}
