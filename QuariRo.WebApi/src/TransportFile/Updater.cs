namespace QuariRo.WebApi.TransportFile
{
    /// <summary>
    /// Интерфейс обновлятора данных в ЦН
    /// </summary>
    public interface IContractUpdater
    {
        /// <summary>
        /// Обновить информацию по договорам
        /// </summary>
        void ExecuteUpdate(TransportFileRow data);

        /// <summary>
        /// Приостановка оказания услуг с просроченным сроком из-за
        /// аварийного обновления транспорта
        /// </summary>
        void EmergencyOffServices();
    }

    /// <summary>
    /// Интерфейс хранилища состояния закачки при долгом скачивании
    /// </summary>
    public interface IStatePersister
    {
        /// <summary>
        /// Получить информацию о последней закачке
        /// </summary>
        /// <returns>Hash последней закачки</returns>
        string GetLastTransportHash();

        /// <summary>
        /// Сохранить информацию о текущей закачке
        /// </summary>
        /// <param name="hash">Hash текущей закачки</param>
        void SaveTransportHash(string hash);
    }
}
