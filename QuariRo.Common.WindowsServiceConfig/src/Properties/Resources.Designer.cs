namespace QuariRo.Common.WindowsServiceConfig.Properties {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuariRo.Common.WindowsServiceConfig.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос на удаление.
        /// </summary>
        internal static string DialogTitleDelete {
            get {
                return ResourceManager.GetString("DialogTitleDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация источника событий.
        /// </summary>
        internal static string DialogTitleEventSource {
            get {
                return ResourceManager.GetString("DialogTitleEventSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при сохранении конфигурации источника событий:{0}{1}{0}{2} ({0} перевод строки, {1} конфликт, {2} совет).
        /// </summary>
        internal static string ErrorEventSourceSave {
            get {
                return ResourceManager.GetString("ErrorEventSourceSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сетевой интерфейс {0} не найден в текущей конфигурации системы.
        /// </summary>
        internal static string ErrorNetworkInterfaceNotFound {
            get {
                return ResourceManager.GetString("ErrorNetworkInterfaceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение данной программы не предусмотрено в штатном режиме. Пожалуйста, запускайте ее так, как это сделано в исполняемом скрипте WindowsServiceConfig.cmd или WindowsServiceConfigOnlyBGNow.cmd..
        /// </summary>
        internal static string ErrorRunFromEnvironment {
            get {
                return ResourceManager.GetString("ErrorRunFromEnvironment", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка запуска.
        /// </summary>
        internal static string ErrorRunFromEnvironmentTitle {
            get {
                return ResourceManager.GetString("ErrorRunFromEnvironmentTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось остановить и перезапустить службу обработки событий по подсистеме {0}.
        /// </summary>
        internal static string ErrorServiceNotRestartedTemplate {
            get {
                return ResourceManager.GetString("ErrorServiceNotRestartedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось активизировать источник событий {0}: {1}.
        /// </summary>
        internal static string ErrorUnableToEnableEventSource {
            get {
                return ResourceManager.GetString("ErrorUnableToEnableEventSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Утилита запущена.
        /// </summary>
        internal static string LogAppStarted {
            get {
                return ResourceManager.GetString("LogAppStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить установки источников событий из базы данных конфигурации: {0}.
        /// </summary>
        internal static string LogErrorDBConfigFetch {
            get {
                return ResourceManager.GetString("LogErrorDBConfigFetch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при сохранении конфигурации источника событий в БД конфигурации: {0}.
        /// </summary>
        internal static string LogErrorDBSave {
            get {
                return ResourceManager.GetString("LogErrorDBSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан новый источник событий типа {0}.
        /// </summary>
        internal static string LogEventSourceCreated {
            get {
                return ResourceManager.GetString("LogEventSourceCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалён источник событий типа {0}.
        /// </summary>
        internal static string LogEventSourceDeleted {
            get {
                return ResourceManager.GetString("LogEventSourceDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Деактивирован источник событий типа {0}.
        /// </summary>
        internal static string LogEventSourceDisabled {
            get {
                return ResourceManager.GetString("LogEventSourceDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включен источник событий типа {0}.
        /// </summary>
        internal static string LogEventSourceEnabled {
            get {
                return ResourceManager.GetString("LogEventSourceEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранена конфигурация источника событий типа {0}.
        /// </summary>
        internal static string LogEventSourceSaved {
            get {
                return ResourceManager.GetString("LogEventSourceSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для сохранения конфигурации необходимо изменить сетевые настройки источника событий.
        /// </summary>
        internal static string MessageChangeEventSourceConfig {
            get {
                return ResourceManager.GetString("MessageChangeEventSourceConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на xxx.
        /// </summary>
        internal static string NoValue {
            get {
                return ResourceManager.GetString("NoValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите окончательно удалить источник событий {0}?.
        /// </summary>
        internal static string QuestionEventSourceDelete {
            get {
                return ResourceManager.GetString("QuestionEventSourceDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите окончательно отключить источник событий {0}?.
        /// </summary>
        internal static string QuestionEventSourceDisable {
            get {
                return ResourceManager.GetString("QuestionEventSourceDisable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите окончательно включить источник событий {0}?.
        /// </summary>
        internal static string QuestionEventSourceEnable {
            get {
                return ResourceManager.GetString("QuestionEventSourceEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник событий {0} ({1}:{2}) использует тот же сетевой порт, что и:{3}.
        /// </summary>
        internal static string WarnEventSourceNetworkConflict {
            get {
                return ResourceManager.GetString("WarnEventSourceNetworkConflict", resourceCulture);
            }
        }
    }
}
