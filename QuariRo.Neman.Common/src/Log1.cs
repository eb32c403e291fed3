/*
 * Represents one event reported by a device and maps its kind to a Contact ID code string. Parse
 * reads four integer fields from the bracketed event text and builds an immutable Log1.
 * MessageToContactID is a separate static lookup from a Log1Msg value to a four-character code, so
 * a caller parses first and then maps the Message property. Values the lookup does not cover make
 * it throw instead of falling back to a default code.
 */
namespace QuariRo.Neman.Common
{
    using System;

    /// <summary>
    /// Members run consecutively from LOG_POWERUP = 1 to LOG_RFTEST = 36, then LOG_ISP is 38,
    /// LOG_ENTRY 39 and LOG_SETPSW 41, so 0, 37 and 40 name no member; Parse casts the second field
    /// straight to this type, so the numbers, not the names, are what the event text carries.
    /// </summary>
    public enum Log1Msg
    {
        LOG_POWERUP = 1,
        LOG_BOR,
        LOG_SLEEP,
        LOG_MASTER,
        LOG_SETRTC,
        LOG_CLOSE,
        LOG_OPEN,
        LOG_POLICE,
        LOG_ELECTRIC,
        LOG_TROUBLE_CUT,
        LOG_TROUBLE_SHORT,
        LOG_TROUBLE_RESTORE,
        LOG_MAINS,
        LOG_MAINS_RESTORE,
        LOG_LOWBAT,
        LOG_LOWBAT_RESTORE,
        LOG_PANIC,
        LOG_FORCE,
        LOG_FIRE,
        LOG_FIRE_RESTORE,
        LOG_ALARM_CUT,
        LOG_ALARM_SHORT,
        LOG_ALARM_SENSOR,
        LOG_ALARM_RESTORE,
        LOG_TAMPER,
        LOG_TAMPER_RESTORE,
        LOG_KEY_ALARM,
        LOG_LINK_ALARM,
        LOG_LINK_RESTORE,
        LOG_WARNING,
        LOG_ACTIVATOR_DELAY,
        LOG_ACTIVATOR_ON,
        LOG_ACTIVATOR_OFF,
        LOG_SIREN_ALARM,
        LOG_SIREN_RESTORE,
        LOG_RFTEST,
        LOG_ISP = 38,
        LOG_ENTRY,
        LOG_SETPSW = 41
    }

    public sealed class Log1
    {
        // Fields
        private const string DEFAULT_CONTACT_ID = "E900";

        // Methods
        public Log1(Log1Msg message, uint rank, int arg1, int arg2)
        {
            this.Message = message;
            this.Rank = rank;
            this.Arg1 = arg1;
            this.Arg2 = arg2;
        }

        /// <summary>
        /// Конвертировать команду по шифру Contact ID.
        /// </summary>
        public static string MessageToContactID(Log1Msg message)
        {
            // Every member of Log1Msg has its own case returning "E" or "R" followed by three
            // digits; for example LOG_MAINS gives E301 and LOG_MAINS_RESTORE gives R301.
            switch (message)
            {
                case Log1Msg.LOG_POWERUP:
                    return "R305";

                case Log1Msg.LOG_BOR:
                    return "R753"; // Аппаратный сброс центрального процессора

                case Log1Msg.LOG_SLEEP:
                    return "R780"; // Событие режима ожидания

                case Log1Msg.LOG_MASTER:
                    return "E627"; // Вход в программный режим

                case Log1Msg.LOG_SETRTC:
                    return "R781"; // Часы жур. сост. установлены уст. типа

                case Log1Msg.LOG_CLOSE:
                    return "R401"; // Выход / конец

                case Log1Msg.LOG_OPEN:
                    return "E401"; // Вторжение / выход

                case Log1Msg.LOG_POLICE:
                    return "E782";

                case Log1Msg.LOG_ELECTRIC:
                    return "E783";

                case Log1Msg.LOG_TROUBLE_CUT:
                    return "E331"; // Разрыв шлейфа сигнализации

                case Log1Msg.LOG_TROUBLE_SHORT:
                    return "E332"; // Короткое замыкание в шлейфе сигнализации

                case Log1Msg.LOG_TROUBLE_RESTORE:
                    return "R370";

                case Log1Msg.LOG_MAINS:
                    return "E301"; // Отсутствует сеть

                case Log1Msg.LOG_MAINS_RESTORE:
                    return "R301"; // Сеть присутствует

                case Log1Msg.LOG_LOWBAT:
                    return "E302"; // Разряд аккумулятора

                case Log1Msg.LOG_LOWBAT_RESTORE:
                    return "R302"; // Аккумулятор питания нормальный

                case Log1Msg.LOG_PANIC:
                    return "E120";

                case Log1Msg.LOG_FORCE:
                    return "E121"; // Принудительное постановка

                case Log1Msg.LOG_FIRE:
                    return "E110"; // Тревога пожара

                case Log1Msg.LOG_FIRE_RESTORE:
                    return "R110"; // Восстановление после пожара

                case Log1Msg.LOG_ALARM_CUT:
                    return "E141";

                case Log1Msg.LOG_ALARM_SHORT:
                    return "E142";

                case Log1Msg.LOG_ALARM_SENSOR:
                    return "E130";

                case Log1Msg.LOG_ALARM_RESTORE:
                    return "R130";

                case Log1Msg.LOG_TAMPER:
                    return "E137"; // Взлом

                case Log1Msg.LOG_TAMPER_RESTORE:
                    return "R137"; // Восстановление вскрытия

                case Log1Msg.LOG_KEY_ALARM:
                    return "E461";

                case Log1Msg.LOG_LINK_ALARM:
                    return "E350"; // Сбой связи

                case Log1Msg.LOG_LINK_RESTORE:
                    return "R350"; // Восстановление связи

                case Log1Msg.LOG_WARNING:
                    return "E118";

                case Log1Msg.LOG_ACTIVATOR_DELAY:
                    return "E784";

                case Log1Msg.LOG_ACTIVATOR_ON:
                    return "E751"; // Управление объектовым оборудованием

                case Log1Msg.LOG_ACTIVATOR_OFF:
                    return "R751"; // Сброс выходного устройства

                case Log1Msg.LOG_SIREN_ALARM:
                    return "E321";

                case Log1Msg.LOG_SIREN_RESTORE:
                    return "R321"; // Восстановление звукового оповещения

                case Log1Msg.LOG_RFTEST:
                    return "E602"; // Тест коммуникатора

                case Log1Msg.LOG_ISP:
                    return "R903";

                case Log1Msg.LOG_ENTRY:
                    return "E785";

                case Log1Msg.LOG_SETPSW:
                    return "R786";

                // Reached for any integer that is not a member, such as 0, 37 or 40, which Parse
                // can produce because its cast is unchecked; a new Log1Msg member needs a case
                // here or it lands in this throw.
                default:
                    throw new ArgumentOutOfRangeException("message", message, null);
            }
        }

        /// <summary>
        /// Parse Log1 event.
        /// </summary>
        public static Log1 Parse(string source)
        {
            // The length is checked on the raw text with brackets included, so a string that
            // passes can still fail in the split or in the number parsing below.
            if (source == null || source.Length < 12)
            {
                throw new Exception("Не удалось распознать событие с прибора: неверная длина строки");
            }

            // Удаляем открывающие скобки
            source = source.Replace("(", string.Empty);
            // Once opening brackets are gone, each closing bracket ends a field: "(5)(17)(0)(3)"
            // becomes "5)17)0)3)" and splits into 5, 17, 0 and 3, and RemoveEmptyEntries drops the
            // empty piece after the last bracket.
            string[] args = source.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries);

            if (args == null || args.Length < 4)
            {
                throw new Exception("Не удалось распознать событие с прибора: не удалось разделить параметры");
            }

            // The text order is rank, event number, Arg1, Arg2, but the constructor takes the
            // event first; the example gives Rank 5, LOG_PANIC (17), Arg1 0 and Arg2 3. Fields
            // past the fourth are ignored, a non-numeric field makes int.Parse throw
            // FormatException, and a negative rank makes uint.Parse throw OverflowException.
            return new Log1((Log1Msg)int.Parse(args[1]), uint.Parse(args[0]), int.Parse(args[2]), int.Parse(args[3]));
        }

        public override string ToString()
        {
            // Message prints as its member name, or as a plain number when the value is not a
            // member.
            return string.Format("Message: {0} Rank: {1} Arg1: {2} Arg2: {3}", new object[] { this.Message, this.Rank, this.Arg1, this.Arg2 });
        }

        // Properties
        public int Arg1 { get; private set; }

        public int Arg2 { get; private set; }

        public Log1Msg Message { get; private set; }

        public uint Rank { get; private set; }
    }
}
