namespace QuariRo.WebApi.Enums
{
    /// <summary>Состояние элемента очереди рассылки КМЛ</summary>
    public enum CMLQueueStateEnum
    {
        /// <summary>Создан</summary>
        Created = 1,
        /// <summary>В процессе обработки</summary>
        Sending = 2,
        /// <summary>Обработан</summary>
        Sent = 3,
        /// <summary>Ответ получен</summary>
        Received = 4
    }
}
