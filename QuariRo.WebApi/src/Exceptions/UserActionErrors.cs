namespace QuariRo.WebApi.Exceptions
{
    /// <summary>
    /// Error codes for the device results of a part's arm/disarm command; the same codes the site
    /// command gives for the same results (1 and 2 are "not connected" / "did not respond").
    /// </summary>
    public enum UserActionErrors
    {
        IncorrectPartAtr = 3,
        IncorrectPartStatus = 4,
        ZoneIsRequired = 5,
        ArmMaySaveFail = 6,
        NotPrivileges = 7,
        PartitionsNotFound = 8,
        UnknownPartNumber = 9
    }
}
