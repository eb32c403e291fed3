namespace QuariRo.Common.EvMan
{
  /// <summary>
  /// Four-character event codes sent in the event field of the SIA message.
  /// </summary>
  public class EvManEventCode
  {
    /// <summary> Связь с контролируемым устройством потеряна </summary>
    public const string ConnectionBroken = "ZZWF";

    /// <summary> С контролируемым устройством установлена связь </summary>
    public const string ConnectionEstablish = "ZZWE";

    /// <summary> Объект с идентификатором клиента не соответствует объекту контроля </summary>
    public const string ObjectIdInconsist = "ZZWI";

    /// <summary> Объект по идентификатору клиента не найден </summary>
    public const string ObjectNotFound = "ZZWG";

    /// <summary> Объект с идентификатором отправителя не соответствует объекту контроля </summary>
    public const string SenderIdInconsist = "ZZWH";

    /// <summary> Рассинхронизация пакетов: Пришел пакет c объектом, но сервер не синхронизирован </summary>
    public const string ServerIdDSTMismatch = "ZZUG";

  }
}
