namespace QuariRo.WebApi.Models
{
    /// <summary>
    /// Тип связи пользователя mya с ЦН
    /// </summary>
    public enum MyAlarmUserRoleEnum
    {
        /// <summary>Нет связи</summary>
        unlink,

        /// <summary>Глобальный администратор объекта</summary>
        admin,
        
        /// <summary>Пользователь mya</summary>
        user
    }
}
