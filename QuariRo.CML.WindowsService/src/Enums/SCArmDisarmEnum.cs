namespace QuariRo.CML.WindowsService.Enums
{
    /// <summary>
    /// Result byte of an arm/disarm command in the panel's EVACK. The numbers are the device codes
    /// the Web API reads from the same queue (QuariRo.WebApi PartDao.ArmDisarm: 0 done, 2 already armed or
    /// disarmed, 3 remote arming/disarming forbidden, 4 arming refused, 5 incorrect code).
    /// </summary>
    public enum SCArmDisarmEnum
    {
        Success = 0,
        AlreadyArmed = 2,
        CodeIsDisabled = 3,
        IncorrectState = 4,
        InvalidCode = 5,
        /// <summary>
        /// The device answers code 2 for an already disarmed partition too (AlreadyArmed); this
        /// name has no device code of its own.
        /// </summary>
        AlreadyDisarmed = 8
    }
}
