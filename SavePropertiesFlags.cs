namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    ///     Флаги запроса, заполнения и сохранения персональной информации
    ///     водителя и параметров автомобиля.
    /// </summary>
    public class SavePropertiesFlags
    {
        #region Public properties

        /// <summary>
        /// Every flag starts false except DriverPermissionsAccepted. The checks below combine them
        /// per area: asked, answered, filled, saved or already full.
        /// </summary>
        public bool PersonalInfoAsked
        {
            get;
            set;
        }

        public bool PersonalInfoFilled
        {
            get;
            set;
        }

        public bool PersonalInfoAnswered
        {
            get;
            set;
        }

        public bool PersonalInfoSaved
        {
            get;
            set;
        }

        public bool PersonalInfoIsFull
        {
            get;
            set;
        }

        public bool CarPropertiesAsked
        {
            get;
            set;
        }

        public bool CarPropertiesFilled
        {
            get;
            set;
        }

        public bool CarPropertiesAnswered
        {
            get;
            set;
        }

        public bool CarPropertiesSaved
        {
            get;
            set;
        }

        public bool CarPropertiesIsFull
        {
            get;
            set;
        }

        public bool DriverPermissionsAccepted
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// DriverPermissionsAccepted starts true, so IsDriverCanWorkAfterAdminsCall stays false
        /// until something clears it.
        /// </summary>
        public SavePropertiesFlags()
        {
            PersonalInfoAsked = false;
            PersonalInfoFilled = false;
            PersonalInfoAnswered = false;
            PersonalInfoSaved = false;
            PersonalInfoIsFull = false;

            CarPropertiesAsked = false;
            CarPropertiesFilled = false;
            CarPropertiesAnswered = false;
            CarPropertiesSaved = false;
            CarPropertiesIsFull = false;

            DriverPermissionsAccepted = true;
        }

        /// <summary>
        /// Метод возвращает true, если на все поступившие запросы
        /// информации получен ответ.
        /// </summary>
        public bool IsNeedShowNormalScreen()
        {
            // An area that was never asked counts as done. With nothing asked this returns true,
            // and with only personal info asked it waits for PersonalInfoAnswered alone.
            return (!PersonalInfoAsked || PersonalInfoAnswered) && 
                   (!CarPropertiesAsked || CarPropertiesAnswered);
        }

        /// <summary>
        /// Метод проверяет, может ли водитель работать после того, как админы
        /// послали ему запрос о сохранении данных.
        /// </summary>
        public bool IsDriverCanWorkAfterAdminsCall()
        {
            // Requires DriverPermissionsAccepted to be false. Each area then passes when it was
            // filled and saved, or when it was already full.
            return (!DriverPermissionsAccepted) && ((PersonalInfoFilled && PersonalInfoSaved) || PersonalInfoIsFull) &&
                   ((CarPropertiesFilled && CarPropertiesSaved) || CarPropertiesIsFull);
        }

        /// <summary>
        /// Метод возвращает true, если нужно показывать сообщение о том,
        /// что введенная информация сохранена.
        /// </summary>
        public bool IsNeedShowSuccessSave()
        {
            // Same shape as IsNeedShowNormalScreen, but an asked area must be saved instead of
            // answered.
            return (!PersonalInfoAsked || PersonalInfoSaved) && (!CarPropertiesAsked || CarPropertiesSaved);
        }
}
}
