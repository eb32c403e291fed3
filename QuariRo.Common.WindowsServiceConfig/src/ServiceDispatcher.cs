using System;
using System.ServiceProcess;

using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig.Properties;

namespace QuariRo.Common.WindowsServiceConfig
{
    /// <summary>
    /// Класс управления соединениями со службами сформирования событий конвертов и резолютур.
    /// </summary>
    public class ServiceDispatcher : IDisposable
    {
        /// <summary>
        /// Системный журнал.
        /// </summary>
        private readonly AndromedaLogger m_logger;

        /// <summary>
        /// Соединение со службой обработки событий, сформированных по событиям от подсистемы Cml.
        /// </summary>
        private ServiceController m_cmlServiceController;

        /// <summary>
        /// Соединение со службой обработки событий, сформированных по событиям от подсистемы Jupiter.
        /// </summary>
        private ServiceController m_jupiterServiceController;

        /// <summary>
        /// Соединение со службой обработки событий, сформированных по событиям от подсистемы Neman.
        /// </summary>
        private ServiceController m_nemanServiceController;

        /// <summary>
        /// Соединение со службой обработки событий, сформированных по событиям от подсистемы Barrier.
        /// </summary>
        private ServiceController m_barrierServiceController;

        /// <summary>
        /// Соединение со службой обработки событий, сформированных по событиям от подсистемы Multi.
        /// </summary>
        private ServiceController m_multiServiceController;

        /// <summary>
        /// Инициализация диспетчера служб.
        /// </summary>
        public ServiceDispatcher(AndromedaLogger logger)
        {
            // Every connect and restart method uses the logger without a null check, so callers
            // must pass one.
            m_logger = logger;
        }

        /// <summary>
        /// Соединиться со всеми подчинёнными службами.
        /// </summary>
        public void ConnectToServices()
        {
            // The order only affects the log. Each connect method catches its own exceptions, so a
            // failure on one service does not stop the others from being tried.
            ConnectToCmlService();
            ConnectToJupiterService();
            ConnectToNemanService();
            ConnectToBarrierService();
            ConnectToMultiService();
        }

        /// <summary>
        /// Разорвать соединения со всеми службами.
        /// </summary>
        public void Dispose()
        {
            // Закроем дескриптор соединения со службой обработки событий Cml.
            if (m_cmlServiceController != null)
            {
                // The field is cleared after disposal so a second Dispose call skips it, and the
                // matching Restart method then returns false instead of using a disposed
                // controller.
                m_cmlServiceController.Dispose();
                m_cmlServiceController = null;
            }

            // Закроем дескриптор соединения со службой обработки событий Jupiter.
            if (m_jupiterServiceController != null)
            {
                m_jupiterServiceController.Dispose();
                m_jupiterServiceController = null;
            }

            // Закроем дескриптор соединения со службой обработки событий Neman.
            if (m_nemanServiceController != null)
            {
                m_nemanServiceController.Dispose();
                m_nemanServiceController = null;
            }

            // Закроем дескриптор соединения со службой обработки событий Barrier.
            if (m_barrierServiceController != null)
            {
                m_barrierServiceController.Dispose();
                m_barrierServiceController = null;
            }

            // Закроем дескриптор соединения со службой обработки событий Multi.
            if (m_multiServiceController != null)
            {
                m_multiServiceController.Dispose();
                m_multiServiceController = null;
            }
        }

        /// <summary>
        /// Перезапустить подчиненную службу CML.
        /// </summary>
        /// <returns>Признак успешности выполнения.</returns>
        public bool RestartCmlService()
        {
            try
            {
                // A null controller, or a service in any state other than Running, returns false
                // without a restart, so a stopped, paused or pending service is never started
                // here. Reading Status queries the local service control manager. If no service by
                // that name is installed, the read throws and the catch handles it.
                if (m_cmlServiceController == null || m_cmlServiceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }

                m_logger.Info("CML events source service is stopping.");
                m_cmlServiceController.Stop();
                // Start is issued only once Stopped is reached. If the service takes longer than
                // 60 seconds, WaitForStatus throws, Start is skipped, and the service may be left
                // stopped or stopping.
                m_cmlServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));

                m_cmlServiceController.Start();
                // In the worst case this call blocks the calling thread for about 120 seconds: 60
                // for the stop and 60 for the start.
                m_cmlServiceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));

                m_logger.Info("CML events source service is reloded.");

                return true;
            }
            catch (Exception ex)
            {
                // Every failure shows a dialog and logs the exception, then returns false, so
                // callers never see the exception itself.
                var message = string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_SERVICE_NOT_RESTARTED", Resources.ErrorServiceNotRestartedTemplate), "CML events source");

                DialogsHelper.ShowError(message);

                m_logger.Error(ex, message);

                return false;
            }
        }

        /// <summary>
        /// Перезапустить подчиненную службу Jupiter.
        /// </summary>
        /// <returns>Признак успешности выполнения.</returns>
        public bool RestartJupiterService()
        {
            try
            {
                // Same checks, order and 60-second timeouts as RestartCmlService.
                if (m_jupiterServiceController == null || m_jupiterServiceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }

                m_logger.Info("Jupiter events source service is stopping.");
                m_jupiterServiceController.Stop();
                m_jupiterServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));

                m_jupiterServiceController.Start();
                m_jupiterServiceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));

                m_logger.Info("Jupiter events source service is reloded.");

                return true;
            }
            catch (Exception ex)
            {
                var message = string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_SERVICE_NOT_RESTARTED", Resources.ErrorServiceNotRestartedTemplate), "Jupiter events source");
                DialogsHelper.ShowError(message);
                m_logger.Error(ex, message);

                return false;
            }
        }

        /// <summary>
        /// Перезапустить подчинённую службу Neman.
        /// </summary>
        /// <returns>Признак успешности выполнения.</returns>
        public bool RestartNemanService()
        {
            try
            {
                // Same checks, order and 60-second timeouts as RestartCmlService.
                if (m_nemanServiceController == null || m_nemanServiceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }

                m_logger.Info("Neman events source service is stopping.");
                m_nemanServiceController.Stop();
                m_nemanServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));

                m_nemanServiceController.Start();
                m_nemanServiceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));

                m_logger.Info("Neman events source service is reloaded.");

                return true;
            }
            catch (Exception ex)
            {
                var message = string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_SERVICE_NOT_RESTARTED", Resources.ErrorServiceNotRestartedTemplate), "Neman events source");
                DialogsHelper.ShowError(message);
                m_logger.Error(ex, message);

                return false;
            }
        }

        /// <summary>
        /// Перезапустить подчиненную службу Barrier.
        /// </summary>
        /// <returns>Признак успешности выполнения.</returns>
        public bool RestartBarrierService()
        {
            try
            {
                // Same checks, order and 60-second timeouts as RestartCmlService.
                if (m_barrierServiceController == null || m_barrierServiceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }

                m_logger.Info("Barrier events source service is stopping.");
                m_barrierServiceController.Stop();
                m_barrierServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));

                m_barrierServiceController.Start();
                m_barrierServiceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));

                m_logger.Info("Barrier events source service is reloaded.");

                return true;
            }
            catch (Exception ex)
            {
                var message = string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_SERVICE_NOT_RESTARTED", Resources.ErrorServiceNotRestartedTemplate), "Barrier events source");
                DialogsHelper.ShowError(message);
                m_logger.Error(ex, message);

                return false;
            }
        }

        /// <summary>
        /// Перезапустить подчиненную службу Multi.
        /// </summary>
        /// <returns>Признак успешности выполнения.</returns>
        public bool RestartMultiService()
        {
            try
            {
                // Same checks, order and 60-second timeouts as RestartCmlService.
                if (m_multiServiceController == null || m_multiServiceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }

                m_logger.Info("Multi events source service is stopping.");
                m_multiServiceController.Stop();
                m_multiServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));

                m_multiServiceController.Start();
                m_multiServiceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));

                m_logger.Info("Multi events source service is reloaded.");

                return true;
            }
            catch (Exception ex)
            {
                var message = string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_SERVICE_NOT_RESTARTED", Resources.ErrorServiceNotRestartedTemplate), "Common events source");
                DialogsHelper.ShowError(message);
                m_logger.Error(ex, message);

                return false;
            }
        }

        /// <summary>
        /// The Restart methods' results are discarded here, so the caller cannot tell whether a
        /// restart happened. A type not listed below does nothing.
        /// </summary>
        public void RestartService(EventSourceType eventSourceType)
        {
            if (eventSourceType == EventSourceType.CmlEventSourceType)
            {
                RestartCmlService();
            }
            else if (eventSourceType == EventSourceType.JupiterEventSourceType)
            {
                RestartJupiterService();
            }
            else if (eventSourceType == EventSourceType.NemanEventSourceType)
            {
                RestartNemanService();
            }
            else if (eventSourceType == EventSourceType.BarrierEventSourceType)
            {
                RestartBarrierService();
            }
            else if(eventSourceType == EventSourceType.CommonEventSourceType)
            {
                // CommonEventSourceType is served by the Multi service.
                RestartMultiService();
            }
        }

        /// <summary>
        /// Соединиться со службой обработки событий по подсистеме Cml.
        /// </summary>
        private void ConnectToCmlService()
        {
            // The name must match the installed service name exactly, because it is looked up on
            // the local machine only.
            try
            {
                // Мы можем быть запущены только на той же станции, где выполняется служба,
                // поэтому соединение с ней обрабатывается по локальному имени.
                m_cmlServiceController = new ServiceController("C.Nord CML Event Source");
                // ServiceController resolves the service lazily, so a missing service does not
                // fail here. It surfaces later, when a restart reads Status and reports an error.
                m_logger.Info("Connected to CML events source service.");
            }
            catch (Exception ex)
            {
                m_logger.Error("Connection to CML events source service failed: {0}", ex.Message);

                m_cmlServiceController.Dispose();
                // With the field cleared, RestartCmlService returns false instead of touching the
                // service.
                m_cmlServiceController = null;
            }
        }

        /// <summary>
        /// Соединиться со службой обработки событий по подсистеме Jupiter.
        /// </summary>
        private void ConnectToJupiterService()
        {
            try
            {
                // Мы можем быть запущены только на той же станции, где выполняется служба,
                // поэтому соединение с ней обрабатывается по локальному имени.
                m_jupiterServiceController = new ServiceController("C.Nord Jupiter Event Source");
                // Same lazy lookup as the CML connection: a missing service is only detected on
                // restart.
                m_logger.Info("Connected to Jupiter events source service.");
            }
            catch (Exception ex)
            {
                m_logger.Error("Connection to Jupiter events source service failed: {0}", ex.Message);

                m_jupiterServiceController.Dispose();
                // With the field cleared, RestartJupiterService returns false.
                m_jupiterServiceController = null;
            }
        }

        /// <summary>
        /// Установить связь со службой сбора событий Neman.
        /// </summary>
        private void ConnectToNemanService()
        {
            try
            {
                // Мы можем быть запущены только на той же станции, где выполняется служба,
                // поэтому соединение с ней обрабатывается по локальному имени.
                m_nemanServiceController = new ServiceController("C.Nord Neman Event Source");
                // Same lazy lookup as the CML connection: a missing service is only detected on
                // restart.
                m_logger.Info("Connected to Neman events source service.");
            }
            catch (Exception ex)
            {
                m_logger.Error("Connection to Neman events source service failed: {0}", ex.Message);

                m_nemanServiceController.Dispose();
                // With the field cleared, RestartNemanService returns false.
                m_nemanServiceController = null;
            }
        }

        /// <summary>
        /// Установить связь со службой сбора событий Barrier.
        /// </summary>
        private void ConnectToBarrierService()
        {
            try
            {
                // Мы можем быть запущены только на той же станции, где выполняется служба,
                // поэтому соединение с ней обрабатывается по локальному имени.
                m_barrierServiceController = new ServiceController("C.Nord Barrier Event Source");
                // Same lazy lookup as the CML connection: a missing service is only detected on
                // restart.
                m_logger.Info("Connected to Barrier events source service.");
            }
            catch (Exception ex)
            {
                m_logger.Error("Connection to Barrier events source service failed: {0}", ex.Message);

                m_barrierServiceController.Dispose();
                // With the field cleared, RestartBarrierService returns false.
                m_barrierServiceController = null;
            }
        }

        /// <summary>
        /// Установить связь со службой сбора событий Multi.
        /// </summary>
        private void ConnectToMultiService()
        {
            try
            {
                // Мы можем быть запущены только на той же станции, где выполняется служба,
                // поэтому соединение с ней обрабатывается по локальному имени.
                m_multiServiceController = new ServiceController("C.Nord Multi Event Source");
                // Same lazy lookup as the CML connection: a missing service is only detected on
                // restart.
                m_logger.Info("Connected to Multi events source service.");
            }
            catch (Exception ex)
            {
                m_logger.Error("Connection to Multi events source service failed: {0}", ex.Message);

                m_multiServiceController.Dispose();
                m_multiServiceController = null;
            }
        }
    }
}
