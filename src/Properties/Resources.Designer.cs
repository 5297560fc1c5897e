namespace SyviTec.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или убрать член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyviTec.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Утилита анализа системы.
        /// </summary>
        internal static string Application_Title {
            get {
                return ResourceManager.GetString("Application_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Действительно желаете прервать работу программы?.
        /// </summary>
        internal static string Are_You_Shure_To_Interopt_Operation {
            get {
                return ResourceManager.GetString("Are_You_Shure_To_Interopt_Operation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение.
        /// </summary>
        internal static string Confirmation_Dialog_Title {
            get {
                return ResourceManager.GetString("Confirmation_Dialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, ознакомьтесь с лицензионным соглашением. Вы должны согласиться с условиями данного соглашения, чтобы продолжить использование утилиты..
        /// </summary>
        internal static string ELUAForm_ELUAForm_Load_Please_read_the_license_agreements__Your_must_accept_the_terms_of_this_agreement_in_order_to_use_to_use_this_tool {
            get {
                return ResourceManager.GetString("ELUAForm_ELUAForm_Load_Please_read_the_license_agreements__Your_must_accept_the_terms_of" +
                        "_this_agreement_in_order_to_use_to_use_this_tool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось отобразить лицензионное соглашение. .
        /// </summary>
        internal static string Error_Unable_To_Show_Eula__ {
            get {
                return ResourceManager.GetString("Error_Unable_To_Show_Eula__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на    конечного пользователя.
        /// </summary>
        internal static string EULAForm_ELUAForm_Load____End_User_License_Agreement {
            get {
                return ResourceManager.GetString("EULAForm_ELUAForm_Load____End_User_License_Agreement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с уведомлением об авторских правах.
        /// </summary>
        internal static string EULAForm_ELUAForm_Load__2014_Daldario_Lab_ZAO__All_Rights_Reserved_ {
            get {
                return ResourceManager.GetString("EULAForm_ELUAForm_Load__2014_Daldario_Lab_ZAO__All_Rights_Reserved_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap green_copy_3 {
            get {
                object obj = ResourceManager.GetObject("green_copy_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap group {
            get {
                object obj = ResourceManager.GetObject("group", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Daldario System Utility.
        /// </summary>
        internal static string GSI {
            get {
                return ResourceManager.GetString("GSI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Daldario System Utility Console.
        /// </summary>
        internal static string GSI1 {
            get {
                return ResourceManager.GetString("GSI1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при остановке сканирования..
        /// </summary>
        internal static string GsiSharp_Stopping_Scanning {
            get {
                return ResourceManager.GetString("GsiSharp_Stopping_Scanning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Window Title, Locale String, Search Page, HKLM::SYSTEM\CurrentControlSet\Services\WinSock2\Parameters\NameSpace_Catalog5\Catalog_Entries64\000000000001.
        /// </summary>
        internal static string HKLM_IE_DEFAULTS {
            get {
                return ResourceManager.GetString("HKLM_IE_DEFAULTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Window Title, Main, Start Page, HKCU::Software\Microsoft\Internet Explorer\Settings.
        /// </summary>
        internal static string HLCU_IE_DEFAULTS {
            get {
                return ResourceManager.GetString("HLCU_IE_DEFAULTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap main_form_background_normal {
            get {
                object obj = ResourceManager.GetObject("main_form_background_normal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершение работы приложения отменено..
        /// </summary>
        internal static string MainForm_btnAppClose_Click_Application_cancelization___ {
            get {
                return ResourceManager.GetString("MainForm_btnAppClose_Click_Application_cancelization___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Работа утилиты успешно завершена..
        /// </summary>
        internal static string MainForm_btnAppClose_Click_Application_terminated_successfuly_ {
            get {
                return ResourceManager.GetString("MainForm_btnAppClose_Click_Application_terminated_successfuly_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя отчета содержит недопустимые символы..
        /// </summary>
        internal static string MainForm_btnCreateReport_Click_Report_file_name_contains_incorrect_characters_ {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Click_Report_file_name_contains_incorrect_characters_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимое имя отчета..
        /// </summary>
        internal static string MainForm_btnCreateReport_Click_Report_file_name_is_incorrect_ {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Click_Report_file_name_is_incorrect_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо указать папку для сохранения отчета..
        /// </summary>
        internal static string MainForm_btnCreateReport_Click_Report_file_path_is_empty {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Click_Report_file_path_is_empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановка сканирования....
        /// </summary>
        internal static string MainForm_btnCreateReport_Click_Scan_stopping___ {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Click_Scan_stopping___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск сканирования....
        /// </summary>
        internal static string MainForm_btnCreateReport_Click_Scann_starting___ {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Click_Scann_starting___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование ({0}/{1})....
        /// </summary>
        internal static string MainForm_btnCreateReport_Click_Scanning___ {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Click_Scanning___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пересканировать.
        /// </summary>
        internal static string MainForm_btnCreateReport_Restart {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Restart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканировать.
        /// </summary>
        internal static string MainForm_btnCreateReport_Start {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановить.
        /// </summary>
        internal static string MainForm_btnCreateReport_Stop {
            get {
                return ResourceManager.GetString("MainForm_btnCreateReport_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование цели успешно завершено.
        ///
        ///Чтобы сохранить отчет, укажите имя и путь сохранения.
        ///
        ///Отчет может быть сохранен в виде единого защищенного архива или в отдельном файле. .
        /// </summary>
        internal static string MainForm_DataExtractionCompleteEventHandler_Scanning_finished_ {
            get {
                return ResourceManager.GetString("MainForm_DataExtractionCompleteEventHandler_Scanning_finished_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется проверка версий системных файлов....
        /// </summary>
        internal static string MainForm_Initial_Current_Action_Text {
            get {
                return ResourceManager.GetString("MainForm_Initial_Current_Action_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание архива с отчетом....
        /// </summary>
        internal static string MainForm_RefreshFormForDataExtractionComplete_Create_report_archive___ {
            get {
                return ResourceManager.GetString("MainForm_RefreshFormForDataExtractionComplete_Create_report_archive___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершение работы утилиты с критической ошибкой....
        /// </summary>
        internal static string MainForm_RefreshFormForDataExtractionComplete_Data_extraction_finalizing_with_exception_ {
            get {
                return ResourceManager.GetString("MainForm_RefreshFormForDataExtractionComplete_Data_extraction_finalizing_with_exception_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap mouse_hover_close_button {
            get {
                object obj = ResourceManager.GetObject("mouse_hover_close_button", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap pressed_close_button {
            get {
                object obj = ResourceManager.GetObject("pressed_close_button", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При работе утилиты произошло критическое исключение. Подробная информация отображена в окне консоли. .
        /// </summary>
        internal static string Program_Global_Exception_Message__ {
            get {
                return ResourceManager.GetString("Program_Global_Exception_Message__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обратитесь, пожалуйста, в Службу технической поддержки и принесите на рассмотрение файл лога, расположенный по следующему пути: .
        /// </summary>
        internal static string Program_Run_Error_Message_ContactSupport__ {
            get {
                return ResourceManager.GetString("Program_Run_Error_Message_ContactSupport__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указан неверный путь к отчету.
        ///Укажите путь для сохранения..
        /// </summary>
        internal static string Report_File_Path_Is_Incorrect__ {
            get {
                return ResourceManager.GetString("Report_File_Path_Is_Incorrect__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap select_folder_button {
            get {
                object obj = ResourceManager.GetObject("select_folder_button", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] Tahoma {
            get {
                object obj = ResourceManager.GetObject("Tahoma", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap unpressed_close_button {
            get {
                object obj = ResourceManager.GetObject("unpressed_close_button", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
