namespace CybeNix.Acquisition
{
    /// <summary>
    /// Объект информации о плате сбора данных.
    /// </summary>
    public struct AcqBoardInfo
    {
        /// <summary>
        /// Id платы сбора данных.
        /// </summary>
        public int Id { get; internal set; }

        /// <summary>
        /// Модель платы сбора данных.
        /// </summary>
        public string Model { get; internal set; }

        /// <summary>
        /// Признак установленности платы в ПК.
        /// </summary>
        public bool IsMounted { get; internal set; }

        /// <summary>
        /// Признак наличия установленного (подключенного) модуля BioCam.
        /// </summary>
        public bool HasBioCam { get; internal set; }
    }
}
