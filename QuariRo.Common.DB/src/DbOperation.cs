namespace QuariRo.Common.DB
{
    /// <summary>
    /// Sent as the OpType of a modify procedure. The forms use several spellings of the same
    /// three operations.
    /// </summary>
    public enum DbOperation
    {
        Insert = 1,
        Update = 2,
        Delete = 3,

        Modify = Update,
        eInsert = Insert,
        eUpdate = Update,
        INSERT = Insert,
        UPDATE = Update
    }
}
