namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Содержит параметры производительности
    /// </summary>
    public class AntivirusPerformanceSettings
    {
        /// <summary>
        /// Таймаут сканирования
        /// </summary>
        public int TimeoutInSeconds { get; set; }

        /// <summary>
        /// Признак для пропуска повторной антивирусной проверки ранее не зараженных объектов
        /// </summary>
        public bool SkipRepeatedScanning { get; set; }
    }
}
