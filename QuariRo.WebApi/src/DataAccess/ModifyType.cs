namespace QuariRo.WebApi.DataAccess
{
    /// <summary>Тип записей при выгрузке списка изменений</summary>
    public enum ModifyType
    {
        /// <summary>Создание объекта</summary>
        Create = 1,
        /// <summary>Редактирование объекта</summary>
        Update = 2,
        /// <summary>Удаление объекта</summary>
        Delete = 3,
    }
}
