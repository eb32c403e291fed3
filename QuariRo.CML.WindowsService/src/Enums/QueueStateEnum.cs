/*
 * States of a queued command record; Send marks records Sent after invoking.
 */
namespace QuariRo.CML.WindowsService.Enums
{
   public enum QueueStateEnum
    {
        Created = 1,

        Sending = 2,

        Sent = 3,

        Received=4,
    }
}
