namespace QuariRo.WebApi.Models
{
    /// <summary>
    /// Outcome of starting a panic-button check; CheckPanicId is set when the check was queued.
    /// </summary>
    public class CheckPanicStartResult
    {
        public string Description { get; set; }
        public string CheckPanicId { get; set; }
    }

    /// <summary>
    /// State of a panic-button check.
    /// </summary>
    public class CheckPanicActionResult
    {
        public string Description { get; set; }
    }
}
